/*
 * Runs the app's SelnorixApiHelper against the stub SelnoRix server from ServerFixture and checks
 * both sides of each exchange. The tests cover which base URL a user name prefix selects and which
 * name the server registers, how bad credentials and unknown consumer keys map to result codes,
 * and whether a heartbeat's position arrives in invariant format. FakeNativeApp supplies a random
 * device UniqueId for each instance, and the tests use it to find their registration or heartbeat
 * in ServerState. The whole class shares one server fixture, so a test that changes its users or
 * clients either restores them or adds only what is missing.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using LanvoTro.Tests.Server;
using LanvoTro.UI;
using LanvoTro.UI.Models;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using SelnoRixServer;
using Xunit;

namespace LanvoTro.Tests.App
{
    /// <summary>What the activity hands the helper: the device's registration fields.</summary>
    internal sealed class FakeNativeApp : INativeApp
    {
        /// <summary>
        /// Each FakeNativeApp gets a new Guid, so a test's registration and heartbeat can be picked
        /// out of the shared server state by this id.
        /// </summary>
        public SelnoRixMobileRegistrationContract MobileRegistrationContract { get; } = new SelnoRixMobileRegistrationContract
        {
            Name = "Pixel", UniqueId = Guid.NewGuid(), MobileVersion = "1.0.0", DeviceManufacturer = "Google", DeviceModel = "P7", DeviceVersion = "14"
        };

        public string LogFilePath => null;
    }

    [Collection(AppCollection.NAME)]
    public class SelnorixApiHelperTests : IClassFixture<ServerFixture>
    {
        private readonly ServerFixture m_Server;
        private readonly string m_Host;

        public SelnorixApiHelperTests(ServerFixture server)
        {
            m_Server = server;
            // This is the host and port of the first URL the server listens on, for example
            // "localhost:5123", and Fill writes it into the inline data.
            m_Host = new Uri(server.App.Urls.First()).Authority;
            // A url- user name always reaches the server as two path parts, so the server has such a user.
            if (server.State.FindUser("field/jsmith", "fieldpass123") == null)
            {
                // The constructor runs once for each test but the fixture persists across them, so
                // the user is added only if it is not already there.
                server.State.Users.Users.Add(new UserEntry { UserName = "field/jsmith", Password = "fieldpass123" });
            }
        }

        /// <summary>
        /// A null argument stays null, so rows with no expected user pass through unchanged.
        /// </summary>
        private string Fill(string text) => text?.Replace("{host}", m_Host);

        [Theory]
        [InlineData("qa/jsmith", "https://qa.fieldportal.example", null)]
        [InlineData("local-{host}/jsmith", "http://{host}/SelnoRix.WebPlatform.Services.Web", "jsmith")]
        [InlineData("url-http://{host}/field/jsmith", "http://{host}", "field/jsmith")]
        [InlineData("jsmith", "https://www.fieldportal.example", null)]
        [InlineData("zz/jsmith", "https://www.fieldportal.example", null)]
        [InlineData("url-jsmith", "https://www.fieldportal.example", null)]
        public async Task User_name_picks_the_server_and_the_name_sent(string input, string baseUrl, string userAtServer)
        {
            var app = new FakeNativeApp();
            var helper = new SelnorixApiHelper(app, new LanvoTroSettings { LoggedInUser = Fill(input) });
            // BaseUrl comes from the stored LoggedInUser alone, with no request made. Per the
            // rows, an unknown prefix such as "zz/" and a "url-" name without a URL both fall back
            // to the default site.
            Assert.Equal(Fill(baseUrl), helper.BaseUrl);

            // Only rows aimed at the stub server log in, because the other rows name hosts the
            // test cannot reach.
            if (userAtServer != null)
            {
                var settings = new LanvoTroSettings();
                var result = await new SelnorixApiHelper(app, settings).LoginToSelnoRix(Fill(input), "fieldpass123");
                Assert.Equal(SelnoRixApiHelperResult.ServerLoginSuccess, result);
                // The registration is keyed by the fake device's UniqueId. Its user name is what
                // the server received once the prefix was removed, for example "jsmith" for the
                // local- row.
                Assert.Equal(userAtServer, m_Server.State.Registrations[app.MobileRegistrationContract.UniqueId].UserName);
                // The settings keep the name as it was typed, prefix included.
                Assert.Equal(Fill(input), settings.LoggedInUser);
            }
        }

        [Theory]
        [InlineData("local-{host}/jsmith", " ", false)]
        [InlineData("local-{host}/jsmith", "wrong", true)]
        public async Task Missing_or_wrong_credentials_are_UsernamePasswordWrong(string user, string password, bool sent)
        {
            var settings = new LanvoTroSettings();
            var helper = new SelnorixApiHelper(new FakeNativeApp(), settings);

            Assert.Equal(SelnoRixApiHelperResult.UsernamePasswordWrong, await helper.LoginToSelnoRix(Fill(user), password));
            // Without a request the helper never picked a server.
            Assert.Equal(sent, helper.BaseUrl != null);
            // Neither failure leaves a refresh token in the settings.
            Assert.Null(settings.RefreshToken);
        }

        [Fact]
        public async Task Consumer_keys_the_server_does_not_know_are_ConsumerKeysBad()
        {
            // The server stops accepting the pair the app sends for a local server.
            var clients = m_Server.State.Users.Clients;
            // The copy is taken before the removal so that the finally block can restore the full
            // list for later tests on the shared fixture.
            var known = clients.ToList();
            clients.RemoveAll(c => c.PrivateKey == "<PRIVATE_CONSUMER_KEY_DEV>");
            try
            {
                var helper = new SelnorixApiHelper(new FakeNativeApp(), new LanvoTroSettings());
                Assert.Equal(SelnoRixApiHelperResult.ConsumerKeysBad, await helper.LoginToSelnoRix($"local-{m_Host}/jsmith", "fieldpass123"));
            }
            finally
            {
                clients.Clear();
                clients.AddRange(known);
            }
        }

        [Fact]
        public async Task Heartbeat_reaches_the_server_with_an_invariant_point_under_a_comma_culture()
        {
            var app = new FakeNativeApp();
            var helper = new SelnorixApiHelper(app, new LanvoTroSettings());
            Assert.Equal(SelnoRixApiHelperResult.ServerLoginSuccess, await helper.LoginToSelnoRix($"local-{m_Host}/jsmith", "fieldpass123"));

            var culture = CultureInfo.CurrentCulture;
            try
            {
                // Under de-DE, 41.5 is formatted as "41,5", and the next assert confirms this so
                // the test cannot pass under a culture that already uses a point.
                CultureInfo.CurrentCulture = new CultureInfo("de-DE");
                Assert.Equal("41,5", 41.5.ToString());
                var result = await helper.SendHeartbeat(new SelnoRixLocation(41.5, -93.25) { Heading = 12.5, Speed = 3 });
                Assert.Equal(SelnoRixApiHelperResult.NoErrors, result);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            // Single requires exactly one heartbeat from this device in the shared queue.
            var beat = m_Server.State.Heartbeats.Single(h => h.UniqueId == app.MobileRegistrationContract.UniqueId);
            // The location's first value appears second in the point and its second value first,
            // both with a decimal point despite the comma culture.
            Assert.Equal("POINT(-93.25 41.5)", beat.Position);
            Assert.Equal(12.5, beat.Heading);
        }
    }
}
