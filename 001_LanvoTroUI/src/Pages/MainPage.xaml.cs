using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using LanvoTro.UI.Platforms.Android.Renderers;
using log4net;
using SelnoRix.WebPlatform.Services.Contracts;
using BrateRel.Shared.Core;
using LanvoTro.UI.Models;
using LanvoTro.UI.ViewModels;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Storage;
using Guard = BrateRel.Shared.Core.Guard;

// ReSharper disable AccessToModifiedClosure

/*
 * This is the page that loads the WebView and renders SelnoRix.
 */
namespace LanvoTro.UI.Pages
{
    public partial class MainPage
    {
        /// <summary>
        /// Instance-level logger shared by all MainPage instances; the download and external-link
        /// failures are written here.
        /// </summary>
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(MainPage));
        private bool m_OnMapView;
        public const string MAPS_PAGE_MAIN = @"MapMain";
        private readonly App m_App;
        private readonly MainViewModel m_MainViewModel;
        private readonly HttpClient m_HttpClient;
        private SelnoRixLocation m_LastLocation;

        /// <summary>
        /// The view model is bound before InitializeComponent, so the XAML IsBusy bindings resolve
        /// against it from the start.
        /// </summary>
        public MainPage(App app)
        {
            m_App = app;

            m_MainViewModel = new MainViewModel();
            BindingContext = m_MainViewModel;

            // Cookies are off on the handler, so nothing is stored or replayed between downloads;
            // each POST carries only the cookie read from the page.
            m_HttpClient = new HttpClient (new HttpClientHandler {UseCookies = false});
            // Seeds the stored fix so InjectLocation's timestamp check works from the first
            // update.
            m_LastLocation = app.LastLocation;

            Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific.Page.SetUseSafeArea(On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>(), true);

            InitializeComponent();

#if DEBUG
            Android.Webkit.WebView.SetWebContentsDebuggingEnabled(true);
#endif

            LoginAndRedirectWebView();
        }

        private void LoginAndRedirectWebView()
        {
            var url = m_App.ApiHelper.GetAuthenticationUri();
            webView.Source = url;
        }

        /// <summary>
        /// On success, reloads the sign-in URI and re-enables the web view that OnNavigating
        /// disabled. On failure, returns to the main page with a logout result.
        /// </summary>
        private async void ReLogin()
        {
            var result = await m_App.ApiHelper.RequestAuthorizationCode();
            if (result == SelnoRixApiHelperResult.NoErrors)
            {
                var url = m_App.ApiHelper.GetAuthenticationUri();
                if (url != null)
                {
                    webView.Source = url;
                }

                // Re-enabled even when no URI came back; otherwise the view would stay disabled.
                webView.IsEnabled = true;
            }
            else
            {
                m_App.PresentMainPage(false, SelnoRixApiHelperResult.ServerLogoutSuccess);
            }
        }

        /// <summary>
        /// The platform view exists only once the handler is attached, so JavaScript and the chrome
        /// client are set here, not in the constructor.
        /// </summary>
        protected override void OnHandlerChanged()
        {
            base.OnHandlerChanged();

            var platformWebView = webView.Handler.PlatformView as Android.Webkit.WebView;
            platformWebView.Settings.JavaScriptEnabled = true;
            platformWebView.SetWebChromeClient(new UploadChromeClient(platformWebView.Context));
        }

