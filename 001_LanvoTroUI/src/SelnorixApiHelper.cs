using LanvoTro.UI.Models;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using BrateRel.Shared.Web;
using BrateRel.Shared.Web.SelnoRix;
using BrateRel.Shared.Web.OAuth2;
using SelnoRix.WebPlatform.Services.Contracts;
using SelnoRix.WebPlatform.Services.Contracts.Devices;
using SelnoRix.WebPlatform.Services.Contracts.Errors;
using SelnoRix.WebPlatform.Services.Contracts.Registration;
using SelnoRix.WebPlatform.Services.Contracts.Security;
using log4net;
using Microsoft.Maui.Networking;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace LanvoTro.UI
{
	/// <summary>
    /// This authorizes SelnoRix View and registers it (or finds it already registered)
    /// to have access to the device's position.
	/// </summary>
	public class SelnorixApiHelper
	{
        #region Fields
        private static readonly ILog s_Log = LogManager.GetLogger(typeof(SelnorixApiHelper));
        private const string MOBILE_HEARTBEAT_URL = "api/Telematics/MobileHeartbeat";
        /// <summary>The api manager</summary>
        private SelnoRixApiManager m_ApiManager;
        private readonly INativeApp m_NativeApp;
        private string m_AuthorizationCode;

        private ISelnoRixApiSettings Settings
        {
            get { lock(m_Mutex) { return m_Settings; } }
            set { lock (m_Mutex) { m_Settings = value; } }
        }
        #endregion
        
        #region Properties
        private readonly object m_Mutex = new object();

        /// <summary>Specifies the base server URL containing SelnoRix Web Platform.</summary>
        public string BaseUrl
        {
            get { lock(m_Mutex) { return m_BaseUrl; } }
            // Setting the same value keeps the current manager and its tokens. Setting null
            // changes m_BaseUrl but keeps the old manager.
            set
            {
                lock (m_Mutex)
                {
                    if (m_BaseUrl != value)
                    {
                        m_BaseUrl = value;
                        if (null != value)
                        {
                            // The new manager is created and subscribed before the old one is
                            // disposed, so ApiManager never returns a disposed instance while the
                            // lock is held.
                            var apiManager = m_ApiManager;
                            m_ApiManager = new SelnoRixApiManager(value);
                            // Each time the manager refreshes its bearer token, the new refresh
                            // token is copied into Settings. This keeps a later
                            // LoginToSelnoRixWithSavedSettings from using a stale token.
                            m_ApiManager.RefreshTokenEvent += (o, e) => Settings.RefreshToken = m_ApiManager.BearerToken?.RefreshToken;
                            apiManager?.Dispose();
                        }
                    }
                }
            }
        }
        private string m_BaseUrl;

        private SelnoRixApiManager ApiManager { get { lock(m_Mutex) { return m_ApiManager; } } }
        private ISelnoRixApiSettings m_Settings;
        private SelnoRixEnvironment m_SelnoRixEnvironment = SelnoRixEnvironment.Production;
        private SelnoRixEnvironment Environment { get { lock (m_Mutex) { return m_SelnoRixEnvironment; }} set { lock (m_Mutex) { m_SelnoRixEnvironment = value; }} }
        #endregion

        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="SelnorixApiHelper"/> class.
        /// </summary>
        public SelnorixApiHelper( INativeApp nativeApp, ISelnoRixApiSettings settings)
		{
            // Settings must be assigned before SetEnvironmentAndGetUsername, because setting
            // BaseUrl hooks a handler that writes to Settings.
            Settings = settings;
            m_NativeApp = nativeApp;
            if (null != settings.LoggedInUser)
            {
                // LoggedInUser holds the raw prefixed name. Parsing it again here restores both
                // Environment and BaseUrl, so a saved-settings login goes to the same server the
                // user first signed in to.
                SetEnvironmentAndGetUsername(settings.LoggedInUser);
            }
		}
		#endregion

		#region Public Methods
        /// <summary>
        /// Initiates a login to the server using a valid refresh token retrieved from saved settings.
        /// No new tokens are created, like the login scenario
        /// no authentication, registration or authorization codes are needed, just an authentication
        /// to the server using the refresh token, then finally an authorization code is requested using the SelnoRix API.
        ///
        /// Relevant information:
        ///   https://oauth.net/code/
        /// </summary>
        /// <param name="skipDeviceRegistration"></param>
        public async Task<SelnoRixApiHelperResult> LoginToSelnoRixWithSavedSettings(bool skipDeviceRegistration = false)
        {
            s_Log.Debug("LoginToSelnoRixWithSavedSettings entry");

            var refreshToken = Settings.RefreshToken;

            // Without a stored token there is nothing to authenticate with, and the caller has to
            // fall back to a full login.
            if (null == refreshToken)
            {
                return SelnoRixApiHelperResult.NoRefreshTokenPresent;
            }

            SelnoRixApiHelperResult rv;

            // 7. get a new access token from the server via authentication...
            if (SelnoRixApiHelperResult.NoErrors != (rv = await AuthenticateRefreshToken(refreshToken)))
            {
                // Probably should NOT unset the refresh token here... we don't want to kick them back
                // to the login screen. Maybe they were already logged in and are just having internet connectivity issues.
                return rv;
            }


            // 8. register the device with the API so we can get heartbeats
            if (!skipDeviceRegistration)
            {
                if (SelnoRixApiHelperResult.NoErrors != (rv = await RegisterDevice()))
                {
                    s_Log.DebugFormat("LoginToSelnoRixWithSavedSettings exit, code {0}", rv);
                    return rv;
                }
            }

            // 9. Get a new authorization code from the api so we can view the tracts.
            if (SelnoRixApiHelperResult.NoErrors != (rv = await RequestAuthorizationCode()))
            {
                return rv;
            }
            
            Settings.IsLoggedIn = true;
            s_Log.DebugFormat("LoginToSelnoRixWithSavedSettings exit, code {0}", SelnoRixApiHelperResult.ServerLoginSuccess);
            return SelnoRixApiHelperResult.ServerLoginSuccess;
        }

        /// <summary>
        /// Initiates a login to the server: authenticates the user, registers the device,
        /// stores the refresh token and requests an authorization code.
        /// </summary>
        /// <param name="environmentNameAndUsername">The environment name and username.</param>
        /// <param name="password">The password.</param>
        /// <remarks>
        /// Relevant information:
        ///   https://oauth.net/code/
        /// </remarks>
        public async Task<SelnoRixApiHelperResult> LoginToSelnoRix(string environmentNameAndUsername, string password)
        {
            s_Log.Debug("LoginToSelnoRix entry");

            if (string.IsNullOrWhiteSpace(environmentNameAndUsername)
                || string.IsNullOrWhiteSpace(password)
                )
            {
                s_Log.Debug("Username or password empty, cannot login");
                return SelnoRixApiHelperResult.UsernamePasswordWrong;
            }

            // This must run before AuthenticateUser, because both the server URL and the consumer
            // keys depend on the Environment set here.
            var username = SetEnvironmentAndGetUsername(environmentNameAndUsername);

            SelnoRixApiHelperResult rv;

            // 5. authenticate the user to the server...
            if (SelnoRixApiHelperResult.NoErrors != (rv = await AuthenticateUser(username, password)))
            {
                return rv;
            }

            // 6. register the device with the API so we can get heartbeats
            if (SelnoRixApiHelperResult.NoErrors != (rv = await RegisterDevice()))
            {
                return rv;
            }

            // Store the new refresh token
            var refreshToken = ApiManager.BearerToken.RefreshToken;

            if (string.IsNullOrEmpty(refreshToken))
            {
                // The user is treated as logged out whenever no refresh token is received.
                Settings.LoggedInUser = null;
                Settings.IsLoggedIn = false;
                s_Log.Debug("LoginToSelnoRix exit, null or empty refresh token");
                return SelnoRixApiHelperResult.RefreshTokenWrong;
            }

            s_Log.Debug("LoginToSelnoRix: received refresh token");
            Settings.RefreshToken = refreshToken;
            // The original input, prefix included, is stored so that the constructor can derive
            // the environment again next time.
            Settings.LoggedInUser = environmentNameAndUsername;
            

            // 7. Get an authorization code from the api so we can view the tracts.
            if (SelnoRixApiHelperResult.NoErrors != (rv = await RequestAuthorizationCode()))
            {
                return rv;
            }
            // IsLoggedIn becomes true only after an authorization code is in hand, so
            // GetAuthenticationUri can be used.
            Settings.IsLoggedIn = true;
            s_Log.Debug("LoginToSelnoRix exit");
            return SelnoRixApiHelperResult.ServerLoginSuccess;
        }

        private string SetEnvironmentAndGetUsername(string environmentNameAndUsername)
        {
            const string methodName = nameof(SetEnvironmentAndGetUsername);
            s_Log.DebugFormat("{0} entry", methodName);
            Guard.IsNotNullOrWhiteSpace(environmentNameAndUsername, nameof(environmentNameAndUsername));

            var directorySeparatorChars = new[] { '/', '\\' };

            // A user name with one of these prefixes carries its own server. The text after the
            // first dash is split at its second-to-last slash or backslash: for "a/b/c/d", BaseUrl
            // becomes "a/b" and "c/d" is returned as the user name.
            if (environmentNameAndUsername.StartsWith("a-")
                || environmentNameAndUsername.StartsWith("arbitrary-")
                || environmentNameAndUsername.StartsWith("u-")
                || environmentNameAndUsername.StartsWith("url-")
                )
            {
                Environment = SelnoRixEnvironment.ArbitraryUrl;
                // The count of 2 splits only at the first dash, so dashes inside the URL or the
                // user name are kept.
                var beforeAndAfterDash = environmentNameAndUsername.Split(new[] {'-'}, 2);
                Guard.AreEqual(beforeAndAfterDash.Length, 2, nameof(beforeAndAfterDash.Length));
                var afterDash = beforeAndAfterDash[1];
                var lastSlashPosition = afterDash.LastIndexOfAny(directorySeparatorChars);
                // Searches backward from just before the last separator, so it finds the separator
                // before the one at lastSlashPosition.
                var secondToLastSlashPosition = lastSlashPosition > 0 ? afterDash.LastIndexOfAny(directorySeparatorChars, lastSlashPosition - 1) : -1;
                if (secondToLastSlashPosition >= 0)
                {
                    BaseUrl = afterDash.Substring(0, secondToLastSlashPosition);
                    return afterDash.Substring(secondToLastSlashPosition + 1);
                }
            }

            // With a count of 2 there are at most two parts, so the environment is the text before
            // the first separator and the user name is the text after it. For "qa/jsmith" the
            // environment is "qa" and the user name is "jsmith".
            var separatorSplit = environmentNameAndUsername.Split(directorySeparatorChars, 2);
            string environment = null, username = environmentNameAndUsername.Split(directorySeparatorChars, 2).LastOrDefault()?.Trim();
            // A name with no separator has no environment, so GetBaseUrl falls back to Production.
            if (separatorSplit.Length > 1)
            {
                environment = separatorSplit[separatorSplit.Length - 2]?.Trim();
            }

            BaseUrl = GetBaseUrl(environment, out bool hasEnvironmentPrefix);
            s_Log.DebugFormat("{0} exit", methodName);
            // If the prefix is not a known environment, the whole input, slash included, is used
            // as the user name.
            return hasEnvironmentPrefix ? username : environmentNameAndUsername;
        }

        private string GetBaseUrl(string environmentName, out bool hasEnvironmentPrefix)
        {
            var defaultEnvironment = SelnoRixEnvironment.Production;

            if (null == environmentName)
            {
                Environment = defaultEnvironment;
                hasEnvironmentPrefix = false;
                return SelnoRixEnvironmentSettings.GetEnvironmentUrl(defaultEnvironment);
            }

            hasEnvironmentPrefix = true;

            // Matching ignores case, but the "local" branch below still takes the host from the
            // original, unlowered text.
            var environmentNameInLower = environmentName.ToLower();

            switch (environmentNameInLower)
            {
                case "dev":
                case "devint":
                case "d":
                    Environment = SelnoRixEnvironment.DevInt;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.DevInt);
                case "train":
                case "training":
                case "t":
                    Environment = SelnoRixEnvironment.Training;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Training);
                case "qa":
                case "q":
                    Environment = SelnoRixEnvironment.Qa;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Qa);
                case "stage":
                case "s":
                    Environment = SelnoRixEnvironment.Stage;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Stage);
                case "prod":
                case "production":
                case "p":
                    Environment = SelnoRixEnvironment.Production;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Production);
                case "mb":
                case "mbag":
                case "mbselnorix":
                case "m":
                    Environment = SelnoRixEnvironment.MbSelnoRix;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.MbSelnoRix);
                case "msquared":
                case "m2":
                case "ms":
                    Environment = SelnoRixEnvironment.MSquared;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.MSquared);
                case "cast":
                case "castaways":
                case "c":
                    Environment = SelnoRixEnvironment.Castaways;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Castaways);
                case "alp":
                case "alpha":
                case "a":
                    Environment = SelnoRixEnvironment.Alpha;
                    return SelnoRixEnvironmentSettings.GetEnvironmentUrl(SelnoRixEnvironment.Alpha);
            }

            if (environmentNameInLower.StartsWith("l-")
                || environmentNameInLower.StartsWith("local-")
                )
            {
                Environment = SelnoRixEnvironment.Local;
                var hostStartPosition = environmentName.IndexOf("-", StringComparison.InvariantCulture) + 1;
                return "http://" + environmentName.Substring(hostStartPosition) + "/SelnoRix.WebPlatform.Services.Web";
            }

            // An unknown name is treated as though no prefix were given. The caller then keeps the
            // full input as the user name.
            Environment = defaultEnvironment;
            hasEnvironmentPrefix = false;
            return SelnoRixEnvironmentSettings.GetEnvironmentUrl(defaultEnvironment);
        }

        /// <summary>
        /// Requests an authorization code from the API and stores it for building the browser authentication URL.
        /// 
        /// NOTE: This is not a persistent authentication, so the authorization code should be requested prior to sending the user to a web browser window.
        /// </summary>
        public async Task<SelnoRixApiHelperResult> RequestAuthorizationCode()
        {
            s_Log.Debug("RequestAuthorizationCode entry");

            try
            {
                var authCodeResponse = await ApiManager.ExecuteApiRequestAsync<AuthorizationCodeContract>("api/Security/BrowserToken", HttpMethod.Get);
                Guard.IsNotNull(authCodeResponse, nameof(authCodeResponse));
                Guard.IsNotNull(authCodeResponse?.AuthorizationCode, nameof(authCodeResponse.AuthorizationCode));
                string authorizationCode = authCodeResponse?.AuthorizationCode;
                // The code is held only in memory and is replaced on each request. It is not saved
                // to Settings.
                m_AuthorizationCode = authorizationCode;
                s_Log.Debug("RequestAuthorizationCode: received authorization code");

                return SelnoRixApiHelperResult.NoErrors;
            }
            catch (ApiResponseException e)
            {
                s_Log.Error("Received ApiResponseException.", e);

                return SelnoRixApiHelperResult.GeneralError;

            }
            catch (Exception ex)
            {
                s_Log.Error("AuthenticateUserAndRegisterDevice exception.", ex);

                // Unclassified failures are reported as connection errors only when the platform
                // reports no internet access. Otherwise they are reported as general errors.
                if (!HasInternetAccess())
                {
                    return SelnoRixApiHelperResult.ErrorConnecting;
                }

                return SelnoRixApiHelperResult.GeneralError;
            }
        }


        /// <summary>
        /// Return an authentication URL to navigate to in a browser to get token for SelnoRix.
        /// </summary>
        /// <returns></returns>
        public string GetAuthenticationUri()
        {
            s_Log.Debug("GetAuthenticationUri entry");
            // Throws unless RequestAuthorizationCode has succeeded at least once on this instance.
            Guard.IsTrue(!string.IsNullOrEmpty(m_AuthorizationCode));
            var authenticationUri = BaseUrl + "/OpenAuth/TokenAuthorize?authorizationCode=" + m_AuthorizationCode;
            // Only the URL without the query string is logged, so the authorization code stays out
            // of the logs.
            s_Log.DebugFormat("GetAuthenticationUri exit: {0}", BaseUrl + "/OpenAuth/TokenAuthorize");
            return authenticationUri;
        }
        #endregion

        #region Protected Methods
        /// <summary>
        /// Internal use. This is split out to facilitate mocking.
        /// </summary>
        protected async Task<SelnoRixApiHelperResult> AuthenticateUser(string username, string password)
        {
            s_Log.DebugFormat("AuthenticateUserAndRegisterDevice entry: username='{0}'", username);
            Guard.IsNotNull(ApiManager);

            try
            {
                // The consumer keys are chosen by the current Environment, so the environment must
                // already be set from the user name.
                var consumerKeyData = SelnoRixEnvironmentSettings.GetConsumerKeyData(Environment);
                await ApiManager.AuthenticateResourceOwnerPasswordAsync(consumerKeyData, username, password );
                s_Log.Debug("AuthenticateUserAndRegisterDevice: Username and password authenticated");

                return SelnoRixApiHelperResult.NoErrors;
            }
            catch (ApiResponseException e)
            {
                s_Log.Error("Received ApiResponseException.", e);
                // The OAuth error codes are mapped to results the UI can act on: InvalidClient
                // means bad keys, and InvalidGrant means wrong credentials.
                switch (e.ErrorCode)
                {
                    case OAuthTwoErrorCode.InvalidClient:
                        return SelnoRixApiHelperResult.ConsumerKeysBad;
                    case OAuthTwoErrorCode.InvalidGrant:
                        return SelnoRixApiHelperResult.UsernamePasswordWrong;
                    default:
                        return SelnoRixApiHelperResult.GeneralError;
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("AuthenticateUserAndRegisterDevice exception.", ex);

                if (!this.HasInternetAccess())
                {
                    return SelnoRixApiHelperResult.ErrorConnecting;
                }
                return SelnoRixApiHelperResult.GeneralError;
            }
        }

        /// <summary>
        /// Internal use. This is split out to facilitate mocking.
        /// </summary>
        protected async Task<SelnoRixApiHelperResult> RegisterDevice()
        {
            SelnoRixMobileRegistrationContract mobileRegistrationContract =
                m_NativeApp.MobileRegistrationContract;

            try
            {
                var registrationResultContract =
                    await ApiManager.PerformMobileDeviceRegistrationAsync(mobileRegistrationContract);

                // The server can answer without error and still decline the registration. That
                // case is reported the same way as an InvalidGrant rejection.
                if (!registrationResultContract.IsRegistered)
                {
                    s_Log.InfoFormat("RegisterDevice: Device {0} (ID={1}) was not registered", mobileRegistrationContract.Name,
                        mobileRegistrationContract.UniqueId);
                    return SelnoRixApiHelperResult.DeviceRegistrationWrong;
                }

                return SelnoRixApiHelperResult.NoErrors;
            }
            catch (ApiResponseException e)
            {
                s_Log.Error("Received ApiResponseException.", e);

                switch (e.ErrorCode)
                {
                    case OAuthTwoErrorCode.InvalidGrant:
                        return SelnoRixApiHelperResult.DeviceRegistrationWrong;
                    default:
                        return SelnoRixApiHelperResult.GeneralError;
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("RegisterDevice exception.", ex);

                if (!HasInternetAccess())
                {
                    return SelnoRixApiHelperResult.ErrorConnecting;
                }
                return SelnoRixApiHelperResult.GeneralError;
            }
        }
        
        private async Task<SelnoRixApiHelperResult> AuthenticateRefreshToken(string refreshToken)
        {
            const string methodName = nameof(AuthenticateRefreshToken);
            s_Log.Debug($"{methodName} entry");
            Guard.IsNotNull(ApiManager);

            var consumerKeyData = SelnoRixEnvironmentSettings.GetConsumerKeyData(Environment);

            try
            {
               await ApiManager.AuthenticateRefreshTokenAsync( consumerKeyData, refreshToken);
                s_Log.Debug($"{methodName} exit");
                return SelnoRixApiHelperResult.NoErrors;
            }
            catch (ApiResponseException e)
            {
                // Any of these codes means the stored token can no longer be used, so the caller
                // is told the refresh token is wrong rather than given a general error.
                switch (e.ErrorCode)
                {
                    case OAuthTwoErrorCode.PhoneNotRegistered:
                    case OAuthTwoErrorCode.InvalidGrant:
                    case OAuthTwoErrorCode.InvalidRequest:
                        return SelnoRixApiHelperResult.RefreshTokenWrong;
                    default:
                        return SelnoRixApiHelperResult.GeneralError;
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("AuthenticateRefreshToken received {0} exception {1}", ex);

                if (!HasInternetAccess())
                {
                    return SelnoRixApiHelperResult.ErrorConnecting;
                }

                return SelnoRixApiHelperResult.GeneralError;
            }
        }

        private bool HasInternetAccess()
        {
            // Only full internet access counts. Local or constrained network access is reported as
            // no access.
            return Microsoft.Maui.Networking.NetworkAccess.Internet == Connectivity.NetworkAccess;
        }
        

        /// <summary>
        /// Send an updated position for this mobile device.
        /// From SelnoRix docs:
        ///     If the pair already exists, then no action is taken. Effectively, the token is "seen" or "heartbeat". If they do not exist then the new record is created. The endpoint can safely be used as a registration mechanism.
        ///     Because this service is a pseudo login process, there are no "Login 1" versus "Login 2" processes used.
        ///     Using the mobile registration information above, and the token obtained from the OAuth 2 authorization provider, that server then sends a POST request to the EWP Api:
        ///        POST /api/Security/MobileRegistrationStatus HTTP/1.1
        ///				Authorization: Bearer &lt;access-token&gt;
        ///				Content-Type: application/json
        ///     Headers:
        ///				Authorization	    Bearer &lt;access-token&gt;
        ///				Content-Type	    application/json
        ///				Credentials: include
        ///	     Responsebody:
        ///		{
        ///			"Id":"xxxx",
        ///			"Name":"LanvoTro App",
        ///			"DeviceModel":"SamsungTablet",
        ///			"DeviceManufacturer":"Samsung Corporation",
        ///			"DeviceVersion":"Android 6.x Tablet",
        ///			"MobileVersion":"3.4.1",
        ///			"LastSeen":"/Date(1530049449437-0500)/"
        ///		}
        /// If the server reports the device as not registered, the device is registered again.
        /// </summary>
        /// <param name="location">SelnoRixLocation.</param>
        /// <returns>
        /// Whether heartbeat was sent and server received it.
        /// </returns>
        public async Task<SelnoRixApiHelperResult> SendHeartbeat(SelnoRixLocation location)
        {
            s_Log.Debug("SendHeartbeat entry");

            Guard.IsNotNull(ApiManager);

            try
            {
                var mbc = BuildHeartbeatContract(location);
                // A threshold of zero is sent with every heartbeat.
                mbc.ActiveDevicesThreshold = TimeSpan.FromSeconds(0);
                var heartbeatResponse = await ApiManager.ExecuteApiRequestAsync<ActiveDevicesResponseContract>(MOBILE_HEARTBEAT_URL, HttpMethod.Post, mbc);

                s_Log.Debug("SendHeartbeat sent, I am still alive");
                return SelnoRixApiHelperResult.NoErrors;
            }
            catch (ApiResponseException e)
            {
                s_Log.Error("SendHeartbeat received ApiResponseException.", e);
                switch (e.ErrorCode)
                {
                    // This case must come before the plain PhoneNotRegistered case below: only a
                    // 412 response triggers re-registration. After re-registering, control falls
                    // through to the final return, so that heartbeat still reports GeneralError
                    // whatever the registration returned.
                    case OAuthTwoErrorCode.PhoneNotRegistered when e.HttpStatusCode == HttpStatusCode.PreconditionFailed:
                        s_Log.InfoFormat("Trying to re-register the device");
                        SelnoRixApiHelperResult rc = await RegisterDevice();
                        s_Log.InfoFormat("Device registration returned {0}", rc.ToString());
                        break;
                    case OAuthTwoErrorCode.InvalidGrant:
                    case OAuthTwoErrorCode.InvalidRequest:
                    // PhoneNotRegistered with any status other than 412 is treated as an
                    // authentication failure.
                    case OAuthTwoErrorCode.PhoneNotRegistered:
                        s_Log.Error("Authentication error when sending heartbeat", e);
                        return SelnoRixApiHelperResult.HeartbeatAuthenticationError;
                    default:
                        return SelnoRixApiHelperResult.GeneralError;
                }
            }
            catch (Exception ex)
            {
                s_Log.Error("SendHeartbeat exception.", ex);
                return SelnoRixApiHelperResult.GeneralError;
            }
            return SelnoRixApiHelperResult.GeneralError;

        }

        /// <summary>
        /// Internal use. This is split out to facilitate mocking.
        /// </summary>
        protected MobileHeartbeatContract BuildHeartbeatContract([CanBeNull] SelnoRixLocation location)
        {
            var mbc = new MobileHeartbeatContract
            {
                Heading = location?.Heading,
                Speed = location?.Speed,
                Position = null,
            };

            // A position is sent only when both coordinates are present. Otherwise Position stays
            // null, and heading and speed are still sent.
            if (location?.Latitude != null && location.Longitude != null)
            {
                // "G17" with the invariant culture gives enough digits to round-trip a double and
                // always uses a dot as the decimal separator. A comma from some cultures would
                // break the point text.
                var longitudeStr = location.Longitude.Value.ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
                var latitudeStr = location.Latitude.Value.ToString("G17", System.Globalization.CultureInfo.InvariantCulture);
                // Longitude comes first, in the order x then y, for example "POINT(-93.5 41.6)".
                mbc.Position = $"POINT({longitudeStr} {latitudeStr})";
            }

            // The device identity fields are copied from the same registration contract that
            // RegisterDevice sends.
            SelnoRixMobileRegistrationContract mrc = m_NativeApp.MobileRegistrationContract;
            mbc.Name = mrc.Name;
            mbc.MobileVersion = mrc.MobileVersion;
            mbc.DeviceManufacturer = mrc.DeviceManufacturer;
            mbc.DeviceModel = mrc.DeviceModel;
            mbc.DeviceVersion = mrc.DeviceVersion;
            return mbc;
        }
        
        private void OnApiRefreshTokenEvent(object o, EventArgs e)
        {
            Settings.RefreshToken = m_ApiManager.BearerToken?.RefreshToken;
        }
        #endregion
    }
}
