/*
 * Carries the LocationService instance across a local bind so the client can call it directly.
 * LocationServiceConnection sets IsBound to true on connect and to false on disconnect.
 */
using Android.OS;
using log4net;

namespace LanvoTro.UI.Platforms.Android.Services
{
    public class LocationServiceBinder : Binder
    {
        #region Fields
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LocationServiceBinder));
        #endregion

        #region Constructor
        public LocationServiceBinder(LocationService service)
        {
            s_Log.Debug("Initializing LocationServiceBinder");
            Service = service;
        }
        #endregion

        #region Properties
        public LocationService Service { get; }
        public bool IsBound { get; set; }
        #endregion
    }
}
