/*
 * Runs as an Android service that tracks the device location and republishes each fix and provider
 * change through C# events. Updates come from the Google Play Services fused client when possible,
 * and from the platform LocationManager otherwise. OnStartCommand puts up the tracking
 * notification, and OnBind hands out a LocationServiceBinder. The connected client then calls
 * StartLocationUpdatesAsync. OnUnbind stops updates through whichever path was started, and
 * OnDestroy tears down both paths. m_UsingFusedLocationProvider records the active path so that
 * stopping uses the matching removal call.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Common;
using Android.Gms.Location;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.App;
using Java.Interop;
using log4net;
using System;
using System.Threading.Tasks;
using Guard = BrateRel.Shared.Core.Guard;

namespace LanvoTro.UI.Platforms.Android.Services
{
    [Service]
    [Register("LanvoTro.Droid.Services.LocationService")]
    public class LocationService : global::Android.App.Service, global::Android.Locations.ILocationListener
    {
        #region Integers
        /// <summary>
        /// Shared by StartForeground and Notify, so the tracking notification is one posted item
        /// that later calls replace or cancel.
        /// </summary>
        private const int SERVICE_RUNNING_NOTIFICATION_ID = 123;
        #endregion

        #region Strings
        /// <summary>
        /// Used both to build the notification and to create or delete its channel on API 26 and
        /// above.
        /// </summary>
        private const string NOTIFICATION_CHANNEL_ID = "com.braterel.lanvotro.channel";
        #endregion

        #region Fields
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LocationService));

        /// <summary>
        /// Minimum time between updates, in milliseconds (5000 ms is 5 seconds), used by both the
        /// fused request and the LocationManager request.
        /// </summary>
        private static readonly long s_MinTime = 5000;
        /// <summary>
        /// Static and created lazily on the first pre-Android-14 start, then reused by later starts
        /// and by other instances.
        /// </summary>
        private static global::Android.Locations.Criteria s_LocationCriteria;
        /// <summary>
        /// Minimum distance in metres between updates, applied to both provider paths.
        /// </summary>
        private static readonly int s_MinDistance = 5;

        /// <summary>
        /// Holds the binder most recently returned from OnBind.
        /// </summary>
        private global::Android.OS.IBinder m_Binder;
        /// <summary>
        /// True only after the fused path has started successfully; OnUnbind reads it to choose
        /// between DeleteFusedLocationProvider and LocationManager.RemoveUpdates.
        /// </summary>
        private bool m_UsingFusedLocationProvider;
        private IFusedLocationProviderClient m_FusedLocationProviderClient;
        private FusedLocationProviderCallback m_FusedLocationProviderCallback;
        #endregion

        #region Properties
        /// <summary>
        /// Cleared at the start of every start attempt. It becomes true only after one provider
        /// path has registered, so an exception that ends the method early leaves it false.
        /// </summary>
        public bool IsStarted { get; private set; }
        #endregion

        #region Events
        /// <summary>
        /// Each event starts with an empty delegate, so the raise calls below need no null check
        /// when nothing is subscribed.
        /// </summary>
        public event EventHandler<global::Android.Locations.LocationChangedEventArgs> LocationChanged = delegate { };
        public event EventHandler<global::Android.Locations.ProviderDisabledEventArgs> ProviderDisabled = delegate { };
        public event EventHandler<global::Android.Locations.ProviderEnabledEventArgs> ProviderEnabled = delegate { };
        public event EventHandler<global::Android.Locations.StatusChangedEventArgs> StatusChanged = delegate { };
        #endregion

        #region Methods

        /// <summary>
        /// Tries the fused client first, and only when Google Play Services reports success. If
        /// that start throws, it falls back to a platform provider chosen by OS version. It then
        /// publishes the provider's cached fix and registers this object as the listener, using the
        /// same 5000 ms and 5 m limits.
        /// </summary>
        public async Task StartLocationUpdatesAsync()
        {
            s_Log.Debug("StartLocationUpdatesAsync entry");
            IsStarted = false;

            // Reset first so that a failed or skipped fused attempt leaves the fallback path
            // recorded.
            m_UsingFusedLocationProvider = false; // assume we are not using the fused provider

            if (IsGooglePlayServicesInstalled())
            {
                m_UsingFusedLocationProvider = await StartLocationUpdatesUsingFusedClientAsync();
                if (m_UsingFusedLocationProvider)
                {
                    IsStarted = true;
                    return;
                }
            }

            // Failed to connect to the fused provider because google play services are not installed or have failed - try the Android provider(s).
            string locationProvider;
            // On Android 14 and above, only the platform "fused" provider is accepted, and only
            // when it both exists and is enabled. Below 14, GetBestProvider picks an enabled
            // provider that matches fine accuracy and medium power.
            if (OperatingSystem.IsAndroidVersionAtLeast(34))
            { // Android 14 or above
                // An empty string stands for "no usable provider" in this branch and in the next,
                // and the guard below receives it.
                locationProvider = LocationManager.AllProviders.Contains("fused") && LocationManager.IsProviderEnabled("fused") ? "fused" : string.Empty;
            }
            else
            { // Android 13 or below
                // Built once and reused by later starts.
                s_LocationCriteria = s_LocationCriteria ?? new global::Android.Locations.Criteria { Accuracy = global::Android.Locations.Accuracy.Fine, PowerRequirement = global::Android.Locations.Power.Medium };
                locationProvider = LocationManager.GetBestProvider(s_LocationCriteria, true) ?? string.Empty;
            }
            // Both branches produce an empty string when no provider fits, so this is the one
            // place that case reaches before registration.
            Guard.IsNotNullOrWhiteSpace(locationProvider, nameof(locationProvider));
            s_Log.Debug($"Location updates provided by '{locationProvider}'");

            // Register for location changes on the provider
            var lastKnownLocation = LocationManager.GetLastKnownLocation(locationProvider);
            // GetLastKnownLocation returns null when the provider has no cached fix, and that null
            // is still forwarded to LocationChanged subscribers.
            UpdateLastKnownLocation(lastKnownLocation);
            // From here on, fixes, status changes and provider toggles from this provider arrive
            // at the ILocationListener methods below.
            LocationManager.RequestLocationUpdates(locationProvider, s_MinTime, s_MinDistance, this);

            // Reached only on the platform path; the fused path has already returned with
            // IsStarted set.
            IsStarted = true;

            s_Log.Debug("StartLocationUpdatesAsync exit");
        }

        /// <summary>
        /// Fetched from the application context when the service object is constructed; both the
        /// fallback start and the stop paths use this one manager.
        /// </summary>
        protected global::Android.Locations.LocationManager LocationManager = (global::Android.Locations.LocationManager)global::Android.App.Application.Context.GetSystemService(global::Android.Content.Context.LocationService);
        
        /// <summary>
        /// Returns true only for ConnectionResult.Success. User-resolvable problems are logged with
        /// their description, and every other failure returns false without a log entry.
        /// </summary>
        private bool IsGooglePlayServicesInstalled()
        {
            var queryResult = GoogleApiAvailability.Instance.IsGooglePlayServicesAvailable(this);
            if (queryResult == ConnectionResult.Success)
            {
                s_Log.Info("Google Play Services is installed on this device.");
                return true;
            }

            if (GoogleApiAvailability.Instance.IsUserResolvableError(queryResult))
            {
                // Check if there is a way out of the error.
                var errorString = GoogleApiAvailability.Instance.GetErrorString(queryResult);
                s_Log.ErrorFormat("There is a problem with Google Play Services on this device: {0} - {1}", queryResult, errorString);
            }

            return false;
        }

        /// <summary>
        /// Builds a high-accuracy request with the shared interval and distance, and granularity
        /// that follows the granted permission level. It registers the callback, then republishes
        /// the last cached fused fix. Any exception on the way returns false so the caller falls
        /// back to LocationManager.
        /// </summary>
        private async Task<bool> StartLocationUpdatesUsingFusedClientAsync()
        {
            s_Log.Debug("StartLocationUpdatesUsingFusedClientAsync method entry.");

            try
            {
                m_FusedLocationProviderClient = LocationServices.GetFusedLocationProviderClient(this);
                // The callback object is given this service; DeleteFusedLocationProvider later
                // uses the same instance to unregister.
                m_FusedLocationProviderCallback = new FusedLocationProviderCallback(this);

                // LocationRequest.Builder(int priority, long intervalMillis)
                var locationRequest = new LocationRequest.Builder(Priority.PriorityHighAccuracy, s_MinTime);
                locationRequest.SetMinUpdateDistanceMeters(s_MinDistance);
                locationRequest.SetGranularity(Granularity.GranularityPermissionLevel);

                // Passing the main looper makes the fused callbacks run on the UI thread.
                await m_FusedLocationProviderClient.RequestLocationUpdatesAsync(locationRequest.Build(), m_FusedLocationProviderCallback, global::Android.OS.Looper.MainLooper);

                // Also kick of an initial get the last location request.
                var lastLocation = await m_FusedLocationProviderClient.GetLastLocationAsync();
                // The last location can be null when the fused client has no cached fix, and it is
                // forwarded either way.
                UpdateLastKnownLocation(lastLocation);
            }
            catch (Exception e)
            {
                s_Log.Error("Caught exception while trying to start the fused location updates.", e);
                s_Log.DebugFormat("StartLocationUpdatesUsingFusedClientAsync method entry. Result=false.");
                return false;
            }

            s_Log.DebugFormat("StartLocationUpdatesUsingFusedClientAsync method entry. Result=true.");
            return true;
        }
        #endregion

        #region "Location service interface  methods"
        /// <summary>
        /// The event is raised before logging, so a subscriber that throws stops the log line.
        /// </summary>
        public void OnLocationChanged(global::Android.Locations.Location location)
        {
            // Fire Event to send location
            LocationChanged(this, new global::Android.Locations.LocationChangedEventArgs(location));

            s_Log.Debug($"OnLocationChanged called - provider: {location.Provider} ({location.Latitude}, {location.Longitude})");
        }

        public void OnProviderDisabled(string provider)
        {
            // Fire event about provider disabled
            ProviderDisabled(this, new global::Android.Locations.ProviderDisabledEventArgs(provider));

            s_Log.Debug($"OnProviderDisabled called - provider: {provider}");

            // A disabled provider also removes the tracking notification.
            TurnOffLocationTrackingNotification();
        }

        /// <summary>
        /// Re-enabling a provider republishes its cached fix and puts the tracking notification
        /// back.
        /// </summary>
        public void OnProviderEnabled(string provider)
        {
            // Fire Event about provider enabled
            ProviderEnabled(this, new global::Android.Locations.ProviderEnabledEventArgs(provider));

            s_Log.Debug($"OnProviderEnabled called - provider: {provider}");

            // Send last known location on provider enabled
            var lastKnownLocation = LocationManager.GetLastKnownLocation(provider);
            UpdateLastKnownLocation(lastKnownLocation);

            TurnOnLocationTrackingNotification();
        }

        public void OnStatusChanged(string provider, global::Android.Locations.Availability status, global::Android.OS.Bundle extras)
        {
            // Fire Event about status changed
            StatusChanged(this, new global::Android.Locations.StatusChangedEventArgs(provider, status, extras));

            s_Log.Debug($"OnStatusChanged called - provider: {provider}, status: {status}");
        }
        #endregion

        #region "LocationService interface"
        public override void OnCreate()
        {
            base.OnCreate();
            s_Log.Debug("OnCreate called");
        }

        /// <summary>
        /// Sticky asks Android to recreate the service after the system kills it. OnStartCommand
        /// then runs again, and that call restores the notification.
        /// </summary>
        public override StartCommandResult OnStartCommand(global::Android.Content.Intent intent, global::Android.App.StartCommandFlags flags, int startId)
        {
            // This method is called when the service is being started
            s_Log.Debug("OnStartCommand enter");
            // On API 26 and above this promotes the service to the foreground with the tracking
            // notification.
            TurnOnLocationTrackingNotification();
            s_Log.Debug("OnStartCommand exit");

            return StartCommandResult.Sticky;
        }

        /// <summary>
        /// A new binder is created on every bind. It carries this service so that
        /// LocationServiceConnection can call StartLocationUpdatesAsync on it directly.
        /// </summary>
        public override global::Android.OS.IBinder OnBind(global::Android.Content.Intent intent)
        {
            // This method is called when another activity wants to bind to this service. We want to keep track of whether or not the bind has occurred.
            // So that this service doesn't get shutdown until the activity and all binds are cleaned up.
            s_Log.Debug("OnBind called - Client now bound to service");

            m_Binder = new LocationServiceBinder(this);
            return m_Binder;
        }

        /// <summary>
        /// Stops only the path that was actually started, and only if a start succeeded. IsStarted
        /// is cleared regardless of whether updates were running.
        /// </summary>
        public override bool OnUnbind(global::Android.Content.Intent intent)
        {
            // This method is called when the last client disconnects from this service
            base.OnUnbind(intent);
            
            // When IsStarted is false there is nothing registered, so neither removal call is
            // made.
            if (IsStarted)
            {
                // Only stop location updates if we were running.
                // Remove location listener and disable location manager - to stop using GPS and save battery
                if (m_UsingFusedLocationProvider)
                {
                    DeleteFusedLocationProvider();
                    m_UsingFusedLocationProvider = false;
                }
                else
                {
                    LocationManager.RemoveUpdates(this);
                }
            }
            IsStarted = false;

            s_Log.Debug("OnUnbind called");

            // Note: We always return true so that OnRebind is called.
            // This means that the old binder is always valid unless self.destroy is called.
            return true;
        }

        public override void OnRebind(global::Android.Content.Intent intent)
        {
            base.OnRebind(intent);

            s_Log.Debug("OnRebind called");
        }

        /// <summary>
        /// Tears down both paths without checking which one ran: DeleteFusedLocationProvider does
        /// nothing when no client exists, and the listener is removed from LocationManager in every
        /// case.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();

            s_Log.Debug("LocationService - OnDestroy - Service has been terminated");

            TurnOffLocationTrackingNotification();
            DeleteFusedLocationProvider();
            LocationManager.RemoveUpdates(this);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Unregisters the fused callback when one exists, then nulls both fields so that a second
        /// call, for example from OnDestroy after OnUnbind, does nothing.
        /// </summary>
        private void DeleteFusedLocationProvider()
        {
            if (m_FusedLocationProviderClient != null)
            {
                if (m_FusedLocationProviderCallback != null)
                {
                    m_FusedLocationProviderClient.RemoveLocationUpdates(m_FusedLocationProviderCallback);
                }

                m_FusedLocationProviderCallback = null;
                m_FusedLocationProviderClient = null;
            }
        }

        /// <summary>
        /// Cached fixes go through the same LocationChanged event as live ones, so subscribers
        /// handle the initial fix and later updates alike.
        /// </summary>
        private void UpdateLastKnownLocation(global::Android.Locations.Location lastKnownLocation)
        {
            // Send initial last known location
            LocationChanged(this, new global::Android.Locations.LocationChangedEventArgs(lastKnownLocation));

            s_Log.Debug("Last known location: " + lastKnownLocation);
        }

        /// <summary>
        /// On API 26 and above, this creates the channel and calls StartForeground, passing the
        /// location service type on API 29 and above. Below 26, it only posts the notification with
        /// Notify and leaves the service in the background. Exceptions are logged as warnings, so
        /// OnStartCommand and OnProviderEnabled still complete.
        /// </summary>
        private void TurnOnLocationTrackingNotification()
        {
            try
            {
                // https://developer.squareup.com/blog/android-o-woes-illegalstateexception/
                var notificationManager = GetSystemService(NotificationService) as NotificationManager;

                if (OperatingSystem.IsAndroidVersionAtLeast(26)) // API 26 is Android 8.0 (Oreo).
                {
                    var notificationBuilder = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                        .SetSmallIcon(Resource.Drawable.agiconright)
                        .SetOngoing(true)
                        .SetColor(Color.ParseColor("#f37321"))
                        .SetStyle(new NotificationCompat.BigTextStyle().BigText(Resources.GetString(Resource.String.LanvoTroLocationOverlayNotificationTitle)));

                    var notification = notificationBuilder.Build();

                    // Create a NotificationChannel
                    var mChannel = new NotificationChannel(NOTIFICATION_CHANNEL_ID, "On-going Notification", NotificationImportance.Default);
                    // Creating the channel on every call is harmless because Android does nothing
                    // for a channel ID that already exists. It must exist before the notification
                    // that names it is shown.
                    if (notificationManager != null)
                    {
                        notificationManager.CreateNotificationChannel(mChannel);
                    }

                    // The location foreground-service type argument exists only from API 29.
                    if (OperatingSystem.IsAndroidVersionAtLeast(29)) // API 29 is Android 10
                    {
                        StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification, ForegroundService.TypeLocation);
                    }
                    else
                    {
                        StartForeground(SERVICE_RUNNING_NOTIFICATION_ID, notification);
                    }
                }
                else
                {
                    // Without a channel, this branch sets the title, text and priority on the
                    // notification itself.
                    var notificationBuilder = new NotificationCompat.Builder(this, NOTIFICATION_CHANNEL_ID)
                       .SetSmallIcon(Resource.Drawable.agiconright)
                       .SetOngoing(true)
                       .SetColor(Color.ParseColor("#f37321"))
                       .SetContentTitle("SelnoRix")
                       .SetContentText(Resources.GetString(Resource.String.LanvoTroLocationOverlayNotificationTitle))
                       .SetStyle(new NotificationCompat.BigTextStyle().BigText(Resources.GetString(Resource.String.LanvoTroLocationOverlayNotificationTitle)))
                       .SetPriority(NotificationCompat.PriorityDefault);

                    var notification = notificationBuilder.Build();

                    if (notificationManager != null)
                    {
                        notificationManager.Notify(SERVICE_RUNNING_NOTIFICATION_ID, notification);
                    }
                }
            }
            catch (Exception ec)
            {
                s_Log.Warn("Exception starting location service.", ec);
            }
        }

        /// <summary>
        /// On API 26 and above, this leaves the foreground state with the notification removed and
        /// deletes the channel. On every version it then cancels all of this app's notifications,
        /// including ones unrelated to tracking.
        /// </summary>
        private void TurnOffLocationTrackingNotification()
        {
            // https://developer.squareup.com/blog/android-o-woes-illegalstateexception/
            var notificationManager = GetSystemService(NotificationService) as NotificationManager;

            // The if check below is for OS versions that existed before Android OS 26 - where we didn't have a specified channel. 
            // Android 26 is Oreo(If we change our minimum version this code will never happen, and the notification manager will be
            // non-null on all platforms.).
            if (OperatingSystem.IsAndroidVersionAtLeast(26) && notificationManager != null)
            {
                // Leaving the foreground state before deleting the channel removes the visible
                // notification first.
                StopForeground(StopForegroundFlags.Remove);
                notificationManager.DeleteNotificationChannel(NOTIFICATION_CHANNEL_ID);
            }

            // This works for Api prior to Android 26. Or Android 26 if we didn't delete the channel.
            if (notificationManager != null)
            {
                // Covers API levels below 26, where the notification was posted with Notify and no
                // foreground state exists to stop.
                notificationManager.CancelAll();
            }
        }
        #endregion
    }
}
