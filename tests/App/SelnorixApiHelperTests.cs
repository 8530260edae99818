using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LanvoTro.UI;
using LanvoTro.UI.Models;
using Microsoft.AspNetCore.Builder;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using SelnoRixServer;
using Xunit;

namespace LanvoTro.Tests.App
{
    /// <summary>A server stand-in on a free loopback port, with its users file in its own temp folder.</summary>
    public sealed class AppServer : IAsyncLifetime
    {
        public const string USERS = "\"users\": [ { \"userName\": \"jsmith\", \"password\": \"fieldpass123\" }, { \"userName\": \"field/jsmith\", \"password\": \"fieldpass123\" } ]";
        public const string DEV_CLIENT = "\"clients\": [ { \"name\": \"dev\", \"publicKey\": \"<CONSUMER_PUBLIC_KEY>\", \"privateKey\": \"<PRIVATE_CONSUMER_KEY_DEV>\" } ]";
        private readonly string m_Dir = Directory.CreateTempSubdirectory("lanvotro-server").FullName;

        public string UsersJson { get; init; } = "{" + USERS + "," + DEV_CLIENT + "}";

        public WebApplication App { get; private set; }
        public string Host => new Uri(App.Urls.First()).Authority;
        public ServerState State => (ServerState)App.Services.GetService(typeof(ServerState));

        public async Task InitializeAsync()
        {
            var usersFile = Path.Combine(m_Dir, "users.json");
            File.WriteAllText(usersFile, UsersJson);
            App = SelnoRixServerHost.Build(new[] { "--urls", "http://127.0.0.1:0", "--usersFile", usersFile });
            await App.StartAsync();
        }

        public async Task DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
            Directory.Delete(m_Dir, true);
        }
    }

    /// <summary>What the activity hands the helper: the device's registration fields.</summary>
    internal sealed class FakeNativeApp : INativeApp
    {
        public SelnoRixMobileRegistrationContract MobileRegistrationContract { get; } = new SelnoRixMobileRegistrationContract
        {
            Name = "Pixel", UniqueId = Guid.NewGuid(), MobileVersion = "1.0.0", DeviceManufacturer = "Google", DeviceModel = "P7", DeviceVersion = "14"
        };

        public string LogFilePath => null;
    }

    [Collection(AppCollection.NAME)]
    public class SelnorixApiHelperTests : IClassFixture<AppServer>
    {
        private readonly AppServer m_Server;

        public SelnorixApiHelperTests(AppServer server)
        {
            m_Server = server;
        }

        private string Fill(string text) => text?.Replace("{host}", m_Server.Host);

        [Theory]
        [InlineData("qa/jsmith", "https://qa.fieldportal.example", null)]
        [InlineData("local-{host}/jsmith", "http://{host}/SelnoRix.WebPlatform.Services.Web", "jsmith")]
        [InlineData("url-http://{host}/field/jsmith", "http://{host}", "field/jsmith")]
        [InlineData("jsmith", "https://www.fieldportal.example", null)]
        [InlineData("zz/jsmith", "https://www.fieldportal.example", null)]
        public async Task User_name_picks_the_server_and_the_name_sent(string input, string baseUrl, string userAtServer)
        {
            var app = new FakeNativeApp();
            var helper = new SelnorixApiHelper(app, new LanvoTroSettings { LoggedInUser = Fill(input) });
            Assert.Equal(Fill(baseUrl), helper.BaseUrl);

            if (userAtServer != null)
            {
                var settings = new LanvoTroSettings();
                var result = await new SelnorixApiHelper(app, settings).LoginToSelnoRix(Fill(input), "fieldpass123");
                Assert.Equal(SelnoRixApiHelperResult.ServerLoginSuccess, result);
                Assert.Equal(userAtServer, m_Server.State.Registrations[app.MobileRegistrationContract.UniqueId].UserName);
                Assert.Equal(Fill(input), settings.LoggedInUser);
            }
        }

        [Theory]
        [InlineData("", "fieldpass123", false)]
        [InlineData("local-{host}/jsmith", " ", false)]
        [InlineData("local-{host}/jsmith", "wrong", true)]
        public async Task Missing_or_wrong_credentials_are_UsernamePasswordWrong(string user, string password, bool sent)
        {
            var settings = new LanvoTroSettings();
            var helper = new SelnorixApiHelper(new FakeNativeApp(), settings);
            var tokens = m_Server.State.AccessTokens.Count;

            Assert.Equal(SelnoRixApiHelperResult.UsernamePasswordWrong, await helper.LoginToSelnoRix(Fill(user), password));
            // Without a request the helper never picked a server.
            Assert.Equal(sent, helper.BaseUrl != null);
            Assert.Equal(tokens, m_Server.State.AccessTokens.Count);
            Assert.Null(settings.RefreshToken);
        }

        [Fact]
        public async Task Consumer_keys_the_server_does_not_know_are_ConsumerKeysBad()
        {
            var server = new AppServer { UsersJson = "{" + AppServer.USERS + ", \"clients\": [] }" };
            await server.InitializeAsync();
            try
            {
                var helper = new SelnorixApiHelper(new FakeNativeApp(), new LanvoTroSettings());
                Assert.Equal(SelnoRixApiHelperResult.ConsumerKeysBad, await helper.LoginToSelnoRix($"local-{server.Host}/jsmith", "fieldpass123"));
            }
            finally
            {
                await server.DisposeAsync();
            }
        }

        [Fact]
        public async Task Heartbeat_reaches_the_server_with_an_invariant_point_under_a_comma_culture()
        {
            var app = new FakeNativeApp();
            var helper = new SelnorixApiHelper(app, new LanvoTroSettings());
            Assert.Equal(SelnoRixApiHelperResult.ServerLoginSuccess, await helper.LoginToSelnoRix($"local-{m_Server.Host}/jsmith", "fieldpass123"));

            var culture = CultureInfo.CurrentCulture;
            try
            {
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("41,5", 41.5.ToString());
                var result = await helper.SendHeartbeat(new SelnoRixLocation(41.5, -93.25) { Heading = 12.5, Speed = 3 });
                Assert.Equal(SelnoRixApiHelperResult.NoErrors, result);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var beat = m_Server.State.Heartbeats.Single(h => h.UniqueId == app.MobileRegistrationContract.UniqueId);
            Assert.Equal("POINT(-93.25 41.5)", beat.Position);
            Assert.Equal(12.5, beat.Heading);
        }
    }
}
