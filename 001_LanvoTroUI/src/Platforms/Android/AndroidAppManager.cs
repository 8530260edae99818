/*
 * Starts, binds and stops the app's Android location service through one shared static connection.
 * StartLocationService starts the service on a background task, as a foreground service from API
 * 26 on, and then binds to it. When binding completes, the connection's event is forwarded through
 * LocationServiceConnected, and from then on the LocationService property can return the service.
 * StopLocationService unbinds first and then asks the service to stop itself.
 */
namespace LanvoTro.UI.Platforms.Android;

using System;
using System.Linq;
using System.Threading.Tasks;
using LanvoTro.UI.Models;
using global::Android.App;
using global::Android.Content;
using global::Android.Net;
using Microsoft.AppCenter.Analytics;
using LanvoTro.UI.Platforms.Android.Services;

public class AndroidAppManager
{
    static readonly log4net.ILog s_Log = log4net.LogManager.GetLogger(typeof(AndroidAppManager));

    /// <summary>
    /// Starts with an empty handler so the forwarding lambda in the constructor can invoke it
    /// without a null check, even before anyone subscribes.
    /// </summary>
    public event EventHandler<ServiceConnectedEventArgs> LocationServiceConnected = delegate { };

    public static AndroidAppManager Current { get; }
    protected static LocationServiceConnection LocationServiceConnection;

    static AndroidAppManager()
    {
        Current = new AndroidAppManager();
    }

    /// <summary>
    /// Called by the static constructor to create the static connection that both
    /// StartLocationService and StopLocationService rely on.
    /// </summary>
    protected AndroidAppManager()
    {
        LocationServiceConnection = new LocationServiceConnection(null);
        LocationServiceConnection.ServiceConnected += (object sender, ServiceConnectedEventArgs e) =>
        {
            s_Log.Debug("Service Connected");
            this.LocationServiceConnected(this, e);
        };
    }

    public LocationService LocationService
    {
        get
        {
            // If the connection has no binder yet, reading this throws, so callers should wait for
            // LocationServiceConnected before using the service.
            if (LocationServiceConnection.Binder == null)
            {
                throw new Exception("Service not bound yet");
            }

            return LocationServiceConnection.Binder.Service;
        }
    }

    public static void StartLocationService()
    {
        System.Threading.Tasks.Task.Factory.StartNew(() =>
        {
            s_Log.Debug("Calling StartService");

            if (OperatingSystem.IsAndroidVersionAtLeast(26))
            {
                global::Android.App.Application.Context.StartForegroundService(new Intent(global::Android.App.Application.Context, typeof(LocationService)));
            }
            else
            {
                global::Android.App.Application.Context.StartService(new Intent(global::Android.App.Application.Context, typeof(LocationService)));
            }

            Intent serviceToStart = new Intent(global::Android.App.Application.Context, typeof(LocationService));

            s_Log.Debug("Calling service binding");

            // AutoCreate keeps the service created for as long as this binding exists, independent
            // of the start call above.
            global::Android.App.Application.Context.BindService(serviceToStart, LocationServiceConnection, Bind.AutoCreate);
        });
    }

    public static void StopLocationService()
    {
        s_Log.Debug("StopLocationService");

        if (LocationServiceConnection?.Binder != null)
        {
            s_Log.Debug("Unbinding from LocationService");

            if (LocationServiceConnection.Binder.IsBound)
            {
                try
                {
                    global::Android.App.Application.Context.UnbindService(LocationServiceConnection);
                }
                catch (Java.Lang.IllegalArgumentException ex)
                {
                    s_Log.Error("Something went wrong while attempting to unbind the LocationServiceConnection.", ex);
                }
            }
        }

        if (LocationServiceConnection?.Binder != null && AndroidAppManager.Current.LocationService != null)
        {
            s_Log.Debug("Stopping the LocationService");
            AndroidAppManager.Current.LocationService.StopSelf();
        }
    }
}
