// Stands in for Google Play services (Xamarin.GooglePlayServices.Base and .Location): the
// availability check (services present) and the fused location client. The client delivers the
// fixes the host program gives it (SetMockLocationAsync) as LocationResults to every registered
// callback, and answers GetLastLocationAsync with the last of them.
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;

namespace Android.Gms.Common
{
    public class ConnectionResult : Java.Lang.Object
    {
        public const int Success = 0;
    }

    public class GoogleApiAvailability : Java.Lang.Object
    {
        public static GoogleApiAvailability Instance { get; } = new GoogleApiAvailability();

        /// <summary>
        /// Always reports success in this stub, whatever the device; the real check can report
        /// services that are missing, disabled or out of date.
        /// </summary>
        public int IsGooglePlayServicesAvailable(Context context) => ConnectionResult.Success;

        public bool IsUserResolvableError(int errorCode) => false;

        public string GetErrorString(int errorCode) => string.Empty;
    }
}

namespace Android.Gms.Location
{
    public static class LocationServices
    {
        public static IFusedLocationProviderClient GetFusedLocationProviderClient(Context context)
        {
            return new FusedLocationProviderClient();
        }
    }

    public interface IFusedLocationProviderClient
    {
        Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper);

        Task<Android.Locations.Location> GetLastLocationAsync();

        Task RemoveLocationUpdates(LocationCallback callback);

        Task SetMockLocationAsync(Android.Locations.Location location);
    }

    public class FusedLocationProviderClient : Java.Lang.Object, IFusedLocationProviderClient
    {
        private static readonly List<LocationCallback> s_Callbacks = new List<LocationCallback>();
        private static Android.Locations.Location s_LastLocation;

        /// <summary>
        /// Ignores the request's interval and the looper, so callbacks run on the thread that calls
        /// SetMockLocationAsync, not on the given looper as in Play services.
        /// </summary>
        public Task RequestLocationUpdatesAsync(LocationRequest request, LocationCallback callback, Looper looper)
        {
            lock (s_Callbacks)
            {
                s_Callbacks.Add(callback);
            }

            return Task.CompletedTask;
        }

        public Task<Android.Locations.Location> GetLastLocationAsync()
        {
            lock (s_Callbacks)
            {
                return Task.FromResult(s_LastLocation);
            }
        }

        public Task RemoveLocationUpdates(LocationCallback callback)
        {
            lock (s_Callbacks)
            {
                s_Callbacks.Remove(callback);
            }

            return Task.CompletedTask;
        }

        /// <summary>
        /// Needs no mock mode here; Play services rejects a mock location unless mock mode was
        /// turned on first.
        /// </summary>
        public Task SetMockLocationAsync(Android.Locations.Location location)
        {
            LocationCallback[] callbacks;
            lock (s_Callbacks)
            {
                s_LastLocation = location;
                callbacks = s_Callbacks.ToArray();
            }

            foreach (var callback in callbacks)
            {
                callback.OnLocationResult(LocationResult.Create(new[] { location }));
            }

            return Task.CompletedTask;
        }
    }

    public class LocationRequest : Java.Lang.Object
    {
        public class Builder : Java.Lang.Object
        {
            public Builder(int priority, long intervalMillis)
            {
            }

            public Builder SetMinUpdateDistanceMeters(float minUpdateDistanceMeters) => this;

            public Builder SetGranularity(int granularity) => this;

            public LocationRequest Build() => new LocationRequest();
        }
    }

    public static class Priority
    {
        public const int PriorityHighAccuracy = 100;
    }

    public static class Granularity
    {
        public const int GranularityPermissionLevel = 0;
    }

    public class LocationCallback : Java.Lang.Object
    {
        public virtual void OnLocationResult(LocationResult result)
        {
        }
    }

    public class LocationResult : Java.Lang.Object
    {
        private LocationResult(IList<Android.Locations.Location> locations)
        {
            Locations = locations;
        }

        public IList<Android.Locations.Location> Locations { get; }

        public static LocationResult Create(IList<Android.Locations.Location> locations) => new LocationResult(locations);
    }
}
