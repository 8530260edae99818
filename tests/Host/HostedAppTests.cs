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
using Microsoft.Maui.Controls;
using Xunit;

namespace LanvoTro.Tests.Host
{
    /// <summary>
    /// A1 to A4, A7, A9 to A11: the app started by stubs/AndroidHost as Android starts it, against the
    /// server stand-in, and a person's actions at the device.
    /// </summary>
    [Collection(AppCollection.NAME)]
    public class HostedAppTests : IClassFixture<ServerFixture>, IDisposable
    {
        private static readonly TimeSpan s_Wait = TimeSpan.FromSeconds(20);
        private readonly ServerFixture m_Server;
        private readonly string m_Data = Path.Combine(Path.GetTempPath(), "lanvotro-host-" + Guid.NewGuid().ToString("N"));

        public HostedAppTests(ServerFixture server)
        {
            m_Server = server;
        }

        public void Dispose() => Directory.Delete(m_Data, true);

        private string User => "local-" + new Uri(m_Server.App.Urls.First()).Authority + "/jsmith";

        private static Task<Page> ShownAsync(HostedApp hosted) => hosted.WaitForPageAsync(p => !(p is LoginWaitPage), s_Wait);

        private LanvoTroSettings SavedSettings()
        {
            PreferenceManager.LibraryPath = Path.Combine(m_Data, "files");
            return new PreferenceManager().GetItemPreference<LanvoTroSettings>();
        }

        /// <summary>Saves settings as an earlier run would have: the user and a refresh token.</summary>
        private void SaveSignedInSettings(string refreshToken)
        {
            var settings = SavedSettings();
            settings.DeviceId = Guid.NewGuid();
            settings.LoggedInUser = User;
            settings.RefreshToken = refreshToken;
            new PreferenceManager().SaveItemPreference(settings);
        }

        private async Task<string> IssuedRefreshTokenAsync()
        {
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            await manager.AuthenticateResourceOwnerPasswordAsync(SelnoRixEnvironmentSettings.GetConsumerKeyData(SelnoRixEnvironment.Local), "jsmith", "fieldpass123");
            return manager.BearerToken.RefreshToken;
        }

        /// <summary>What the device shows while RUN goes: the host's printed lines.</summary>
        private static async Task<string> PrintedAsync(Func<Task> run)
        {
            var console = Console.Out;
            var printed = new StringWriter();
            Console.SetOut(TextWriter.Synchronized(printed));
            try
            {
                await run();
            }
            finally
            {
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

                var code = HostedApp.Describe(page).Split("authorizationCode=").Last();
                Assert.StartsWith("MainPage url: " + m_Server.BaseUrl + "OpenAuth/TokenAuthorize?authorizationCode=", HostedApp.Describe(page));
                Assert.True(m_Server.State.AuthorizationCodes.ContainsKey(code));
                var saved = SavedSettings();
                Assert.Equal(User, saved.LoggedInUser);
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
        public async Task A_fix_given_to_the_device_reaches_the_server_as_a_heartbeat_with_the_devices_fields()
        {
            SaveSignedInSettings(await IssuedRefreshTokenAsync());
            var deviceId = SavedSettings().DeviceId;
            var hosted = HostedApp.Start(m_Data);
            try
            {
                Assert.IsType<MainPage>(await ShownAsync(hosted));
                var end = DateTime.UtcNow.AddSeconds(30);
                while (DateTime.UtcNow < end && !m_Server.State.Heartbeats.Any(h => h.UniqueId == deviceId))
                {
                    hosted.GiveFix(41.5, -93.25);
                    await Task.Delay(500);
                }

                var heartbeat = m_Server.State.Heartbeats.First(h => h.UniqueId == deviceId);
                Assert.Equal("POINT(-93.25 41.5)", heartbeat.Position);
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
            SaveSignedInSettings(await IssuedRefreshTokenAsync());
            var printed = await PrintedAsync(async () =>
            {
                var hosted = HostedApp.Start(m_Data, answer);
                try
                {
                    await hosted.DoAsync("tap:OkButton");
                    Assert.IsType<MainPage>(await hosted.WaitForPageAsync(p => p is MainPage, s_Wait));
                    // The answer comes at once; the next heartbeat tick, 5 s on, starts location.
                    await Task.Delay(8000);
                }
                finally
                {
                    hosted.Stop();
                }
            });

            Assert.Equal(starts, printed.Contains("notification: SelnoRix: SelnoRix is sharing your location with your organization."));
        }

        [Fact]
        public async Task Three_background_taps_show_the_share_button_which_shares_the_log_file()
        {
            var printed = await PrintedAsync(async () =>
            {
                var hosted = HostedApp.Start(m_Data);
                try
                {
                    await hosted.DoAsync("tap:background");
                    await hosted.DoAsync("tap:ShareLogFileButton");
                    await Task.Delay(500);
                }
                finally
                {
                    hosted.Stop();
                }
            });

            Assert.Contains("share text \"Your SelnoRix logfile\"", printed);
        }

        [Fact]
        public async Task The_login_pages_links_open_outside_the_app()
        {
            var printed = await PrintedAsync(async () =>
            {
                var hosted = HostedApp.Start(m_Data);
                try
                {
                    await hosted.DoAsync("tap:ForgotPasswordButton");
                    await hosted.DoAsync("tap:LearnMoreButton");
                }
                finally
                {
                    hosted.Stop();
                }
            });

            Assert.Contains("launcher opens https://account.example/Account/ResetPassword", printed);
            Assert.Contains("launcher opens https://learnmore.example/", printed);
        }
    }
}
