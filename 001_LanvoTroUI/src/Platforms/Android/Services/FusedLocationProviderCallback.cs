/*
 * Location callback that forwards the first non-null fix from each location result to the listener
 * given at construction.
 */
using System.Linq;
using Android.Gms.Location;
using Android.Locations;
using BrateRel.Shared.Core;
using log4net;

namespace LanvoTro.UI.Platforms.Android.Services
{
    public class FusedLocationProviderCallback : LocationCallback
    {
        private readonly ILocationListener m_LocationListener;
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(FusedLocationProviderCallback));

        /// <summary>
        /// The listener is required, and the guard checks it before it is stored.
        /// </summary>
        public FusedLocationProviderCallback(ILocationListener locationListener)
        {
            Guard.IsNotNull(locationListener, nameof(locationListener));
            m_LocationListener = locationListener;
        }

        /// <summary>
        /// An empty result, or one holding only null entries, forwards nothing. Otherwise only the
        /// first non-null fix is logged and passed on, and any later fixes in the same batch are
        /// dropped.
        /// </summary>
        public override void OnLocationResult(LocationResult result)
        {

            if (result.Locations.Any())
            {
                var location = result.Locations
                                      .FirstOrDefault(l => l != null);
                if (location != null)
                {
                    s_Log.DebugFormat("The location is ({0},{1})", location.Latitude, location.Longitude);
                    this.m_LocationListener.OnLocationChanged(location);
                }
            }
        }
    }
}
