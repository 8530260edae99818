/*
 * Receives the bind callbacks for LocationService, starts location updates once the binder
 * arrives, and reports the outcome through ServiceConnected. The binder given to the constructor
 * is replaced by the one Android delivers in OnServiceConnected, and IsBound on that binder tracks
 * the connection state.
 */
using Android.Content;
using Android.OS;
using Java.Lang;
using log4net;
using System;

namespace LanvoTro.UI.Platforms.Android.Services
{
    public class ServiceConnectedEventArgs : EventArgs
    {
        public IBinder Binder { get; set; }
        /// <summary>
        /// Copied from LocationService.IsStarted after the start attempt has finished, so it tells
        /// whether either provider path registered.
        /// </summary>
        public bool IsLocationServiceStarted { get; set; }
    }

    public class LocationServiceConnection : Java.Lang.Object, IServiceConnection
    {
        #region Events
        /// <summary>
        /// Starts with an empty delegate, so raising it needs no subscriber check.
        /// </summary>
        public event EventHandler<ServiceConnectedEventArgs> ServiceConnected = delegate { };
        #endregion

        #region Fields
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(LocationServiceConnection));

        private LocationServiceBinder m_Binder;
        #endregion

        #region Constructor
        public LocationServiceConnection(LocationServiceBinder binder)
        {
            s_Log.Debug("Initializing LocationServiceConnection");

            if (binder != null)
            {
                m_Binder = binder;
            }
            else
            {
                s_Log.Error("LocationServiceBinder is null");
            }
        }
        #endregion

        #region Properties
        public LocationServiceBinder Binder
        {
            get
            {
                return m_Binder;
            }
            set
            {
                m_Binder = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The event fires only after StartLocationUpdatesAsync completes, so subscribers see the
        /// result of the start. A binder of any other type only logs an error, and no event is
        /// raised.
        /// </summary>
        public async void OnServiceConnected(ComponentName name, IBinder service)
        {
            s_Log.Debug("OnServiceConnected entry");

            // The cast succeeds only for the LocationServiceBinder returned by
            // LocationService.OnBind in this process.
            var serviceBinder = service as LocationServiceBinder;
            if (serviceBinder != null)
            {
                m_Binder = serviceBinder;
                m_Binder.IsBound = true;

                await serviceBinder.Service.StartLocationUpdatesAsync();

                // Raise event when service is connected to location service
                ServiceConnected(this, new ServiceConnectedEventArgs()
                {
                    Binder = service,
                    IsLocationServiceStarted = serviceBinder.Service.IsStarted,
                });

                s_Log.Debug("OnServiceConnected - calling StartLocationUpdatesAsync");
            }
            else
            {
                s_Log.Error("ServiceBinder is not LocationServiceBinder");
            }

            s_Log.Debug("OnServiceConnected exit");
        }

        /// <summary>
        /// Android calls this when the service connection is lost unexpectedly, not on a normal
        /// unbind, so IsBound is cleared only in that case.
        /// </summary>
        public void OnServiceDisconnected(ComponentName name)
        {
            m_Binder.IsBound = false;

            s_Log.Debug("OnServiceDisconnected Called - setting IsBound to false");
        }

        #endregion
    }
}
