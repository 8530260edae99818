// Stands in for Android's part in running the app: creates MainApplication (which builds the MAUI
// app and so App) and MainActivity, calls their lifecycle, and does what a person at the device
// would: reads the page shown, types into the login page, moves the device (location fixes), and does
// the actions of the README's "What the person at the device does" (DoAsync).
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
        /// <summary>How long an action waits for the page it acts on.</summary>
        private static readonly TimeSpan s_ActionWait = TimeSpan.FromSeconds(10);
        private readonly Instrumentation m_Instrumentation = new Instrumentation();
        private string m_UploadFile;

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
        public static HostedApp Start(string dataDirectory, string location = null)
        {
            HostPlatform.Setup(dataDirectory, location);
            var application = new MainApplication(IntPtr.Zero, JniHandleOwnership.DoNotTransfer) { PackageName = HostPlatform.PACKAGE_NAME };
            var hosted = new HostedApp(application, new MainActivity());
            Android.App.Activity.ActivityForResult = hosted.Choose;
            hosted.m_Instrumentation.CallApplicationOnCreate(application);
            Microsoft.Maui.Controls.Application.Current.PropertyChanged += hosted.OnAppPropertyChanged;
            HostPlatform.Print($"page: {Describe(hosted.CurrentPage)}");
            hosted.m_Instrumentation.CallActivityOnCreate(hosted.Activity, null);
            hosted.m_Instrumentation.CallActivityOnStart(hosted.Activity);
            hosted.m_Instrumentation.CallActivityOnResume(hosted.Activity);
            return hosted;
        }

        /// <summary>Each page the app shows is printed; a MainPage and its web view get their handlers, as on the device.</summary>
        private void OnAppPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != "MainPage")
            {
                return;
            }

            var page = CurrentPage;
            HostPlatform.Print($"page: {Describe(page)}");
            if (page is MainPage main && main.Handler == null)
            {
                main.FindByName<WebView>("webView").Handler = new HostWebViewHandler();
                main.Handler = new HostPageHandler();
            }
        }

        /// <summary>The file chooser that the upload's intent starts: it picks FILE (upload:FILE) and answers Ok.</summary>
        private (Result, Android.Content.Intent) Choose(Android.Content.Intent intent)
        {
            var uri = Android.Net.Uri.Parse(new Uri(System.IO.Path.GetFullPath(m_UploadFile)).AbsoluteUri);
            var multiple = intent.Extras.TryGetValue(Android.Content.Intent.ExtraAllowMultiple, out var allowed) && allowed;
            HostPlatform.Print($"chooser ({intent.Action}, type {intent.Type}, {string.Join(", ", intent.Categories)}{(multiple ? ", multiple" : string.Empty)}) picks {uri}");
            return (Result.Ok, multiple ? new Android.Content.Intent { ClipData = Android.Content.ClipData.NewRawUri(null, uri) } : new Android.Content.Intent { Data = uri });
        }

        public void Stop()
        {
            m_Instrumentation.CallActivityOnPause(Activity);
            m_Instrumentation.CallActivityOnStop(Activity);
            m_Instrumentation.CallActivityOnDestroy(Activity);
        }

        /// <summary>Waits up to TIMEOUT until the app shows a page that IS_WANTED; then the page shown.</summary>
        public async Task<Page> WaitForPageAsync(Func<Page, bool> isWanted, TimeSpan timeout) =>
            await FindAsync(() => CurrentPage is { } page && isWanted(page) ? page : null, timeout) ?? CurrentPage;

        /// <summary>Types the name and password into the login page's fields and taps its login button.</summary>
        public void SignIn(LoginPage page, string user, string password)
        {
            var entries = page.GetVisualTreeDescendants().OfType<Entry>().ToList();
            entries.First(e => !e.IsPassword).Text = user;
            entries.First(e => e.IsPassword).Text = password;
            ((IButtonController)page.FindByName<Button>("LoginButtonId")).SendClicked();
        }

        /// <summary>The actions DoAsync knows, by the name before any ':'.</summary>
        public static readonly string[] ActionNames = { "tap", "visit", "back", "download", "upload", "home", "return" };

        /// <summary>
        /// Does ACTION as a person would, once the page it acts on is shown: tap:NAME, tap:background,
        /// visit:URL, back, download:URL, upload:FILE, home, return. Throws TimeoutException when that
        /// page does not show.
        /// </summary>
        public async Task DoAsync(string action)
        {
            HostPlatform.Print("do: " + action);
            var argument = action.Substring(action.IndexOf(':') + 1);
            switch (action.Split(':')[0])
            {
                case "tap" when argument == "background":
                    // Three taps within the login page's two seconds.
                    var login = await ShownAsync(() => CurrentPage as LoginPage, "no LoginPage is shown");
                    var area = login.GetVisualTreeDescendants().OfType<BoxView>().First(b => b.GestureRecognizers.Count > 0);
                    for (var tap = 0; tap < 3; tap++)
                    {
                        Tap(area);
                    }

                    break;
                case "tap":
                    Tap(await ShownAsync(() => CurrentPage?.FindByName<VisualElement>(argument) is { IsVisible: true } element ? element : null, $"{argument} is not shown"));
                    break;
                case "visit":
                    (await WebViewShownAsync()).Navigate(argument, WebNavigationEvent.NewPage);
                    break;
                case "back":
                    CurrentPage.SendBackButtonPressed();
                    break;
                case "download":
                    // As the portal's download link does: the form to post, then the app's download address.
                    var page = await WebViewShownAsync();
                    page.Evaluate($"this.agl = this.agl || {{}}; agl.downloadPostForm = {{ url: '{argument}', subject: 'Form download', cookieName: 'PortalSession', cookieValue: 'host', data: {{}} }};");
                    page.Navigate("lanvotro://downloadpostform", WebNavigationEvent.NewPage);
                    break;
                case "upload":
                    // The portal's file input: the browser asks the chrome client for a get-content chooser.
                    var view = (await WebViewShownAsync()).PlatformView;
                    m_UploadFile = argument;
                    view.WebChromeClient.OnShowFileChooser(view, new FileInput(), new GetContentParams());
                    break;
                case "home":
                    m_Instrumentation.CallActivityOnPause(Activity);
                    m_Instrumentation.CallActivityOnStop(Activity);
                    break;
                case "return":
                    m_Instrumentation.CallActivityOnStart(Activity);
                    m_Instrumentation.CallActivityOnResume(Activity);
                    break;
                default:
                    throw new ArgumentException($"unknown action {action}");
            }
        }

        private Task<HostWebViewHandler> WebViewShownAsync() =>
            ShownAsync(() => (CurrentPage as MainPage)?.FindByName<WebView>("webView").Handler as HostWebViewHandler, "no MainPage is shown");

        /// <summary>What FIND finds once the page shows it, waiting up to the action wait; then a TimeoutException saying FAILURE.</summary>
        private static async Task<T> ShownAsync<T>(Func<T> find, string failure) where T : class =>
            await FindAsync(find, s_ActionWait) ?? throw new TimeoutException(failure);

        /// <summary>What FIND finds, asking again every 50 ms for up to TIMEOUT; then null.</summary>
        private static async Task<T> FindAsync<T>(Func<T> find, TimeSpan timeout) where T : class
        {
            var end = DateTime.UtcNow + timeout;
            T found;
            while ((found = find()) == null && DateTime.UtcNow < end)
            {
                await Task.Delay(50);
            }

            return found;
        }

        /// <summary>The page's file input: prints the files it receives.</summary>
        private sealed class FileInput : Java.Lang.Object, Android.Webkit.IValueCallback
        {
            public void OnReceiveValue(Java.Lang.Object value) =>
                HostPlatform.Print($"file input receives {string.Join(", ", ((Java.Interop.JavaObjectArray<Java.Lang.Object>)value).Items)}");
        }

        private sealed class GetContentParams : Android.Webkit.WebChromeClient.FileChooserParams
        {
            public override Android.Content.Intent CreateIntent() => new Android.Content.Intent(Android.Content.Intent.ActionGetContent);
        }

        /// <summary>A button runs its Clicked and command; another view runs its tap gestures' commands.</summary>
        private static void Tap(VisualElement element)
        {
            if (element is IButtonController button)
            {
                button.SendClicked();
                return;
            }

            foreach (var gesture in ((View)element).GestureRecognizers.OfType<TapGestureRecognizer>())
            {
                gesture.Command?.Execute(gesture.CommandParameter);
            }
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
