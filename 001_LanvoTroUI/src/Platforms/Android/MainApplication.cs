/*
 * Android application class that hands MAUI startup to MauiProgram.CreateMauiApp.
 */
using System;
using Android.App;
using Android.Runtime;
using Microsoft.Maui;
using Microsoft.Maui.Hosting;

namespace LanvoTro.UI.Platforms.Android
{
    [Application]
    public class MainApplication : MauiApplication
    {
        /// <summary>
        /// The Android runtime uses this handle and ownership constructor to create the managed
        /// object for the native application.
        /// </summary>
        public MainApplication(IntPtr handle, JniHandleOwnership ownership) : base(handle, ownership)
        {
        }

        protected override MauiApp CreateMauiApp() => MauiProgram.CreateMauiApp();
    }
}