        private void OnNavigating(object sender, WebNavigatingEventArgs e)
        {
            // Set for every navigation; each branch that cancels the navigation clears it again,
            // because no Navigated event follows.
            m_MainViewModel.IsBusy = true;
            // Cleared on every navigation and set again only when the map page finishes loading,
            // so location injection stops when the user leaves the map.
            m_OnMapView = false;

            // Lowercased for case-insensitive matching; the original e.Url is still used for
            // logging and launching.
            var url = e.Url.ToLowerInvariant();
            var baseUrl = m_App.ApiHelper.BaseUrl.ToLowerInvariant();

            if (url == "lanvotro://crash")
            {
                Guard.Fail("Crash App link clicked");
            }

            // The portal's login page is never shown: the navigation is cancelled and the view
            // stays disabled until ReLogin completes.
            if (url.Contains(@"account/login?") || url.EndsWith(@"account/login"))
            {
                ReLogin();
                webView.IsEnabled = false;
                e.Cancel = true;
                return;
            }

            // Returning here skips the base-URL check below, so these payment pages load inside
            // the web view although they are off-site.
            if (url.Contains(@"paypal.com/smart/button") ||
                url.Contains(@"cybersource.com"))
            {
                m_MainViewModel.IsBusy = false;
                return;
            }

            // The app signs out only when a user is recorded; otherwise the logoff URL falls
            // through and loads like any page under the base URL.
            if (url.StartsWith($"{baseUrl}/account/logoff"))
            {
                if (App.Settings.LoggedInUser != null)
                {
                    m_App.LogOffUser();
                    return;
                }
            }

            if (url == "lanvotro://downloadpostform")
            {
                s_Log.DebugFormat("Opening '{0}' as POST file save", e.Url);
                m_MainViewModel.IsBusy = false;
                e.Cancel = true;

                // The Navigating handler cannot await, and page script has to be evaluated on the
                // UI thread, so the download runs later on the main thread.
                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    var requestUrlResult = string.Empty;
                    var requestSubject = string.Empty;
                    var requestCookieName = string.Empty;
                    var requestCookieValue = string.Empty;
                    var requestFormData = string.Empty;
                    HttpResponseMessage httpResponse = null;

                    try
                    {
                        requestUrlResult = await SafeEvaluateJavaScriptAsync($"agl.downloadPostForm.url");
                        requestSubject = await SafeEvaluateJavaScriptAsync($"agl.downloadPostForm.subject");
                        requestCookieName = await SafeEvaluateJavaScriptAsync($"agl.downloadPostForm.cookieName");
                        requestCookieValue = await SafeEvaluateJavaScriptAsync($"agl.downloadPostForm.cookieValue");
                        requestFormData = await SafeEvaluateJavaScriptAsync($"agl.downloadPostForm.data");

                        var requestContent = new StringContent(requestFormData, Encoding.UTF8, "application/json");
                        requestContent.Headers.Add("Cookie", requestCookieName + "=" + requestCookieValue);

                        httpResponse = await m_HttpClient.PostAsync(requestUrlResult, requestContent);

                        HttpContentHeaders headers = httpResponse.Content.Headers;
                        Guard.IsNotNull(headers, "Headers not set.");
                        string contentType = headers.ContentType?.ToString();
                        Guard.IsNotNull(contentType, "ContentType not set.");
                        // Quotes are stripped, and Path.GetFileName drops any directory part, so
                        // "../r.pdf" becomes "r.pdf". Empty, "." and ".." are rejected next.
                        var fileName = Path.GetFileName(headers.ContentDisposition?.FileName?.Replace("\"", "") ??
                                                        headers.ContentDisposition?.FileNameStar?.Replace("\"", ""));
                        Guard.IsNotNull(fileName, "FileName not set.");
                        if (fileName.Length == 0 || fileName == "." || fileName == "..")
                        {
                            throw new InvalidOperationException("FileName not valid.");
                        }
                        // A later download with the same name overwrites this file in the cache
                        // directory.
                        var filepath = Path.Combine(FileSystem.CacheDirectory, fileName);

                        var responseContentInBytes = await httpResponse.Content.ReadAsByteArrayAsync();

                        await File.WriteAllBytesAsync(filepath, responseContentInBytes);

                        // PDFs open in a viewer. Other files are offered to the share sheet with
                        // the server's content type.
                        if (filepath.ToLowerInvariant().EndsWith(@"pdf"))
                        {
                            contentType = @"application/pdf";
                            var file = new ReadOnlyFile(filepath) {ContentType = contentType};
                            await Launcher.OpenAsync(new OpenFileRequest {File = file});
                        }
                        else
                        {
                            var file = new ShareFile(filepath, contentType);
                            await Share.RequestAsync(new ShareFileRequest {File = file});
                        }
                    }
                    catch (Exception ex)
                    {
                        // Values not yet read when the failure happened are still empty, and the
                        // response is null if the POST never completed.
                        s_Log.Error($"Cannot open external link.\r\nURL: {requestUrlResult}\r\nSubject: {requestSubject}\r\nCookie: {requestCookieName}\r\nForm data: {requestFormData}\r\nResponse: {httpResponse}", ex);
                    }
                });
                return;
            }

            // A URL stays in the web view only if it is under the base URL, is not a PDF and is
            // not mailto. Everything else is cancelled and handed to the OS.
            if (url.StartsWith($"{baseUrl}") &&
                Path.GetExtension(url) != ".pdf" &&
                !url.StartsWith(@"mailto"))
            {
                s_Log.DebugFormat("Opening '{0}' internally", e.Url);
            }
            else
            {
                s_Log.DebugFormat("Opening '{0}' externally", e.Url);
                m_MainViewModel.IsBusy = false;
                e.Cancel = true;

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    try
                    {
                        await Launcher.OpenAsync(new Uri(e.Url));
                    }
                    catch (Exception ex)
                    {
                        s_Log.Error("Cannot open external link.", ex);
                    }
                });
            }
        }

        private async Task<string> SafeEvaluateJavaScriptAsync(string js)
        {
            // The JSON round trip returns only JSON-representable data; functions and undefined
            // fields are dropped.
            return await webView.EvaluateJavaScriptAsync(@"JSON.parse(JSON.stringify(" + js + @"))");
        }

        private void OnNavigated(object sender, WebNavigatedEventArgs e)
        {
            m_MainViewModel.IsBusy = false;
            
            // A missing URL is only logged; link cleanup below still runs.
            if (e == null ||
                e.Url == null)
            {
                s_Log.WarnFormat("OnNavigated called without URL. Event: '{0}'.", e);
            }
            else if (e.Url.Contains(MAPS_PAGE_MAIN, StringComparison.InvariantCultureIgnoreCase))
            {
                m_OnMapView = true;

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    await InsertMobileDeviceUniqueId();
                });

                MainThread.BeginInvokeOnMainThread(async () =>
                {
                    // Pushes the last known fix once the map has loaded, so the map shows a
                    // position before the next update arrives.
                    await InjectLocation(m_LastLocation, m_App.IsGpsProviderEnabled);
                });
            }

            // Runs after every page load, so target="_blank" links open in this view and pass
            // through OnNavigating.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                await RemoveTargetBlankFromLinksAsync();
            });
        }

        private async Task<bool> RemoveTargetBlankFromLinksAsync()
        {
            // Depends on the page providing jQuery as $.
            const string JAVASCRIPT = @"$('a[target=""_blank""]').removeAttr('target');";

            return await webView.SafelyInjectJavascriptAsync(JAVASCRIPT);
        }

        private async Task<bool> InsertMobileDeviceUniqueId()
        {
            // Existing agl.agfView members are kept; only the device id is added.
            var JAVASCRIPT = $@"
agl.agfView = agl.agfView || {{}};
agl.agfView.mobileDeviceUniqueId = '{App.Settings.DeviceId}';
";

            return await webView.SafelyInjectJavascriptAsync(JAVASCRIPT);
        }

        /// <summary>
        /// Adds the menu entry once, checked by element id, and only when the document has finished
        /// loading. Errors inside the page are swallowed.
        /// </summary>
        private async Task<bool> InsertAutoLogoutHack()
        {
            string JAVASCRIPT = @"
var addLink = function()
{
   var id = 'lanvoTroFakeAutoLogoutLink';
   if ($('#' + id).length == 0)
   {
      var navLink = document.createElement('div');
      navLink.setAttribute('id', id);
      navLink.setAttribute('class', 'nav-link');
      navLink.innerText = 'Fake Auto Logout';

      var sectionRow  = document.createElement('a');
      sectionRow.setAttribute('class', 'sectionRow');
      sectionRow.setAttribute('href', '');
      sectionRow.onclick = function() {
         var url = '" + m_App.ApiHelper.BaseUrl + @"/Account/LoginUpdateError';
         agl.AjaxService.ajaxGetJson(url, {}, null, null);
         return false;
      };
      sectionRow .appendChild(navLink);

      var rowParent = document.createElement('div');
      rowParent.setAttribute('class', 'rowParent');
      rowParent.appendChild(sectionRow);

      $('#layoutUserMenu .menuWrapper')[0].appendChild(rowParent);
   }
};

try
{
   if (document.readyState === 'complete')
   {
      addLink();
   }
}
catch(e)
{
   /* Oh well.  We tried. */
}
";

            return await webView.SafelyInjectJavascriptAsync(JAVASCRIPT);
        }

        private async Task<bool> InsertAppCrasher()
        {
            const string JAVASCRIPT = @"
var addLink = function()
{
   var id = 'lanvoTroCrashAppLink';
   if ($('#' + id).length == 0)
   {
      var navLink = document.createElement('div');
      navLink.setAttribute('id', id);
      navLink.setAttribute('class', 'nav-link');
      navLink.innerText = 'Crash App';

      var sectionRow  = document.createElement('a');
      sectionRow.setAttribute('class', 'sectionRow');
      sectionRow.setAttribute('href', 'lanvotro://crash');
      sectionRow .appendChild(navLink);

      var rowParent = document.createElement('div');
      rowParent.setAttribute('class', 'rowParent');
      rowParent.appendChild(sectionRow);

      $('#layoutUserMenu .menuWrapper')[0].appendChild(rowParent);
   }
};

try
{
   if (document.readyState === 'complete') {
      addLink();
   }
}
catch(e)
{
   /* Oh well.  We tried. */
}
";

            return await webView.SafelyInjectJavascriptAsync(JAVASCRIPT);
        }

        /// <summary>
        /// Inject an SelnoRixLocation into the WebView.
        /// </summary>
        /// <param name="selnoRixLocation"></param>
        /// <param name="isGpsProviderEnabled">Use GPS hardware yes/no?</param>
        /// <returns>The result of the javascript injection, or false if none was attempted.</returns>
        public async Task<bool> InjectLocation(SelnoRixLocation selnoRixLocation, bool isGpsProviderEnabled)
        {
            // A null fix returns false and leaves the stored fix unchanged.
            if (selnoRixLocation == null)
            {
                return await Task.FromResult<bool>(false);
            }

            // Older fixes are dropped. A fix with the same timestamp still counts as the latest.
            var isLatest = (m_LastLocation == null ||
                            selnoRixLocation.Timestamp >= m_LastLocation.Timestamp);

            var ret = false;
            // Injected only on the map page while the app is in the foreground; otherwise the fix
            // is only remembered.
            if (isLatest &&
                m_OnMapView &&
                !m_App.Backgrounded)
            {
                var locJsonObject = new
                {
                    latitude = selnoRixLocation.Latitude,
                    longitude = selnoRixLocation.Longitude,
                    altitude = selnoRixLocation.Altitude,
                    accuracy = selnoRixLocation.Accuracy,
                    verticalAccuracy = selnoRixLocation.VerticalAccuracy,
                    heading = (selnoRixLocation.Heading * 180) / Math.PI,
                    speed = selnoRixLocation.Speed
                };

                var locationObject = new
                {
                    location = locJsonObject,
                    timestamp = selnoRixLocation.Timestamp
                };

                // Newtonsoft output is a valid JS literal; the bool becomes true or false.
                var locJsonSerialized = JsonConvert.SerializeObject(locationObject);
                var gpsJsonSerialized = JsonConvert.SerializeObject(isGpsProviderEnabled);
                var varJavascript = $@"var loc = {locJsonSerialized}; var gps = {gpsJsonSerialized};";
                var javascript = $@"
try
{{
   {varJavascript}
   if (agl && agl.agfView && agl.agfView.injectLocation)
   {{
      agl.agfView.injectLocation(loc, gps);
   }}
}}
catch(e)
{{
   /* Oh well.  We tried. */
}}
";

                ret = await webView.SafelyInjectJavascriptAsync(javascript);
            }

            // Stored even when not injected, so the next map load pushes it.
            if (isLatest)
            {
                m_LastLocation = selnoRixLocation;
            }

            return ret; // We tried.
        }

        /// <summary>
        /// Back walks the web history. Returning true means the back button never closes this page.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (webView.CanGoBack)
            {
                webView.GoBack();
            }

            return true;
        }
    }
}
