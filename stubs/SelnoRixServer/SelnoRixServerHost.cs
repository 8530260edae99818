// Stands in for the SelnoRix web platform server: builds the app and serves what the client code calls.
namespace SelnoRixServer
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Hosting;
    using Microsoft.AspNetCore.Http;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Logging;
    using SelnoRix.WebPlatform.Services.Contracts;
    using SelnoRix.WebPlatform.Services.Contracts.Common;
    using SelnoRix.WebPlatform.Services.Contracts.Devices;
    using SelnoRix.WebPlatform.Services.Contracts.Errors;
    using SelnoRix.WebPlatform.Services.Contracts.Registration;
    using SelnoRix.WebPlatform.Services.Contracts.Security;
    using Newtonsoft.Json;

    /// <summary>
    /// Builds the stand-in server. Replies are the real contracts serialized with Newtonsoft.Json:
    /// OAuth2ResponseContract as it is, other replies wrapped in StandardContract, errors as
    /// ErrorContract whose httpStatusCode is the reply's status (the client reads it from there).
    /// </summary>
    public static partial class SelnoRixServerHost
    {
        /// <summary>The path base the app's <c>local-HOST:PORT/user</c> sign-in names; the root answers too.</summary>
        public const string PATH_BASE = "/SelnoRix.WebPlatform.Services.Web";

        private const string SESSION_COOKIE = "SelnoRixSession";

        /// <summary>
        /// Builds the app. Options: <c>--urls</c> (default http://127.0.0.1:5080) and
        /// <c>--usersFile PATH</c> (default users.json beside the program).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            if (string.IsNullOrWhiteSpace(builder.Configuration["urls"]))
            {
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            }

            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            var usersFile = builder.Configuration["usersFile"] ?? Path.Combine(AppContext.BaseDirectory, "users.json");
            var state = new ServerState(UsersFile.Load(usersFile));
            builder.Services.AddSingleton(state);

            var app = builder.Build();
            app.UsePathBase(PATH_BASE);
            app.UseRouting();
            app.Use((ctx, next) =>
            {
                ctx.Items["start"] = DateTime.UtcNow;
                return next(ctx);
            });

            app.MapPost("api/oauth2/token", ctx => TokenAsync(ctx, state));
            app.MapPost("api/Registration/SelnoRixMobile", ctx => RegisterAsync(ctx, state));
            app.MapPost("api/Telematics/MobileHeartbeat", ctx => HeartbeatAsync(ctx, state));
            app.MapGet("api/Security/BrowserToken", ctx => BrowserTokenAsync(ctx, state));
            app.MapGet("Account/Login", ctx => LoginPageAsync(ctx, state, 200, null));
            app.MapPost("Account/Login", ctx => LoginAsync(ctx, state));
            app.MapGet("OpenAuth/TokenAuthorize", ctx => TokenAuthorizeAsync(ctx, state));
            app.MapGet("/", ctx => HomeAsync(ctx, state));
            MapFileAreas(app, state);
            MapPlatform(app, state);
            return app;
        }

        private static async Task TokenAsync(HttpContext ctx, ServerState state)
        {
            var client = state.FindClient(ctx.Request.Headers.Authorization);
            if (client == null)
            {
                ctx.Response.Headers.WWWAuthenticate = "Basic realm=\"SelnoRix\"";
                await ErrorAsync(ctx, 401, OAuthTwoErrorCode.InvalidClient, "The consumer key pair is not known.");
                return;
            }

            if (!ctx.Request.HasFormContentType)
            {
                await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, "The token request must be form encoded.");
                return;
            }

            var form = await ctx.Request.ReadFormAsync();
            UserEntry user;
            switch ((string)form["grant_type"])
            {
                case "password":
                    if (string.IsNullOrWhiteSpace(form["username"]) || string.IsNullOrEmpty(form["password"]))
                    {
                        await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, "username and password are required.");
                        return;
                    }

                    user = state.FindUser(form["username"], form["password"]);
                    if (user == null)
                    {
                        await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidGrant, "The user name or password is incorrect.");
                        return;
                    }

                    break;

                case "refresh_token":
                    string refreshToken = form["refresh_token"];
                    if (string.IsNullOrWhiteSpace(refreshToken))
                    {
                        await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, "refresh_token is required.");
                        return;
                    }

                    // A refresh token is single use, and only for the client it was issued to.
                    if (!state.RefreshTokens.TryGetValue(refreshToken, out var grant) || grant.Client != client
                        || !state.RefreshTokens.TryRemove(refreshToken, out grant) || !grant.IsValid)
                    {
                        await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidGrant, "The refresh token is unknown, used or expired.");
                        return;
                    }

                    user = grant.User;
                    break;

                default:
                    await ErrorAsync(ctx, 400, OAuthTwoErrorCode.UnsupportedGrantType, "Only the password and refresh_token grants are served.");
                    return;
            }

            var seconds = state.Users.AccessTokenSeconds;
            var reply = new OAuth2ResponseContract
            {
                AccessToken = ServerState.Issue(state.AccessTokens, user, client, seconds),
                TokenType = "Bearer",
                TokenExpirationTimeInSeconds = seconds,
                RefreshToken = ServerState.Issue(state.RefreshTokens, user, client, state.Users.RefreshTokenSeconds),
                Scope = string.IsNullOrWhiteSpace(form["scope"]) ? null : (string)form["scope"]
            };
            await WriteAsync(ctx, 200, reply);
        }

        private static async Task RegisterAsync(HttpContext ctx, ServerState state)
        {
            var grant = await BearerAsync(ctx, state);
            var device = grant == null ? null : await ReadJsonAsync<SelnoRixMobileRegistrationContract>(ctx);
            if (device == null)
            {
                return;
            }

            // Without a UniqueId there is nothing to register the device by.
            var registered = device.UniqueId != Guid.Empty;
            if (registered)
            {
                state.Registrations[device.UniqueId] = new Registration { UserName = grant.User.UserName, Device = device, RegisteredUtc = DateTime.UtcNow };
                Console.WriteLine(Invariant($"REGISTERED user={grant.User.UserName} device={device.UniqueId} name=\"{device.Name}\" model=\"{device.DeviceManufacturer} {device.DeviceModel}\" os={device.DeviceVersion} app={device.MobileVersion}"));
            }

            await WriteAsync(ctx, 200, new StandardContract<RegistrationResponseContract>
            {
                Data = new RegistrationResponseContract
                {
                    SchemaVersion = 1,
                    IsRegistered = registered,
                    IsTermsOfUseAccepted = registered,
                    ExpirationDate = DateTime.UtcNow.AddYears(1),
                    ConsumerName = grant.Client.Name,
                    ConsumerVersion = device.MobileVersion,
                    SelnoRixVersion = SELNORIX_VERSION
                }
            });
        }

        private static async Task HeartbeatAsync(HttpContext ctx, ServerState state)
        {
            var grant = await BearerAsync(ctx, state);
            var heartbeat = grant == null ? null : await ReadJsonAsync<MobileHeartbeatContract>(ctx);
            if (heartbeat == null)
            {
                return;
            }

            var registration = state.FindRegistration(grant.User.UserName, heartbeat);
            if (registration == null)
            {
                await ErrorAsync(ctx, 412, OAuthTwoErrorCode.PhoneNotRegistered, "The device is not registered.");
                return;
            }

            heartbeat.UniqueId = registration.Device.UniqueId;
            heartbeat.LastHeartbeat = DateTime.UtcNow;
            heartbeat.LastAuthenticatedUserDisplayName = grant.User.DisplayName;
            registration.LastHeartbeat = heartbeat;
            state.Heartbeats.Enqueue(heartbeat);
            Console.WriteLine(Invariant($"HEARTBEAT user={grant.User.UserName} device={heartbeat.UniqueId} position={heartbeat.Position ?? "-"} heading={(object)heartbeat.Heading ?? "-"} speed={(object)heartbeat.Speed ?? "-"} time={heartbeat.LastHeartbeat:o}"));

            await WriteAsync(ctx, 200, new StandardContract<ActiveDevicesResponseContract>
            {
                Data = new ActiveDevicesResponseContract
                {
                    ActiveMobileDevices = state.ActiveDevices(grant.User.UserName).Select(r => r.LastHeartbeat).ToList(),
                    ActiveDevicesThreshold = heartbeat.ActiveDevicesThreshold,
                    SelnoRixVersion = new VersionContract(1, 0, 0)
                }
            });
        }

        private static async Task BrowserTokenAsync(HttpContext ctx, ServerState state)
        {
            var grant = await BearerAsync(ctx, state);
            if (grant == null)
            {
                return;
            }

            var code = ServerState.Issue(state.AuthorizationCodes, grant.User, grant.Client, 300);
            await WriteAsync(ctx, 200, new StandardContract<AuthorizationCodeContract>
            {
                Data = new AuthorizationCodeContract { AuthorizationCode = code, RequestId = Guid.NewGuid() }
            });
        }

        /// <summary>
        /// The portal's sign-in form. The client finds the token on the one line that starts
        /// <c>&lt;input name="__RequestVerificationToken" type="hidden" value="</c>, and takes a
        /// reply with the title "Log in to SelnoRix" as "not signed in".
        /// </summary>
        private static Task LoginPageAsync(HttpContext ctx, ServerState state, int status, string message)
        {
            var formToken = ServerState.NewToken();
            state.FormTokens[formToken] = DateTime.UtcNow.AddHours(1);
            return HtmlAsync(ctx, status, "Log in to SelnoRix",
                $"<form method=\"post\" action=\"{ctx.Request.PathBase}/Account/Login\">\n" +
                $"<input name=\"__RequestVerificationToken\" type=\"hidden\" value=\"{formToken}\" />\n" +
                (message == null ? "" : $"<p class=\"error\">{WebUtility.HtmlEncode(message)}</p>\n") +
                "<label>User name <input name=\"UserName\" type=\"text\" /></label>\n" +
                "<label>Password <input name=\"Password\" type=\"password\" /></label>\n" +
                "<button type=\"submit\">Log in</button>\n</form>");
        }

        private static async Task LoginAsync(HttpContext ctx, ServerState state)
        {
            var form = ctx.Request.HasFormContentType ? await ctx.Request.ReadFormAsync() : null;
            string formToken = form?["__RequestVerificationToken"];
            if (formToken == null || !state.FormTokens.TryRemove(formToken, out var formExpires) || formExpires < DateTime.UtcNow)
            {
                await LoginPageAsync(ctx, state, 400, "The form has expired; please try again.");
                return;
            }

            var user = state.FindUser(form["UserName"], form["Password"]);
            if (user == null)
            {
                await LoginPageAsync(ctx, state, 200, "The user name or password is incorrect.");
                return;
            }

            StartSession(ctx, state, user);
            ctx.Response.Redirect($"{ctx.Request.PathBase}/");
        }

        /// <summary>
        /// The page the app's web view opens with a code from api/Security/BrowserToken: a valid
        /// code (single use) starts a portal session, any other goes to the sign-in page.
        /// </summary>
        private static Task TokenAuthorizeAsync(HttpContext ctx, ServerState state)
        {
            string code = ctx.Request.Query["authorizationCode"];
            if (string.IsNullOrEmpty(code) || !state.AuthorizationCodes.TryRemove(code, out var grant) || !grant.IsValid)
            {
                ctx.Response.Redirect($"{ctx.Request.PathBase}/Account/Login?ReturnUrl=%2F");
                return Task.CompletedTask;
            }

            StartSession(ctx, state, grant.User);
            return HomePageAsync(ctx, grant.User);
        }

        private static Task HomeAsync(HttpContext ctx, ServerState state)
        {
            string session = ctx.Request.Cookies[SESSION_COOKIE];
            if (session == null || !state.Sessions.TryGetValue(session, out var grant) || !grant.IsValid)
            {
                ctx.Response.Redirect($"{ctx.Request.PathBase}/Account/Login?ReturnUrl=%2F");
                return Task.CompletedTask;
            }

            return HomePageAsync(ctx, grant.User);
        }

        private static Task HomePageAsync(HttpContext ctx, UserEntry user)
        {
            return HtmlAsync(ctx, 200, "SelnoRix", $"<p>Signed in as {WebUtility.HtmlEncode(user.UserName)} ({WebUtility.HtmlEncode(user.DisplayName)}).</p>");
        }

        private static void StartSession(HttpContext ctx, ServerState state, UserEntry user)
        {
            var session = ServerState.Issue(state.Sessions, user, null, 8 * 3600);
            ctx.Response.Cookies.Append(SESSION_COOKIE, session, new CookieOptions { HttpOnly = true, Path = "/", SameSite = SameSiteMode.Lax });
        }

        /// <summary>
        /// The grant of the request's bearer token; a missing, unknown or expired token gets the
        /// reply the client takes for a bearer token error (401 with AAuthTokenRequired), and null.
        /// </summary>
        private static async Task<Grant> BearerAsync(HttpContext ctx, ServerState state)
        {
            string header = ctx.Request.Headers.Authorization;
            if (header != null && header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase)
                && state.AccessTokens.TryGetValue(header.Substring(7).Trim(), out var grant) && grant.IsValid)
            {
                return grant;
            }

            ctx.Response.Headers.WWWAuthenticate = "Bearer realm=\"SelnoRix\", error=\"invalid_token\"";
            await ErrorAsync(ctx, 401, OAuthTwoErrorCode.AAuthTokenRequired, "The bearer token is missing, unknown or expired.");
            return null;
        }

        private static async Task<T> ReadJsonAsync<T>(HttpContext ctx) where T : BaseContract
        {
            using (var reader = new StreamReader(ctx.Request.Body))
            {
                try
                {
                    var contract = JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync());
                    if (contract != null)
                    {
                        return contract;
                    }
                }
                catch (JsonException)
                {
                }
            }

            await ErrorAsync(ctx, 400, OAuthTwoErrorCode.InvalidRequest, $"The body must be a JSON {typeof(T).Name}.");
            return null;
        }

        /// <summary>
        /// An ErrorContract with the given status; OAuthTwoErrorCodeConverter writes its "error" as
        /// the code string (e.g. "invalid_grant", "phone_not_registered"), which OAuth2ErrorContract
        /// reads as it is.
        /// </summary>
        private static Task ErrorAsync(HttpContext ctx, int status, OAuthTwoErrorCode error, string description)
        {
            return WriteAsync(ctx, status, new ErrorContract { OAuthTwoErrorCode = error, ErrorMessage = description });
        }

        private static Task WriteAsync(HttpContext ctx, int status, BaseStandardContract contract)
        {
            contract.HttpStatusCode = status;
            contract.RequestStartTime = ctx.Items["start"] as DateTime? ?? DateTime.UtcNow;
            contract.RequestEndTime = DateTime.UtcNow;
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            return ctx.Response.WriteAsync(JsonConvert.SerializeObject(contract));
        }

        private static Task HtmlAsync(HttpContext ctx, int status, string title, string body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "text/html; charset=utf-8";
            return ctx.Response.WriteAsync($"<!DOCTYPE html>\n<html>\n<head><title>{title}</title></head>\n<body>\n{body}\n</body>\n</html>\n");
        }

        private static string Invariant(FormattableString text)
        {
            return text.ToString(CultureInfo.InvariantCulture);
        }
    }
}
