/*
 * Holds the OAuth 2.0 form field names, one grant value and the token endpoint path, which has the
 * same value as the token path in ApiConstants.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Security-related constants.
    /// </summary>
    public static class SecurityConstants
    {
        /// <summary>
        /// OAuth 2.0 parameter names (RFC:6749)
        /// </summary>
        public const string OAUTH_GRANT_TYPE = "grant_type";
        public const string OAUTH_CLIENT_ID = "client_id";
        public const string OAUTH_CLIENT_SECRET = "client_secret";
        /// <summary>
        /// A value for the grant_type field rather than a field name, selecting the client
        /// credentials grant.
        /// </summary>
        public const string OAUTH_GRANT_CLIENT_CREDENTIALS = "client_credentials";
        public const string OAUTH_USER_NAME = "username";
        public const string OAUTH_PASSWORD = "password";
        public const string OAUTH_SCOPE = "scope";
        public const string OAUTH_REFRESH_TOKEN = "refresh_token";
        public const string OAUTH_CODE = "code";
        public const string OAUTH_REDIRECT_URI = "redirect_uri";

        /// <summary>
        /// OAuth END POINT
        /// </summary>
        public const string OAUTH_END_POINT = "api/oauth2/token";
    }
}
