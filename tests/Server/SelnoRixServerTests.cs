/*
 * Integration tests that start one in-process web host per test class and drive the client
 * managers against it over real HTTP. ServerFixture builds the host, works out BaseUrl from the
 * address it actually bound to, and holds the consumer keys that every test uses. xUnit shares the
 * fixture across all tests in the class, so server-side state such as device registrations carries
 * over between tests. For that reason the tests use fresh GUIDs and new managers rather than
 * assuming a clean server. SignInAsync hands out an authenticated manager for tests that only need
 * a valid session.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BrateRel.Shared.Web;
using BrateRel.Shared.Web.OAuth2;
using BrateRel.Shared.Web.SelnoRix;
using Microsoft.AspNetCore.Builder;
using SelnoRix.WebPlatform.Services.Contracts.Devices;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using SelnoRixServer;
using Xunit;

namespace LanvoTro.Tests.Server
{
    /// <summary>One stand-in server (stubs/SelnoRixServer) on a free loopback port for the whole class.</summary>
    public class ServerFixture : IAsyncLifetime
    {
        public WebApplication App { get; private set; }
        public string BaseUrl { get; private set; }
        /// <summary>
        /// Resolved from the running host's service provider on each access, so it is usable only
        /// after InitializeAsync has set App; tests read it to check what the server itself
        /// recorded.
        /// </summary>
        public ServerState State => (ServerState)App.Services.GetService(typeof(ServerState));
        public ConsumerKeyData Keys { get; } = new ConsumerKeyData("<CONSUMER_PUBLIC_KEY>", "<PRIVATE_CONSUMER_KEY_DEV>");

        public async Task InitializeAsync()
        {
            // Port 0 lets the OS pick any free loopback port, so parallel runs do not collide on a
            // fixed port.
            App = SelnoRixServerHost.Build(new[] { "--urls", "http://127.0.0.1:0" });
            await App.StartAsync();
            // App.Urls holds the real bound port only after StartAsync, which is why BaseUrl is
            // built here; First() takes the single address given by --urls, then the path base and
            // a slash are appended for relative API paths.
            BaseUrl = App.Urls.First() + SelnoRixServerHost.PATH_BASE + "/";
        }

        /// <summary>MANAGER (a new one when null) signed in as jsmith.</summary>
        public async Task<SelnoRixApiManager> SignInAsync(SelnoRixApiManager manager = null)
        {
            // Passing an existing manager re-authenticates that same instance; otherwise a new one
            // is created for this server's BaseUrl.
            manager ??= new SelnoRixApiManager(BaseUrl);
            await manager.AuthenticateResourceOwnerPasswordAsync(Keys, "jsmith", "fieldpass123");
            return manager;
        }

        /// <summary>
        /// Runs once after the last test of the class; the host is stopped before it is disposed.
        /// </summary>
        public async Task DisposeAsync()
        {
            await App.StopAsync();
            await App.DisposeAsync();
        }
    }

    public class SelnoRixServerTests : IClassFixture<ServerFixture>
    {
        /// <summary>
        /// Minimal concrete subclass of BaseSelnoRixHttpManager so the form-based portal sign-in
        /// can be exercised; the image check override does nothing.
        /// </summary>
        private class Portal : BaseSelnoRixHttpManager
        {
            public Portal(string baseUrl) : base(baseUrl) { }
            protected override log4net.ILog Log => log4net.LogManager.GetLogger(typeof(Portal));
            protected override void CreateImageAndValidateItHasHeightAndWidth(System.IO.Stream imageStream) { }
        }

        private readonly ServerFixture m_Server;

        public SelnoRixServerTests(ServerFixture server)
        {
            m_Server = server;
        }

        /// <summary>
        /// The position and heading set here are the exact values the registered-device test
        /// asserts on the server side, so changing them means changing those asserts.
        /// </summary>
        private static MobileHeartbeatContract Heartbeat(string name) => new MobileHeartbeatContract
        {
            Name = name, MobileVersion = "1.0", DeviceManufacturer = "Google", DeviceModel = "P7", DeviceVersion = "14",
            Heading = 12.5, Speed = 3, Position = "POINT(-93.5 41.6)"
        };

        [Fact]
        public async Task Password_sign_in_keeps_the_issued_bearer_token_and_its_expiry()
        {
            // The lower bound is taken before the call. An expiry of about one hour, less the
            // early second, must fall between start+3598 s and now+3600 s, which leaves room for
            // time spent in the request.
            var start = DateTime.UtcNow;
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            var reply = await manager.AuthenticateResourceOwnerPasswordAsync(m_Server.Keys, "jsmith", "fieldpass123");

            Assert.True(manager.IsAuthenticated);
            Assert.True(manager.BearerToken.IsValid);
            Assert.Equal(reply.AccessToken, manager.BearerToken.BearerToken);
            Assert.InRange(manager.BearerToken.BearerTokenExpirationDate, start.AddSeconds(3598), DateTime.UtcNow.AddSeconds(3600));
        }

        [Fact]
        public async Task Refresh_token_sign_in_raises_the_event_with_the_new_refresh_token()
        {
            // A separate sign-in provides a real refresh token; the second manager never uses the
            // password, so any valid token it holds must come from the refresh.
            var first = await m_Server.SignInAsync();
            var oldRefresh = first.BearerToken.RefreshToken;
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            string carried = null;
            // The handler reads the manager's refresh token at the moment the event fires, so
            // carried is the token held after the refresh and must differ from the one sent.
            manager.RefreshTokenEvent += (o, e) => carried = ((SelnoRixApiManager)o).BearerToken.RefreshToken;

            await manager.AuthenticateRefreshTokenAsync(m_Server.Keys, oldRefresh, CancellationToken.None);

            Assert.True(manager.BearerToken.IsValid);
            Assert.NotNull(carried);
            Assert.NotEqual(oldRefresh, carried);
        }

        [Theory]
        [InlineData("wrong password", OAuthTwoErrorCode.InvalidGrant, HttpStatusCode.BadRequest)]
        [InlineData("wrong consumer key", OAuthTwoErrorCode.InvalidClient, HttpStatusCode.Unauthorized)]
        [InlineData("unknown refresh token", OAuthTwoErrorCode.InvalidGrant, HttpStatusCode.BadRequest)]
        [InlineData("heartbeat unregistered", OAuthTwoErrorCode.PhoneNotRegistered, (HttpStatusCode)412)]
        public async Task Error_replies_map_to_ApiResponseException_codes(string path, OAuthTwoErrorCode code, HttpStatusCode status)
        {
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            // Only the unknown-refresh-token row may raise InvalidRefreshToken; the last assert
            // checks that it stays false for every other row.
            var invalidRefresh = false;
            manager.InvalidRefreshToken += (o, e) => invalidRefresh = true;
            // The default arm signs in properly and then posts a heartbeat for a device name that
            // was never registered, so authentication succeeds and the 412 comes from the
            // heartbeat endpoint.
            Func<Task> call = path switch
            {
                "wrong password" => () => manager.AuthenticateResourceOwnerPasswordAsync(m_Server.Keys, "jsmith", "wrong"),
                "wrong consumer key" => () => manager.AuthenticateResourceOwnerPasswordAsync(new ConsumerKeyData("<CONSUMER_PUBLIC_KEY>", "bad"), "jsmith", "fieldpass123"),
                "unknown refresh token" => () => manager.AuthenticateRefreshTokenAsync(m_Server.Keys, "no-such-token", CancellationToken.None),
                _ => async () => await (await m_Server.SignInAsync()).ExecuteApiRequestAsync<ActiveDevicesResponseContract>("api/Telematics/MobileHeartbeat", HttpMethod.Post, Heartbeat("never registered"))
            };

            var e = await Assert.ThrowsAsync<ApiResponseException>(call);

            Assert.Equal(code, e.ErrorCode);
            Assert.Equal(status, e.HttpStatusCode);
            Assert.Equal(path == "unknown refresh token", invalidRefresh);
        }

        [Fact]
        public async Task Registered_device_heartbeat_is_recorded_by_the_server()
        {
            var manager = await m_Server.SignInAsync();
            // A fresh GUID keeps this registration apart from any that other tests left on the
            // shared server.
            var device = new SelnoRixMobileRegistrationContract { Name = "Pixel", UniqueId = Guid.NewGuid(), MobileVersion = "1.0", DeviceManufacturer = "Google", DeviceModel = "P7", DeviceVersion = "14" };

            var registration = await manager.PerformMobileDeviceRegistrationAsync(device);
            var active = await manager.ExecuteApiRequestAsync<ActiveDevicesResponseContract>("api/Telematics/MobileHeartbeat", HttpMethod.Post, Heartbeat("Pixel"));

            Assert.True(registration.IsRegistered);
            // Looks up the server's own registration table by UniqueId, so this checks what the
            // server stored rather than only what the client got back.
            var recorded = m_Server.State.Registrations[device.UniqueId].LastHeartbeat;
            Assert.Equal("POINT(-93.5 41.6)", recorded.Position);
            Assert.Equal(12.5, recorded.Heading);
            Assert.Contains(active.ActiveMobileDevices, d => d.UniqueId == device.UniqueId);
        }

        [Theory]
        [InlineData("bogus", 60)]   // the server refuses the token: invalidated, refreshed, retried
        [InlineData("stale", -60)]  // the token is past its expiry: refreshed before sending
        public async Task Bad_or_expired_bearer_token_is_refreshed_transparently(string bearer, int expiresInMinutes)
        {
            // The refresh token comes from a real sign-in, while the bearer value is invented. In
            // either row, the manager can only reach a valid session by using that refresh token.
            var refreshToken = (await m_Server.SignInAsync()).BearerToken.RefreshToken;
            var manager = new SelnoRixApiManager(m_Server.BaseUrl);
            var refreshed = false;
            manager.RefreshTokenEvent += (o, e) => refreshed = true;
            // Installs the token without contacting the server, so the BrowserToken request below
            // is the first server contact and must trigger the refresh.
            manager.AuthenticatePreexistingBearerToken(m_Server.Keys, new BearerTokenData { BearerToken = bearer, RefreshToken = refreshToken, BearerTokenExpirationDate = DateTime.UtcNow.AddMinutes(expiresInMinutes) });

            var code = await manager.ExecuteApiRequestAsync<AuthorizationCodeContract>("api/Security/BrowserToken", HttpMethod.Get);

            Assert.True(refreshed);
            Assert.False(string.IsNullOrEmpty(code.AuthorizationCode));
            // A changed refresh token shows that the manager replaced its token from the refresh
            // reply instead of keeping the old one.
            Assert.NotEqual(refreshToken, manager.BearerToken.RefreshToken);
        }

        [Fact]
        public async Task Portal_form_sign_in_refuses_a_wrong_password_and_opens_pages_with_the_right_one()
        {
            // Disposes the portal's HTTP resources when the test ends.
            using var portal = new Portal(m_Server.BaseUrl);

            // Unlike the API password grant, a wrong portal password surfaces as
            // SelnoRixLogoutException. The same portal then signs in successfully, so a failed
            // attempt leaves it usable.
            await Assert.ThrowsAsync<SelnoRixLogoutException>(() => portal.AuthenticatePasswordAsync("jsmith", "wrong", CancellationToken.None));
            await portal.AuthenticatePasswordAsync("jsmith", "fieldpass123", CancellationToken.None);

            // Without the session the portal answers with its login page, and the call throws SelnoRixLogoutException.
            await portal.GetHtmlContentAsync("", CancellationToken.None);
        }
    }
}
