/*
 * Android entry activity that starts the MAUI app, links it with this native side and runs a
 * background heartbeat thread that drives location tracking. Roughly every five seconds the
 * heartbeat checks the login state and moves the permission flow through NotStarted, InFlight and
 * Completed. Once foreground location is granted, it starts the location service and then sends
 * the latest fix to the shared App. Location service events arrive through AndroidAppManager and
 * update the last location and the provider flag, which are pushed into the App as they change.
 * State that both the UI thread and the heartbeat thread read sits behind one lock per field, and
 * OnDestroy stops the location service before the heartbeat.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Gms.Location;
using Android.OS;
using Android.Runtime;
using AndroidX.Core.Content;
using LanvoTro.UI.Platforms.Android.Services;
using AndroidLocation = Android.Locations.Location;
using log4net;
using log4net.Appender;
using log4net.Config;
using log4net.Util;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Application = Microsoft.Maui.Controls.Application;
using BrateRel.Shared.Core;
using Stream = System.IO.Stream;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;

namespace LanvoTro.UI.Platforms.Android
{
    /// <summary>
    /// The main android activity that runs the show.
    /// </summary>
    [Activity(Label = "SelnoRix", Theme = "@style/SplashScreen", MainLauncher = true, ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation)]
    public partial class MainActivity : global::Microsoft.Maui.MauiAppCompatActivity, INativeApp
    {
        /// <summary>
        /// The file path to the log file.
        /// </summary>
        public string LogFilePath =>
            LogManager.GetAllRepositories()
                      .First()
                      .GetAppenders()
                      .Cast<FileAppender>()
                      .First()
                      .File;
        /// <summary>
        /// Progress of the permission flow. NotStarted makes the next heartbeat call
        /// RequestPermissions, InFlight means a request is under way, and Completed lets the
        /// heartbeat start the service and send locations.
        /// </summary>
        private enum RequestState { NotStarted, InFlight, Completed };
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(MainActivity));
        /// <summary>
        /// Request codes passed to ActivityCompat.RequestPermissions. OnRequestPermissionsResult
        /// does not branch on them, so they only tag the requests in the platform callback.
        /// </summary>
        private static readonly int RC_REQUEST_FOREGROUND_LOCATION_PERMISSIONS = 1000;
        private static readonly int RC_REQUEST_BACKGROUND_LOCATION_PERMISSION = 1100;
        private static readonly int RC_REQUEST_OTHER_PERMISSION = 2000;
        /// <summary>
        /// Each shared field below has its own lock object, used only by its matching property.
        /// This lets the heartbeat thread, the UI thread and the location callbacks read and write
        /// them without racing on a single value.
        /// </summary>
        private readonly object m_PermissionRequestStateMutex = new object();
        private readonly object m_IsLocationServiceRunningMutex = new object();
        private readonly object m_LastLocationMutex = new object();
        private readonly object m_IsLocationProviderEnabledMutex = new object();
        private readonly object m_PermissionTaskCompletionSourceMutex = new object();
        /// <summary>
        /// Static App taken from Application.Current in OnCreate. The heartbeat thread and the
        /// location handlers use it to inject locations and send heartbeats.
        /// </summary>
        private static App s_FormsApp;
        private RequestState m_PermissionsRequestState = RequestState.NotStarted;
        private bool m_IsLocationServiceRunning = false;
        private AndroidLocation m_LastLocation = null;
        private bool m_IsLocationProviderEnabled = false;
        /// <summary>
        /// Set only while RequestPermissionAndWaitForUser is blocking. OnRequestPermissionsResult
        /// completes it to release the waiting thread.
        /// </summary>
        private TaskCompletionSource<Boolean> m_PermissionTaskCompletionSource = null;
        /// <summary>
        /// Heartbeat thread and the token source that asks its loop to end; StartHeartbeatThread
        /// creates both.
        /// </summary>
        private Thread m_HeartbeatThread = null;
        private CancellationTokenSource m_HeartbeatCancellationSource = null;
        /// <summary>
        /// Callback for the single pending chooser result. A new StartFileChoosingActivity call
        /// replaces any earlier one before its result arrives.
        /// </summary>
        private Action<int, Result, Intent> m_FileChooserCallback = null;

        /// <summary>
        /// Locked wrapper over m_PermissionsRequestState. The properties that follow use the same
        /// pattern with their own lock objects.
        /// </summary>
        private RequestState PermissionsRequestState
        {
            get
            {
                lock (m_PermissionRequestStateMutex)
                {
                    return m_PermissionsRequestState;
                }
            }
            set
            {
                lock (m_PermissionRequestStateMutex)
                {
                    m_PermissionsRequestState = value;
                }
            }
        }

        private Boolean IsLocationServiceRunning
        {
            get
            {
                lock (m_IsLocationServiceRunningMutex)
                {
                    return m_IsLocationServiceRunning;
                }
            }
            set
            {
                lock (m_IsLocationServiceRunningMutex)
                {
                    m_IsLocationServiceRunning = value;
                }
            }
        }

        private AndroidLocation LastLocation
        {
            get
            {
                lock (m_LastLocationMutex)
                {
                    return m_LastLocation;
                }
            }
            set
            {
                lock (m_LastLocationMutex)
                {
                    m_LastLocation = value;
                }
            }
        }

        private Boolean IsLocationProviderEnabled
        {
            get
            {
                lock (m_IsLocationProviderEnabledMutex)
                {
                    return m_IsLocationProviderEnabled;
                }
            }
            set
            {
                lock (m_IsLocationProviderEnabledMutex)
                {
                    m_IsLocationProviderEnabled = value;
                }
            }
        }

        private TaskCompletionSource<Boolean> PermissionTaskCompletionSource
        {
            get
            {
                lock (m_PermissionTaskCompletionSourceMutex)
                {
                    return m_PermissionTaskCompletionSource;
                }
            }
            set
            {
                lock (m_PermissionTaskCompletionSourceMutex)
                {
                    m_PermissionTaskCompletionSource = value;
                }
            }
        }

        /// <summary>
        /// Gets the mobile registration contract this app uses when registering.
        /// </summary>
        /// <value>The mobile registration contract.</value>
        public SelnoRixMobileRegistrationContract MobileRegistrationContract
        {
            // Builds a fresh contract on every read from the current device and app info plus the
            // stored device id, so a changed setting shows up on the next read.
            get
            {
                return
                    new SelnoRixMobileRegistrationContract
                    {
                        Name = DeviceInfo.Name,
                        UniqueId = App.Settings.DeviceId,
                        MobileVersion = AppInfo.VersionString,
                        DeviceManufacturer = DeviceInfo.Manufacturer,
                        DeviceModel = DeviceInfo.Model,
                        DeviceVersion = DeviceInfo.VersionString,
                    };
            }
        }

        /// <summary>
        /// Raised when the app is being created.
        /// This is the first thing that happens when the app launches.
        /// </summary>
        /// <param name="savedInstanceState">Saved instance state.</param>
        protected override async void OnCreate(Bundle savedInstanceState)
        {
            // Window features have to be requested before any content is added, so this precedes
            // base.OnCreate. SetTheme then replaces the splash theme named in the Activity
            // attribute with the main theme before the views are built.
            Window!.RequestFeature(global::Android.Views.WindowFeatures.ActionBar);
            SetTheme(Resource.Style.MainTheme);

            base.OnCreate(savedInstanceState);
            // AppCenter is started before the rest of setup, so the later startup steps run with
            // analytics and crash reporting active.
            AppCenterSetup();

            LogDebugMessage("OnCreate: Location app is coming to life.");

            // When the location service binds, its started flag sets both the running flag and the
            // provider-enabled flag, and the activity subscribes to the service's location and
            // provider events. The heartbeat sends locations only after this has set
            // IsLocationServiceRunning to true.
            AndroidAppManager.Current.LocationServiceConnected += (sender, e) =>
            {
                LogDebugMessage("ServiceConnected Event Raised");
                this.IsLocationServiceRunning = e.IsLocationServiceStarted;
                this.IsLocationProviderEnabled = e.IsLocationServiceStarted;
                AndroidAppManager.Current.LocationService.LocationChanged += HandleLocationChanged;
                AndroidAppManager.Current.LocationService.ProviderDisabled += HandleProviderDisabled;
                AndroidAppManager.Current.LocationService.ProviderEnabled += HandleProviderEnabled;
                AndroidAppManager.Current.LocationService.StatusChanged += HandleStatusChanged;
            };

#pragma warning disable CL003 // Wrong Tokenization of log4net log statement.
            // Initialize Logging
            this.InitializeLogging();
#pragma warning restore CL003 // Wrong Tokenization of log4net log statement.

            // The cast requires the MAUI application to be an App. Linking with this activity is
            // awaited before the heartbeat thread starts, so heartbeat work never runs against an
            // App that has not been linked yet.
            s_FormsApp = (App)Application.Current;
            Guard.IsNotNull(s_FormsApp, nameof(s_FormsApp)); // Check that application successfully passes the received instance.

            // Link Xamarin implementation with platform native implementation.
            await s_FormsApp.LinkWithNativeApp(this);

            // Start the service as soon as the app starts
            this.StartHeartbeatThread();

            LogDebugMessage("Running!");
        }

        /// <summary>
        /// Raised when the app is about to return to the 'foreground'.
        /// At this point, an app is not visible, but will be shortly.
        /// </summary>
        protected override void OnStart()
        {
            LogDebugMessage("OnStart: Android App is preparing to enter foreground");

            base.OnStart();
        }

        /// <summary>
        /// Raised when the app as returned to the 'foreground'.
        /// At this point the app is visible and running.
        /// </summary>
        protected override void OnResume()
        {
            LogDebugMessage("OnResume: Android app is moving into foreground");

            base.OnResume();
        }

        /// <summary>
        /// Raised when the app is about to move into the background.
        /// At this point, the app is visible but not running.
        /// </summary>
        protected override void OnPause()
        {
            LogDebugMessage("OnPause: Android app is moving to background");

            base.OnPause();
        }

        /// <summary>
        /// Raised when the app is completely in the background.
        /// This is the 'zero' state.  Nothing is running.
        /// </summary>
        protected override void OnStop()
        {
            LogDebugMessage("OnStop: Android app is in the background and screen is turned off");

            base.OnStop();
        }

        /// <summary>
        /// Raised when the app is about to be removed or erased from the device.
        /// Any app cleanup should be one at this spot.
        /// </summary>
        protected override void OnDestroy()
        {
            LogDebugMessage("OnDestroy: Android app is becoming inactive");
            base.OnDestroy();

            // The service is stopped before the heartbeat. StopLocationService also clears the
            // last location and resets the permission state.
            this.StopLocationService();
            this.StopHeartbeatThread();
        }

        /// <summary>
        /// Foreground location counts as granted when either fine or coarse access is granted.
        /// </summary>
        public Boolean AreForegroundLocationPermissionsGranted()
        {
            return ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessFineLocation) == Permission.Granted ||
                   ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessCoarseLocation) == Permission.Granted;
        }

        /// <summary>
        /// Before Android Q, background location is not a separate permission, so it is reported as
        /// granted.
        /// </summary>
        public Boolean IsBackgroundLocationPermissionGranted()
        {
            if (!OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Q))
            {
                return true;
            }

            return ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessBackgroundLocation) == Permission.Granted;
        }

        public Boolean IsCameraPermissionGranted()
        {
            return ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.Camera) == Permission.Granted;
        }

        /// <summary>
        /// Storage counts as granted only when both read and write access are granted.
        /// </summary>
        public Boolean IsStoragePermissionGranted()
        {
            return ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.ReadExternalStorage) == Permission.Granted
                && ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.WriteExternalStorage) == Permission.Granted;
        }

        /// <summary>
        /// Before Tiramisu, posting notifications needs no runtime permission, so it is reported as
        /// granted.
        /// </summary>
        public Boolean IsNotificationsPermissionGranted()
        {
            if (!OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
            {
                return true;
            }

            return ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.PostNotifications) == Permission.Granted;
        }

        /// <summary>
        /// When called from the heartbeat, this blocks that thread: the disclosure page is waited
        /// on with Wait, and each location request waits until the user answers. Foreground
        /// location comes first because background location can only be asked for once foreground
        /// is granted. The remaining permissions are requested together without waiting.
        /// </summary>
        public void RequestPermissions()
        {
            // Only a NotStarted flow goes ahead. InFlight or Completed calls return at once, so
            // repeated heartbeats do not stack prompts.
            if (this.PermissionsRequestState != RequestState.NotStarted)
            {
                return;
            }

            this.PermissionsRequestState = RequestState.InFlight;

            // Request location permission. This will include a user disclosure page.
            if (!this.AreForegroundLocationPermissionsGranted())
            {
                ((App)Application.Current).ShowLocationDisclosurePage().Wait();

                LogDebugMessage("Requesting foreground location permissions.");

                // Fine and coarse access are asked for together. The outcome is not read from the
                // callback but rechecked by the condition below.
                this.RequestPermissionAndWaitForUser(new[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessCoarseLocation },
                                                     RC_REQUEST_FOREGROUND_LOCATION_PERMISSIONS);
            }

            // Request background location permission. This has to come after the foreground permission is granted and only for Android Q and later.
            if (this.AreForegroundLocationPermissionsGranted() &&
                !this.IsBackgroundLocationPermissionGranted() &&
                OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Q))
            {
                LogDebugMessage("Requesting background location permissions.");

                this.RequestPermissionAndWaitForUser(new[] { global::Android.Manifest.Permission.AccessBackgroundLocation },
                                                RC_REQUEST_BACKGROUND_LOCATION_PERMISSION);
            }

            // Request other permissions.
            var permissions = new List<String>();

            // Camera access is requested only on devices that report a camera feature.
            if (!this.IsCameraPermissionGranted() &&
                PackageManager.HasSystemFeature(PackageManager.FeatureCamera))
            {
                permissions.Add(global::Android.Manifest.Permission.Camera);
            }

            if (!this.IsStoragePermissionGranted())
            {
                permissions.Add(global::Android.Manifest.Permission.ReadExternalStorage);
                permissions.Add(global::Android.Manifest.Permission.WriteExternalStorage);
            }

            if (!this.IsNotificationsPermissionGranted() &&
                OperatingSystem.IsAndroidVersionAtLeast((int)BuildVersionCodes.Tiramisu))
            {
                permissions.Add(global::Android.Manifest.Permission.PostNotifications);
            }
            
            // Non-location requests are sent without waiting. Their answer reaches
            // OnRequestPermissionsResult while PermissionTaskCompletionSource is null, so that
            // callback only logs.
            if (permissions.Count > 0)
            {
                LogDebugMessage("Requesting non-location permissions.");
                AndroidX.Core.App.ActivityCompat.RequestPermissions(this, permissions.ToArray(), RC_REQUEST_OTHER_PERMISSION);
            }

            // Completed is set even when the user denied access. The Completed branch of the
            // heartbeat checks the actual grants.
            this.PermissionsRequestState = RequestState.Completed;
        }

        /// <summary>
        /// Publishes a fresh completion source, shows the system dialog and blocks the calling
        /// thread until OnRequestPermissionsResult completes the source. Clearing it afterwards
        /// keeps later results from touching a finished source.
        /// </summary>
        private void RequestPermissionAndWaitForUser(String[] permissions, Int32 requestCode)
        {
            var task = new TaskCompletionSource<Boolean>();
            this.PermissionTaskCompletionSource = task;
            AndroidX.Core.App.ActivityCompat.RequestPermissions(this, permissions, requestCode);
            task.Task.Wait();
            this.PermissionTaskCompletionSource = null;
        }

        /// <summary>
        /// Completes any waiting source with true, whatever the request code or grant results are.
        /// The caller rechecks the grants itself.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            LogDebugMessage("Received response for Location permission request.");
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
            this.PermissionTaskCompletionSource?.TrySetResult(true);
        }

        public void StartFileChoosingActivity(Intent intent, int requestCode, Action<int, Result, Intent> resultCallback)
        {
            m_FileChooserCallback = resultCallback;
            this.StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Hands any result, whatever its request code, to the stored callback and then clears it,
        /// so a callback runs at most once.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);

            if (m_FileChooserCallback != null)
            {
                m_FileChooserCallback(requestCode, resultCode, data);
                m_FileChooserCallback = null;
            }
        }

        /// <summary>
        /// Each new fix replaces LastLocation and is pushed to the App straight away. The heartbeat
        /// also resends it on later ticks.
        /// </summary>
        public void HandleLocationChanged(Object sender, global::Android.Locations.LocationChangedEventArgs e)
        {
            this.LastLocation = e.Location;

            this.SafelyHandleInjectionOfLastKnownLocation(nameof(this.HandleLocationChanged));
        }

        /// <summary>
        /// LastLocation is kept but re-injected with the provider flag false. SendLocationHeartbeat
        /// sends nothing while the flag is false.
        /// </summary>
        public void HandleProviderDisabled(Object sender, global::Android.Locations.ProviderDisabledEventArgs e)
        {
            LogDebugMessage("Location provider disabled event raised");
            this.IsLocationProviderEnabled = false;

            this.SafelyHandleInjectionOfLastKnownLocation(nameof(this.HandleProviderDisabled));
        }

        public void HandleProviderEnabled(Object sender, global::Android.Locations.ProviderEnabledEventArgs e)
        {
            LogDebugMessage("Location provider enabled event raised");
            this.IsLocationProviderEnabled = true;

            this.SafelyHandleInjectionOfLastKnownLocation(nameof(this.HandleProviderEnabled));
        }

        public void HandleStatusChanged(Object sender, global::Android.Locations.StatusChangedEventArgs e)
        {
            LogDebugMessage("Location status changed, event raised");
        }

        /// <summary>
        /// The running flag is set only by the service-connected event. Until that event fires,
        /// each Completed heartbeat tick calls AndroidAppManager.StartLocationService again.
        /// </summary>
        public void StartLocationService()
        {
            if (IsLocationServiceRunning)
            {
                return;
            }

            LogDebugMessage("Starting Location Service.");
            AndroidAppManager.StartLocationService();
        }

        /// <summary>
        /// Besides stopping the service, this resets the permission state to NotStarted and drops
        /// the last location. A later login therefore reruns the permission flow, and an old fix is
        /// not sent.
        /// </summary>
        public void StopLocationService()
        {
            if (!IsLocationServiceRunning)
            {
                return;
            }

            LogDebugMessage("Stopping Location Service.");
            AndroidAppManager.StopLocationService();
            IsLocationServiceRunning = false;
            PermissionsRequestState = RequestState.NotStarted;
            LastLocation = null;
        }

        /// <summary>
        /// With a token source present, the thread is cancelled and joined. The loop checks the
        /// token only between passes, so Join can wait for a running helper pass plus up to the
        /// five-second delay. Without a token source the thread is interrupted instead.
        /// </summary>
        public void StopHeartbeatThread()
        {
            if (this.m_HeartbeatThread == null || !this.m_HeartbeatThread.IsAlive)
            {
                return;
            }

            LogDebugMessage("Stopping Heartbeat Thread.");

            if (this.m_HeartbeatCancellationSource != null)
            {
                this.m_HeartbeatCancellationSource.Cancel();
                this.m_HeartbeatThread.Join();
                this.m_HeartbeatCancellationSource.Dispose();
                this.m_HeartbeatCancellationSource = null;
                return;
            }

            this.m_HeartbeatThread.Interrupt();
        }

        /// <summary>
        /// Resets the running flag and the permission state so the new thread starts the permission
        /// flow from the beginning. The token is passed boxed through Thread.Start and unboxed in
        /// DoHeartbeatWork.
        /// </summary>
        public void StartHeartbeatThread()
        {
            // If the heartbeat thread is not null, it is already started and we are good.
            if (this.m_HeartbeatThread != null)
            {
                return;
            }

            LogDebugMessage("Starting Heartbeat Thread.");

            this.IsLocationServiceRunning = false;
            PermissionsRequestState = RequestState.NotStarted;

            this.m_HeartbeatCancellationSource = new CancellationTokenSource();
            this.m_HeartbeatThread = new System.Threading.Thread(this.DoHeartbeatWork);
            this.m_HeartbeatThread.Start(this.m_HeartbeatCancellationSource.Token);

            LogDebugMessage("Heartbeat Thread started. Thread id=" + m_HeartbeatThread.ManagedThreadId.ToString());
        }

        /// <summary>
        /// Copies the Android fix into the app's location type. Bearing in degrees becomes radians,
        /// for example 90 * 2π / 360 ≈ 1.571. Vertical accuracy is left null, and Time, in
        /// milliseconds since the Unix epoch, is kept as it is.
        /// </summary>
        private SelnoRixLocation ToSelnoRixLocation(AndroidLocation loc)
        {
            Guard.IsNotNull(loc, nameof(loc));

            return new SelnoRixLocation(loc.Latitude, loc.Longitude)
            {
                Speed = loc.Speed,
                Heading = loc.Bearing * 2.0 * Math.PI / 360.0,
                Accuracy = loc.Accuracy,
                Altitude = loc.Altitude,
                VerticalAccuracy = null,
                Timestamp = loc.Time,
            };
        }

        /// <summary>
        /// parentMethod only labels the log line. A null LastLocation skips injection, and an
        /// exception from injecting is logged as a warning and swallowed, so the location event
        /// handlers never throw back into the service.
        /// </summary>
        private void SafelyHandleInjectionOfLastKnownLocation(String parentMethod)
        {
            // Unable to share location obtained from GPS, nothing to share in this function!!
            if (this.LastLocation is null)
            {
                return;
            }

            // Location is valid and obtained from GPS, share with WebLocation process.
            try
            {
                s_FormsApp.InjectLocation(ToSelnoRixLocation(this.LastLocation), this.IsLocationProviderEnabled);
                s_Log.DebugFormat("{0} - Location: {1} was successfully injected.", parentMethod, this.LastLocation);
            }
            catch (Exception e)
            {
                s_Log.WarnFormat("Failed to inject last known location. Location:{0}. Exception: {1}.", this.LastLocation, e);
            }
        }

        /// <summary>
        /// Thread entry point. obj must be the CancellationToken boxed by StartHeartbeatThread, and
        /// a null obj ends the thread at once. Each loop pass runs one helper pass and then blocks
        /// for 5000 ms.
        /// </summary>
        public void DoHeartbeatWork(Object obj)
        {
            if (obj == null)
            {
                return;
            }

            LogDebugMessage("Inside DoHeartbeatWork");

            var token = (CancellationToken)obj;

            while (!token.IsCancellationRequested)
            {
                this.DoHeartbeatWorkHelper();
                Task.Delay(5000).Wait();
            }

            LogDebugMessage("Cancellation requested, exiting DoHeartbeatWork");
        }

        /// <summary>
        /// One tick. When logged out, it stops the location service; otherwise NotStarted runs the
        /// permission flow and InFlight just waits. Completed does nothing without foreground
        /// location, starts the service if it is not running, or else sends a heartbeat. Exceptions
        /// are logged so the loop keeps going.
        /// </summary>
        private void DoHeartbeatWorkHelper()
        {
            try
            {
                if (!App.Settings.IsLoggedIn)
                {
                    this.StopLocationService();
                    return;
                }

                switch (this.PermissionsRequestState)
                {
                    case RequestState.NotStarted:
                        LogDebugMessage("Requesting user for all permissions.");
                        this.RequestPermissions();
                        break;

                    case RequestState.InFlight:
                        LogDebugMessage("User is making a decision for Location permission.");
                        break;

                    case RequestState.Completed:
                        if (ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessFineLocation) != Permission.Granted &&
                            ContextCompat.CheckSelfPermission(this, global::Android.Manifest.Permission.AccessCoarseLocation) != Permission.Granted)
                        {
                            break;
                        }
                        
                        // Starting the service and sending happen on separate ticks. Heartbeats
                        // begin only after the connected event has set the running flag.
                        if (this.IsLocationServiceRunning == false)
                        {
                            this.StartLocationService();
                            break;
                        }
                        
                        this.SendLocationHeartbeat();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                LogDebugMessage("Exception in DoWork - " + e);
            }
        }

        /// <summary>
        /// Sends only when the provider is enabled and a fix exists, and the same fix is resent
        /// each tick until a new one arrives. The thread blocks on the Result of the async
        /// heartbeat call, and a result other than NoErrors is only logged.
        /// </summary>
        private void SendLocationHeartbeat()
        {
            try
            {
                if (this.IsLocationProviderEnabled && this.LastLocation is not null)
                {
                    var location = ToSelnoRixLocation(this.LastLocation);
                    this.ExecuteDebugLocation(location);
                    var heartbeatResult = s_FormsApp.HandleLocationChangesAndSendHeartbeat(location).Result;
                    if (heartbeatResult != Models.SelnoRixApiHelperResult.NoErrors)
                    {
                        LogDebugMessage("SendHeartbeat failed");
                    }
                }
                else
                {
                    LogDebugMessage("SendLocationHeartbeat failed - the provider is not enabled or no location received");
                }
            }
            catch (Exception e)
            {
                LogDebugMessage("Exception in SendLocationHeartbeat - " + e);
            }
        }

        /// <summary>
        /// Sets the LogPath global property to a Logs folder under the documents folder before
        /// reading log4net.config from the app assets, so the property exists when the
        /// configuration is applied. A failure is printed to the console and rethrown, which ends
        /// the rest of OnCreate.
        /// </summary>
        private void InitializeLogging()
        {
            var log4NetConfig = "log4net.config";
            using (Stream stream = this.Assets.Open(log4NetConfig))
            {
                try
                {
                    var logDir = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments), "Logs");
                    GlobalContext.Properties["LogPath"] = logDir;

                    XmlConfigurator.Configure(stream);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                    throw;
                }
            }
        }

        private void LogDebugMessage(String message)
        {
            s_Log.Debug(message);
        }

        /// <summary>
        /// Logs the latitude, longitude, speed and heading, with heading in radians, of the
        /// location about to be sent.
        /// </summary>
        private void ExecuteDebugLocation(SelnoRixLocation location)
        {
            this.LogDebugMessage("Location Variable: ");
            this.LogDebugMessage("Latitude = " + location.Latitude);
            this.LogDebugMessage("Longitude = " + location.Longitude);
            this.LogDebugMessage("Speed = " + location.Speed);
            this.LogDebugMessage("Heading = " + location.Heading);
        }

        /// <summary>
        /// Setup AppCenter based on apllication package name
        /// </summary>
        private void AppCenterSetup()
        {
            // The AppCenter secret is chosen by package name. An unlisted package name or a
            // missing ApplicationContext leaves appSecret empty, and the guard checks for that
            // before AppCenter.Start enables analytics and crash reporting.
            const string DELTA_APP_SECRET = "<appcenter-dev-app-secret>";
            const string BETA_APP_SECRET = "<appcenter-beta-app-secret>";
            const string PRODUCTION_APP_SECRET = "<appcenter-production-app-secret>";
            const string MASTERBUILDERS_APP_SECRET = "<appcenter-masterbuilders-app-secret>";
            var appSecret = "";
            var packageName = (ApplicationContext != null) ? ApplicationContext.PackageName : "";

            switch (packageName)
            {
                case "com.braterel.lanvotro.local":
                    appSecret = "local secret";
                    break;
                case "com.braterel.lanvotro.masterbuilders":
                    appSecret = MASTERBUILDERS_APP_SECRET;
                    break;
                case "com.braterel.lanvotro.dev":
                    appSecret = DELTA_APP_SECRET;
                    break;
                case "com.braterel.lanvotro.beta":
                    appSecret = BETA_APP_SECRET;
                    break;
                case "com.braterel.lanvotro":
                    appSecret = PRODUCTION_APP_SECRET;
                    break;
            }

            Guard.IsTrue(!String.IsNullOrEmpty(appSecret), nameof(appSecret));

            AppCenter.Start(appSecret, typeof(Analytics), typeof(Crashes));
        }
    }
}
