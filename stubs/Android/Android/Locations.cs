// Stands in for Android.Locations: a location fix, the listener interface, the platform location
// manager (no provider here: the app's fused client path is the one that gets fixes), and the
// event arguments the app raises.
using System;
using System.Collections.Generic;
using Android.OS;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        public Location(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }
        public float Accuracy { get; set; }
        public float Bearing { get; set; }
        public float Speed { get; set; }
        public long Time { get; set; }

        public override string ToString()
        {
            return FormattableString.Invariant($"Location[{Provider} {Latitude},{Longitude}]");
        }
    }

    public interface ILocationListener
    {
        void OnLocationChanged(Location location);

        void OnProviderDisabled(string provider);

        void OnProviderEnabled(string provider);

        void OnStatusChanged(string provider, Availability status, Bundle extras);
    }

    /// <summary>
    /// There is no provider in this stub. IsProviderEnabled is false, GetBestProvider and
    /// GetLastKnownLocation give null, and RequestLocationUpdates never calls the listener, unlike
    /// Android, where an enabled provider delivers fixes.
    /// </summary>
    public class LocationManager : Java.Lang.Object
    {
        public IList<string> AllProviders { get; } = new List<string>();

        public bool IsProviderEnabled(string provider) => false;

        public string GetBestProvider(Criteria criteria, bool enabledOnly) => null;

        public Location GetLastKnownLocation(string provider) => null;

        public void RequestLocationUpdates(string provider, long minTime, float minDistance, ILocationListener listener)
        {
        }

        public void RemoveUpdates(ILocationListener listener)
        {
        }
    }

    public class Criteria : Java.Lang.Object
    {
        public Accuracy Accuracy { get; set; }
        public Power PowerRequirement { get; set; }
    }

    public enum Accuracy
    {
        Fine = 1,
        Coarse = 2,
    }

    public enum Power
    {
        Low = 1,
        Medium = 2,
        High = 3,
    }

    public enum Availability
    {
        OutOfService = 0,
        TemporarilyUnavailable = 1,
        Available = 2,
    }

    public class LocationChangedEventArgs : EventArgs
    {
        public LocationChangedEventArgs(Location location)
        {
            Location = location;
        }

        public Location Location { get; }
    }

    public class ProviderDisabledEventArgs : EventArgs
    {
        public ProviderDisabledEventArgs(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
    }

    public class ProviderEnabledEventArgs : EventArgs
    {
        public ProviderEnabledEventArgs(string provider)
        {
            Provider = provider;
        }

        public string Provider { get; }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(string provider, Availability status, Bundle extras)
        {
            Provider = provider;
            Status = status;
            Extras = extras;
        }

        public string Provider { get; }
        public Availability Status { get; }
        public Bundle Extras { get; }
    }
}
