/*
 * Hosts the application shell: it loads saved settings, logs in with stored credentials and swaps
 * MainPage between the wait, login, location-disclosure and main pages. Platform code calls
 * LinkWithNativeApp first. That call sets the preference directory, loads the shared settings
 * object, builds ApiHelper and then runs the startup login, so Settings and ApiHelper are null
 * until it has run. Locations arrive through InjectLocation and
 * HandleLocationChangesAndSendHeartbeat; the latter sends heartbeats and, on an authentication
 * error, tries a fresh login or falls back to the login page. Each settings property change is
 * written to disk through PreferenceManager.
 */
using System;
using log4net;
using Microsoft.AppCenter.Analytics;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using Microsoft.Maui.Controls.Xaml;
using LanvoTro.UI.Models;
using LanvoTro.UI.Pages;
using Microsoft.Maui.Storage;
using File = System.IO.File;
using Path = System.IO.Path;

namespace LanvoTro.UI
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application {

        private static readonly ILog s_Log = LogManager.GetLogger(typeof(App));
        /// <summary>
        /// Shared through the static Settings property; it stays null until LinkWithNativeApp
        /// assigns it under s_Mutex.
        /// </summary>
        private static LanvoTroSettings s_Settings;
        private static readonly object s_Mutex = new object();
        private INativeApp m_NativeApp;

        public static LanvoTroSettings Settings {
            get {
                // The lock only guards reading the reference; reads and writes of properties on
                // the returned object do not go through it.
                lock (s_Mutex)
                {
                    return s_Settings;
                }
            }
        }

        /// <summary>
        /// These hold the last values given to InjectLocation, so OnResume can push them to the
        /// page again.
        /// </summary>
        public SelnoRixLocation LastLocation { get; private set; }
        public bool IsGpsProviderEnabled { get; private set; }

        public SelnorixApiHelper ApiHelper { get; private set; }
        public bool Backgrounded { get; private set; }

        public App()
        {
            InitializeComponent();
            // Shown until the startup login in LinkWithNativeApp finishes and PresentMainPage
            // replaces it.
            MainPage = new LoginWaitPage();
        }

        /// <summary>
        /// Links this app with the platform-specific parts of the application
        /// </summary>
        /// <param name="nativeApp">Metadata and do-stuffs provided by specific platforms</param>

        public async System.Threading.Tasks.Task LinkWithNativeApp(INativeApp nativeApp)
        {
            m_NativeApp = nativeApp;
            // This has to be set before the PreferenceManager calls below, because its path lookup
            // guards against a null LibraryPath.
            PreferenceManager.LibraryPath = FileSystem.AppDataDirectory;
            lock (s_Mutex)
            {
                var prefManager = new PreferenceManager();
                s_Settings = prefManager.GetItemPreference<LanvoTroSettings>();
                // Each property change serializes the whole settings object back to its JSON file,
                // using the prefManager instance captured here.
                s_Settings.PropertyChanged += async (sender, e) => await prefManager.SaveItemPreferenceTask(s_Settings);
            }

            // This runs after the save handler is attached, so a newly generated id goes through
            // the same PropertyChanged path as any other settings change.
            if(Settings.DeviceId == Guid.Empty)
            {
                Settings.DeviceId = Guid.NewGuid();
            }
            
            ApiHelper = new SelnorixApiHelper(nativeApp, s_Settings);

            // The login needs ApiHelper, so it must come after the line above; its result decides
            // which page replaces the wait page.
            await StartLoggingProcess();
        }

        private async System.Threading.Tasks.Task StartLoggingProcess()
        {
            var loginResult = await ApiHelper.LoginToSelnoRixWithSavedSettings(false);
            // Only ServerLoginSuccess counts as logged in. Any other result sends the user to the
            // login page, with that result passed on as the error code.
            var loginSuccess = (loginResult == SelnoRixApiHelperResult.ServerLoginSuccess);

            var data = new Dictionary<string, string>
            {
                    {"UserName", Settings.LastLoggedInUser },
                    {"ErrorCode", loginResult.ToString() },
                    {"HasRefreshToken", (!string.IsNullOrEmpty(Settings.RefreshToken)).ToString() },
            };

            // The event name separates success from failure; the user name, the result code and
            // whether a refresh token is stored are sent as properties.
            Analytics.TrackEvent(loginSuccess ? "LoginAtStartupSuccess" : "LoginAtStartupFailure", data);

            PresentMainPage(loginSuccess, loginResult);
        }

        /// <summary>
        /// This will bring up our main page with the application loaded. Coming from Android or IOS code, you should want to call InvokeOnMainThread and call
        /// this method. Doing so will cause the transition to the main page ot go much more smoothly.
        /// </summary>
        public void PresentMainPage(bool userHasLoggedIn, SelnoRixApiHelperResult errorCode = SelnoRixApiHelperResult.NoErrors, string username = null)
        {
            s_Log.DebugFormat("PresentMainPage entry: userHasLoggedIn={0}, errorCode={1}", userHasLoggedIn, errorCode);

            if (userHasLoggedIn)
            {
                MainPage = new MainPage(this);
            }
            else
            {
                // The login page gets the helper, the failing result code and an optional user
                // name, which is null by default.
                MainPage = new LoginPage(ApiHelper, errorCode, username);
            }

            s_Log.Debug("PresentMainPage exit");
        }

        public async System.Threading.Tasks.Task ShowLocationDisclosurePage()
        {
            // The disclosure page receives this source. The await below only ends once something
            // completes it, and then the main page is shown.
            var tsc = new System.Threading.Tasks.TaskCompletionSource<bool>();
            await MainThread.InvokeOnMainThreadAsync(() =>
            {
                var locationPage = new LocationDisclosurePage
                {
                    TaskCompletionSource = tsc
                };
                MainPage = locationPage;
            });

            await tsc.Task;

            // Page changes must run on the main thread, so both the page swap above and this one
            // are marshalled there.
            await MainThread.InvokeOnMainThreadAsync(
                () => PresentMainPage(true)
            );
        }

        protected override void OnSleep()
        {
            Backgrounded = true;
        }

        protected override void OnResume()
        {
            Backgrounded = false;
            // This replays the last location and GPS flag; if nothing has been injected yet, it
            // forwards null and false.
            InjectLocation(LastLocation, IsGpsProviderEnabled);
        }

        public async System.Threading.Tasks.Task ShareLogFile()
        {
            s_Log.Debug("ShareLogFile entry");

            //  Don't expect these platform-specific things to stick around long, so we make a copy here
            if (m_NativeApp.LogFilePath != null)
            {
                // GetTempFileName creates an empty file, which File.Copy overwrites because
                // overwrite is true; the finally block deletes it whether sharing succeeded or
                // not.
                var tempPath = Path.GetTempFileName();

                try
                {
                    File.Copy(m_NativeApp.LogFilePath, tempPath, true);
                    var textContents = await File.ReadAllTextAsync(tempPath);
                    // Only the last 100000 characters are kept: a 250000-character log is cut from
                    // index 150000, while a 5000-character log gives Max(0, -95000) = 0 and is
                    // kept whole.
                    textContents = textContents.Substring(Math.Max(0, textContents.Length - 100000));

                    var shareRequest = new ShareTextRequest
                    {
                        Text = textContents,
                        Title = "Your SelnoRix logfile"
                    };

                    await Share.RequestAsync(shareRequest);
                }
                catch (FeatureNotSupportedException)
                {
                    await MainPage.DisplayAlert("Error", "Sharing is not supported on this device.", "OK");
                }
                catch (Exception ex)
                {
                    // Concatenating ex calls its ToString, so the alert shows the exception type,
                    // its message and its stack trace.
                    await MainPage.DisplayAlert("Error", "Encountered an error while trying to share the logfile: " + ex, "OK");
                }
                finally
                {
                    File.Delete(tempPath);
                }
            }

            s_Log.Debug("ShareLogFile exit");
        }

        public async System.Threading.Tasks.Task<SelnoRixApiHelperResult> HandleLocationChangesAndSendHeartbeat(SelnoRixLocation selnoRixLocation)
        {
            bool loginSuccess;
            var os = "Android";

            // The heartbeat is sent first. Only HeartbeatAuthenticationError triggers the re-login
            // below, and the heartbeat result is returned unchanged in every case, even after a
            // successful re-login.
            var heartBeatResult = await ApiHelper.SendHeartbeat(selnoRixLocation);
            s_Log.DebugFormat(heartBeatResult == SelnoRixApiHelperResult.NoErrors
                    ? "HandleLocationChangesAndSendHeartbeat - {2} - Successfully sent Heartbeat at location {0},{1}."
                    : "HandleLocationChangesAndSendHeartbeat - {2} - Failed to send Heartbeat at location {0},{1}.",
                selnoRixLocation.Latitude, selnoRixLocation.Longitude, os);

            if(heartBeatResult == SelnoRixApiHelperResult.HeartbeatAuthenticationError)
            {
                var loginResult = await ApiHelper.LoginToSelnoRixWithSavedSettings(false);
                loginSuccess = (loginResult == SelnoRixApiHelperResult.ServerLoginSuccess);

                var data = new Dictionary<string, string>
                {
                    {"UserName", Settings.LastLoggedInUser },
                    {"ErrorCode", loginResult.ToString() },
                    {"HasRefreshToken", (!string.IsNullOrEmpty(Settings.RefreshToken)).ToString() },
                };

                Analytics.TrackEvent(loginSuccess ? "LoginAfterHeartbeatAuthenticationErrorSuccess" : "LoginAfterHeartbeatAuthenticationErrorFailure", data);

                // Page swaps must happen on the main thread; this hop lets the rest of the method
                // run on any thread.
                await MainThread.InvokeOnMainThreadAsync(() =>
                {
                    if (loginSuccess)
                    {
                        PresentMainPage(true);
                    }
                    else
                    {
                        // A failed re-login clears the stored user, the refresh token and the
                        // logged-in flag. The login page that follows gets the heartbeat result as
                        // its error code.
                        ResetUserLoginSettings();
                        PresentMainPage(false, heartBeatResult);
                    }
                });
            }

            return heartBeatResult;
        }

        private void ResetUserLoginSettings()
        {
            Settings.LoggedInUser = null;
            Settings.RefreshToken = null;
            Settings.IsLoggedIn = false;
        }

        public void LogOffUser()
        {
            ResetUserLoginSettings();
            // ServerLogoutSuccess is passed so the login page receives a logout result rather than
            // a failure code.
            PresentMainPage(false, SelnoRixApiHelperResult.ServerLogoutSuccess);
        }

        public void InjectLocation(SelnoRixLocation selnoRixLocation, bool isGpsProviderEnabled)
        {
            // The work is posted without waiting, so callers on any thread return at once; the
            // stored location is updated even when the current page is not MainPage.
            MainThread.BeginInvokeOnMainThread(async () =>
            {
                LastLocation = selnoRixLocation;
                IsGpsProviderEnabled = isGpsProviderEnabled;

                // Only the main page receives locations; on other pages the value is just stored
                // and replayed on the next OnResume.
                if (MainPage is MainPage)
                {
                    await ((MainPage) MainPage).InjectLocation(selnoRixLocation, isGpsProviderEnabled);
                }
            });
        }
    }
}
