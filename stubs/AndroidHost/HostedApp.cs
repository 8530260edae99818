// Stands in for Android's part in running the app: creates MainApplication (which builds the MAUI
// app and so App) and MainActivity, calls their lifecycle, and does what a person at the device
// would: reads the page shown, types into the login page, and moves the device (location fixes).
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Gms.Location;
using Android.Runtime;
using LanvoTro.UI.Pages;
using LanvoTro.UI.Platforms.Android;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace AndroidHost
{
    public sealed class HostedApp
    {
        private readonly Instrumentation m_Instrumentation = new Instrumentation();

        private HostedApp(MainApplication application, MainActivity activity)
        {
            Application = application;
            Activity = activity;
        }

        public MainApplication Application { get; }
        public MainActivity Activity { get; }

#pragma warning disable CS0618 // The app shows its pages through Application.MainPage.
        public Page CurrentPage => Microsoft.Maui.Controls.Application.Current?.MainPage;
#pragma warning restore CS0618

        /// <summary>Sets up the platform for DIR, then starts the app as Android does: application, then activity.</summary>
        public static HostedApp Start(string dataDirectory)
        {
            HostPlatform.Setup(dataDirectory);
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { PackageName = HostPlatform.PACKAGE_NAME };
            var hosted = new HostedApp(application, new MainActivity());
            hosted.m_Instrumentation.CallApplicationOnCreate(application);
            hosted.m_Instrumentation.CallActivityOnCreate(hosted.Activity, null);
            hosted.m_Instrumentation.CallActivityOnStart(hosted.Activity);
            hosted.m_Instrumentation.CallActivityOnResume(hosted.Activity);
            return hosted;
        }

        public void Stop()
        {
            m_Instrumentation.CallActivityOnPause(Activity);
            m_Instrumentation.CallActivityOnStop(Activity);
            m_Instrumentation.CallActivityOnDestroy(Activity);
        }

        /// <summary>Waits until the app shows a page other than the start-up wait page.</summary>
        public async Task<Page> WaitForPageAsync(Func<Page, bool> isWanted, TimeSpan timeout)
        {
            var end = DateTime.UtcNow + timeout;
            while (DateTime.UtcNow < end)
            {
                var page = CurrentPage;
                if (page != null && isWanted(page))
                {
                    return page;
                }

                await Task.Delay(50);
            }

            return CurrentPage;
        }

        /// <summary>Types the name and password into the login page's fields and taps its login button.</summary>
        public void SignIn(LoginPage page, string user, string password)
        {
            var entries = page.GetVisualTreeDescendants().OfType<Entry>().ToList();
            entries.First(e => !e.IsPassword).Text = user;
            entries.First(e => e.IsPassword).Text = password;
            ((IButtonController)page.FindByName<Button>("LoginButtonId")).SendClicked();
        }

        /// <summary>Moves the device: the fused location client delivers the fix.</summary>
        public void GiveFix(double latitude, double longitude)
        {
            var location = new Android.Locations.Location("fused")
            {
                Latitude = latitude,
                Longitude = longitude,
                Accuracy = 5,
                Time = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
            };
            LocationServices.GetFusedLocationProviderClient(Activity).SetMockLocationAsync(location).Wait();
        }

        /// <summary>What a person sees: the page, the login page's error text, the main page's web view address.</summary>
        public static string Describe(Page page)
        {
            switch (page)
            {
                case LoginPage login:
                    var error = login.FindByName<Label>("ErrorLabel");
                    return $"LoginPage error: \"{(error.IsVisible ? error.Text : string.Empty)}\"";
                case MainPage main:
                    return $"MainPage url: {(main.FindByName<WebView>("webView").Source as UrlWebViewSource)?.Url}";
                default:
                    return page?.GetType().Name ?? "(no page)";
            }
        }
    }
}
