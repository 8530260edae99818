/*
 * Drives the real app through a host that starts it the way the device would, against the shared
 * server fixture. Each test then plays a person's actions: taps, page visits, downloads, uploads,
 * location fixes and leaving and returning. The tests check the page shown, the saved settings,
 * the state the server records and the lines the host prints. Each test instance has its own data
 * folder, which Dispose deletes. RunAsync is the common path: it optionally saves signed-in
 * settings with a freshly issued refresh token, captures Console, starts the app, runs the action,
 * stops the app and restores Console.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using AndroidHost;
using BrateRel.Shared.Web.SelnoRix;
using LanvoTro.Tests.App;
using LanvoTro.Tests.Server;
using LanvoTro.UI;
using LanvoTro.UI.Models;
using LanvoTro.UI.Pages;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Maui.Controls;
using Xunit;

namespace LanvoTro.Tests.Host
{
    /// <summary>
    /// A1 to A4, A6 to A11: the app started by stubs/AndroidHost as Android starts it, against the
    /// server stand-in, and a person's actions at the device.
    /// </summary>
    [Collection(AppCollection.NAME)]
    public class HostedAppTests : IClassFixture<ServerFixture>, IDisposable
    {
        /// <summary>
        /// Bounds every wait for a page and the loop that feeds location fixes until the map
        /// records one.
        /// </summary>
        private static readonly TimeSpan s_Wait = TimeSpan.FromSeconds(20);
        private readonly ServerFixture m_Server;
        /// <summary>
        /// A fresh folder for each instance, so one test never sees another test's saved settings,
        /// log or cache.
        /// </summary>
        private readonly string m_Data = Path.Combine(Path.GetTempPath(), "lanvotro-host-" + Guid.NewGuid().ToString("N"));

        public HostedAppTests(ServerFixture server)
        {
            m_Server = server;
        }

        public void Dispose() => Directory.Delete(m_Data, true);

        /// <summary>
        /// Uses "local-" plus the host and port of the server's first URL, so the user name matches
        /// whatever port the fixture was given.
        /// </summary>
        private string User => "local-" + new Uri(m_Server.App.Urls.First()).Authority + "/jsmith";

        /// <summary>
        /// Waits past the login-wait page to the first page the app settles on.
        /// </summary>
        private static Task<Page> ShownAsync(HostedApp hosted) => hosted.WaitForPageAsync(p => !(p is LoginWaitPage), s_Wait);

        private LanvoTroSettings SavedSettings()
        {
            // LibraryPath is static, so this points every PreferenceManager at this test's "files"
            // folder before reading the settings the hosted app saved.
            PreferenceManager.LibraryPath = Path.Combine(m_Data, "files");
            return new PreferenceManager().GetItemPreference<LanvoTroSettings>();
        }

        /// <summary>Saves settings as an earlier run would have: the user and a refresh token.</summary>
        private void SaveSignedInSettings(string refreshToken)
        {
            // Reads the existing settings first, so fields not set here keep their stored values
            // when the settings are saved again.
            var settings = SavedSettings();
            settings.DeviceId = Guid.NewGuid();
            settings.LoggedInUser = User;
            settings.RefreshToken = refreshToken;
            new PreferenceManager().SaveItemPreference(settings);
        }

        private async Task<string> IssuedRefreshTokenAsync()
        {
            // Signs in with a password through the API client, to get a refresh token that the
            // server really issued and will accept.
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            await manager.AuthenticateResourceOwnerPasswordAsync(SelnoRixEnvironmentSettings.GetConsumerKeyData(SelnoRixEnvironment.Local), "jsmith", "fieldpass123");
            return manager.BearerToken.RefreshToken;
        }

        /// <summary>
        /// Starts the app (signed in from saved settings when SIGNEDIN, then on its MainPage), lets the
        /// person ACT, stops it, and returns what the device showed meanwhile: the host's printed lines.
        /// </summary>
        private async Task<string> RunAsync(bool signedIn, Func<HostedApp, Task> act, string location = null)
        {
            if (signedIn)
            {
                // The token is saved before the app starts, so the app's start-up sign-in finds
                // it.
                SaveSignedInSettings(await IssuedRefreshTokenAsync());
            }

            // Keeps the original writer so that finally can restore it even when the action
            // throws.
            var console = Console.Out;
            var printed = new StringWriter();
            // Wrapped with Synchronized because the app's threads may print at the same time as
            // the test.
            Console.SetOut(TextWriter.Synchronized(printed));
            var hosted = HostedApp.Start(m_Data, location);
            try
            {
                // When a location answer is given, the disclosure page comes before MainPage, so
                // the action itself has to get past it. Only the plain signed-in start is checked
                // for MainPage here.
                if (signedIn && location == null)
                {
                    Assert.IsType<MainPage>(await ShownAsync(hosted));
                }

                await act(hosted);
            }
            finally
            {
                // Stops the app before restoring Console, so lines printed while it shuts down are
                // still captured.
                hosted.Stop();
                Console.SetOut(console);
            }

            return printed.ToString();
        }

        [Fact]
        public async Task First_start_shows_the_login_page_without_error_and_saves_a_device_id()
        {
            var hosted = HostedApp.Start(m_Data);
            try
            {
                var page = await ShownAsync(hosted);

                // A first start shows the login page with an empty error text.
                Assert.Equal("LoginPage error: \"\"", HostedApp.Describe(page));
                Assert.NotEqual(Guid.Empty, SavedSettings().DeviceId);
            }
            finally
            {
                hosted.Stop();
            }
        }

        [Fact]
        public async Task Signing_in_on_the_login_page_shows_the_portal_and_saves_user_and_refresh_token()
        {
            var hosted = HostedApp.Start(m_Data);
            try
            {
                hosted.SignIn((LoginPage)await ShownAsync(hosted), User, "fieldpass123");
                var page = await hosted.WaitForPageAsync(p => p is MainPage, s_Wait);

                // Takes the text after the last "authorizationCode=" as the code, which must be
                // one the server recorded as issued.
                var code = HostedApp.Describe(page).Split("authorizationCode=").Last();
                Assert.StartsWith("MainPage url: " + m_Server.BaseUrl + "OpenAuth/TokenAuthorize?authorizationCode=", HostedApp.Describe(page));
                Assert.True(m_Server.State.AuthorizationCodes.ContainsKey(code));
                var saved = SavedSettings();
                Assert.Equal(User, saved.LoggedInUser);
                // The saved refresh token must be one the server issued during this sign-in.
                Assert.True(m_Server.State.RefreshTokens.ContainsKey(saved.RefreshToken));
            }
            finally
            {
                hosted.Stop();
            }
        }

        [Theory]
        [InlineData(true, "MainPage url: ")]
        [InlineData(false, "LoginPage error: \"Your saved sign-in is no longer valid. Please log in again.\"")]
        public async Task Start_up_sign_in_uses_the_saved_refresh_token(bool serverKnowsToken, string shown)
        {
            // "refused" was never issued, so the start-up sign-in fails and the login page shows
            // the saved-sign-in error.
            SaveSignedInSettings(serverKnowsToken ? await IssuedRefreshTokenAsync() : "refused");
            var hosted = HostedApp.Start(m_Data);
            try
            {
                Assert.StartsWith(shown, HostedApp.Describe(await ShownAsync(hosted)));
            }
            finally
            {
                hosted.Stop();
            }
        }

        [Fact]
        public async Task Leaving_the_app_during_the_start_up_sign_in_does_not_crash_it()
        {
            SaveSignedInSettings(await IssuedRefreshTokenAsync());
            var hosted = HostedApp.Start(m_Data);
            // Stops the app at once, while the start-up sign-in is still under way.
            hosted.Stop();

            // The sign-in still ends; the heartbeat thread that starts after it is stopped here.
            Assert.IsType<MainPage>(await ShownAsync(hosted));
            // Waits so the heartbeat thread has started before it is stopped.
            await Task.Delay(500);
            hosted.Activity.StopHeartbeatThread();
        }

        [Fact]
        public async Task A_fix_given_to_the_device_reaches_the_server_as_a_heartbeat_with_the_devices_fields()
        {
            SaveSignedInSettings(await IssuedRefreshTokenAsync());
            var deviceId = SavedSettings().DeviceId;
            var hosted = HostedApp.Start(m_Data);
            try
            {
                Assert.IsType<MainPage>(await ShownAsync(hosted));
                // Gives a fix every 500 ms for up to 30 s, until a heartbeat with this device's id
                // appears on the server.
                var end = DateTime.UtcNow.AddSeconds(30);
                while (DateTime.UtcNow < end && !m_Server.State.Heartbeats.Any(h => h.UniqueId == deviceId))
                {
                    hosted.GiveFix(41.5, -93.25);
                    await Task.Delay(500);
                }

                var heartbeat = m_Server.State.Heartbeats.First(h => h.UniqueId == deviceId);
                // Well-known text puts longitude first, so latitude 41.5 and longitude -93.25
                // become POINT(-93.25 41.5).
                Assert.Equal("POINT(-93.25 41.5)", heartbeat.Position);
                // The heartbeat must carry the machine name and the host's fixed manufacturer,
                // model and app version.
                Assert.Equal((Environment.MachineName, HostPlatform.DEVICE_MANUFACTURER, HostPlatform.DEVICE_MODEL, HostPlatform.APP_VERSION),
                             (heartbeat.Name, heartbeat.DeviceManufacturer, heartbeat.DeviceModel, heartbeat.MobileVersion));
            }
            finally
            {
                hosted.Stop();
            }
        }

        [Theory]
        [InlineData("allow", true)]
        [InlineData("deny", false)]
        public async Task The_location_disclosure_comes_before_the_permission_request_whose_answer_decides_whether_location_starts(string answer, bool starts)
        {
            // The answer is passed to RunAsync as its location argument, which decides how the
            // permission request is answered.
            var printed = await RunAsync(true, async hosted =>
            {
                await hosted.DoAsync("tap:OkButton");
                Assert.IsType<MainPage>(await hosted.WaitForPageAsync(p => p is MainPage, s_Wait));
                // The answer comes at once; the next heartbeat tick, 5 s on, starts location.
                await Task.Delay(8000);
            }, answer);

            // The sharing notification is printed only when permission was allowed.
            Assert.Equal(starts, printed.Contains("notification: SelnoRix: SelnoRix is sharing your location with your organization."));
        }

        [Fact]
        public async Task Three_background_taps_show_the_share_button_which_shares_the_log_file()
        {
            var printed = await RunAsync(false, async hosted =>
            {
                await hosted.DoAsync("tap:background");
                await hosted.DoAsync("tap:ShareLogFileButton");
                await Task.Delay(500);
            });

            // After the background tap, the share button sends the log file with this share text.
            Assert.Contains("share text \"Your SelnoRix logfile\"", printed);
        }

        [Fact]
        public async Task The_login_pages_links_open_outside_the_app()
        {
            var printed = await RunAsync(false, async hosted =>
            {
                await hosted.DoAsync("tap:ForgotPasswordButton");
                await hosted.DoAsync("tap:LearnMoreButton");
            });

            // Both links must go to the launcher, not into the app's own view.
            Assert.Contains("launcher opens https://account.example/Account/ResetPassword", printed);
            Assert.Contains("launcher opens https://learnmore.example/", printed);
        }

        [Fact]
        public async Task A_link_to_another_host_opens_outside_and_the_logoff_link_signs_out()
        {
            Page shown = null;
            var printed = await RunAsync(true, async hosted =>
            {
                await hosted.DoAsync("visit:https://other.example/page");
                // Visiting the server's LogOff path is what signs the user out.
                await hosted.DoAsync($"visit:{m_Server.BaseUrl}Account/LogOff");
                shown = await ShownAsync(hosted);
            });

            Assert.Contains("launcher opens https://other.example/page", printed);
            // A link to another host must not load inside the web view.
            Assert.DoesNotContain("web view loads https://other.example", printed);
            Assert.Equal("LoginPage error: \"\"", HostedApp.Describe(shown));
            // Signing out clears both the saved user and the refresh token.
            Assert.Equal((null, null), (SavedSettings().LoggedInUser, SavedSettings().RefreshToken));
        }

        [Fact]
        public async Task A_posted_form_download_is_saved_to_the_cache_then_a_pdf_opens_and_other_files_are_shared()
        {
            // A separate local web app on port 0, which takes any free port. It answers a POST to
            // any name with three bytes, typed application/pdf when the name ends in ".pdf" and
            // text/csv otherwise.
            var form = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:0" });
            form.MapPost("/{name}", (string name) => Results.File(new byte[] { 1, 2, 3 }, name.EndsWith(".pdf") ? "application/pdf" : "text/csv", name));
            await form.StartAsync();
            try
            {
                var printed = await RunAsync(true, async hosted =>
                {
                    await hosted.DoAsync($"download:{form.Urls.First()}/form.pdf");
                    await hosted.DoAsync($"download:{form.Urls.First()}/fields.csv");
                    // Gives both downloads time to be written to the cache and handed on.
                    await Task.Delay(1000);
                });

                var cache = Path.Combine(m_Data, "cache");
                // The file is written to the "cache" folder under the data folder. The PDF then
                // opens in the launcher with its type and size of 3 bytes.
                Assert.Contains($"launcher opens file {Path.Combine(cache, "form.pdf")} (application/pdf, 3 bytes)", printed);
                Assert.Contains($"share file {Path.Combine(cache, "fields.csv")} (text/csv, 3 bytes)", printed);
                // A download must never be passed to the launcher as an app-scheme link.
                Assert.DoesNotContain("launcher opens lanvotro://", printed);
            }
            finally
            {
                await form.DisposeAsync();
            }
        }

        [Fact]
        public async Task The_portals_file_input_receives_the_file_picked_in_the_chooser()
        {
            // Creates the data folder if it does not exist yet, because the app has not been
            // started at this point.
            var file = Path.Combine(Directory.CreateDirectory(m_Data).FullName, "report.txt");
            File.WriteAllText(file, "report");

            var printed = await RunAsync(true, hosted => hosted.DoAsync("upload:" + file));

            // The picked file reaches the page's file input as a file URI.
            Assert.Contains("file input receives " + new Uri(file).AbsoluteUri, printed);
        }

        [Fact]
        public async Task Coming_back_to_the_app_on_the_map_injects_the_last_fix_again()
        {
            var printed = await RunAsync(true, async hosted =>
            {
                await hosted.DoAsync($"visit:{m_Server.BaseUrl}Map/MapMain");
                var app = (LanvoTro.UI.App)Microsoft.Maui.Controls.Application.Current;
                // Gives fixes until the app records a last location, for at most s_Wait.
                for (var end = DateTime.UtcNow + s_Wait; app.LastLocation == null && DateTime.UtcNow < end; await Task.Delay(500))
                {
                    hosted.GiveFix(41.5, -93.25);
                }

                await hosted.DoAsync("home");
                // Going home must leave the app marked as backgrounded before it returns.
                Assert.True(app.Backgrounded);
                await hosted.DoAsync("return");
                await Task.Delay(500);
            });

            // Searches only the output after "do: return", so the script injecting the fix must
            // come from the return and not from an earlier injection.
            Assert.Contains("script: try { var loc = {\"location\":{\"latitude\":41.5", printed.Substring(printed.IndexOf("do: return")));
        }
    }
}
