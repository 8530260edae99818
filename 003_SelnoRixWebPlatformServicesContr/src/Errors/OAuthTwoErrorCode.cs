using SelnoRix.WebPlatform.Services.Contracts.Converters;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Errors
{
    /// <summary>
    /// OAuth 2.0 Error codes (Section 4.1.2.1)
    /// </summary>
    [JsonConverter(typeof(OAuthTwoErrorCodeConverter))]
    public enum OAuthTwoErrorCode
    {

        /// <summary>
        /// No error
        /// </summary>
        None = 0,

        /// <summary>
        /// Value "invalid_request" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        InvalidRequest = 1,

        /// <summary>
        /// Value "invalid_client" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        InvalidClient = 2,

        /// <summary>
        /// Value "invalid_grant" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        InvalidGrant = 3,

        /// <summary>
        /// Value "unauthorized_client" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        UnauthorizedClient = 4,

        /// <summary>
        /// Value "unsupported_grant_type" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        UnsupportedGrantType = 5,

        /// <summary>
        /// Value "invalid_scope" as defined in: http://tools.ietf.org/html/rfc6749#section-5.2
        /// </summary>
        InvalidScope = 6,

        /// <summary>
        /// Value "invalid_token" as defined in: http://tools.ietf.org/html/rfc6750#section-3.1
        /// </summary>
        InvalidToken = 7,

        /// <summary>
        /// Value "insufficient_scope" as defined in: http://tools.ietf.org/html/rfc6750#section-3.1
        /// </summary>
        InsufficientScope = 8,

        /// <summary>
        /// The platform's own: the device is not registered for mobile heartbeats.
        /// </summary>
        PhoneNotRegistered = 9,

        /// <summary>
        /// The platform's own: the bearer token is missing, expired or not accepted, so a new one
        /// is needed.
        /// </summary>
        AAuthTokenRequired = 10
    }
}
