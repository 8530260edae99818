using System.Net.Http;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Error body in the OAuth2 shape: error, error_description and error_uri. The constants below
    /// are the values expected in Error. Only Error is required when deserializing.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class OAuth2ErrorContract : BaseContract
    {
        /// <summary>
        /// Standard OAuth2 error code strings. They must match exactly, in lowercase with
        /// underscores.
        /// </summary>
        public const string INVALID_REQUEST = "invalid_request";

        public const string INVALID_CLIENT = "invalid_client";

        public const string INVALID_GRANT = "invalid_grant";

        public const string UNAUTHORIZED_CLIENT = "unauthorized_client";

        public const string UNSUPPORTED_GRANT_TYPE = "unsupported_grant_type";

        public const string INVALID_SCOPE = "invalid_scope";

        public const string INVALID_TOKEN = "invalid_token";

        /// <summary>
        /// The request requires higher privileges than provided by the access token.
        /// </summary>
        public const string INSUFFICIENT_SCOPE = "insufficient_scope";
        
        /// <summary>
        /// Gets or sets the error code.
        /// </summary>
        /// <value>The error code.</value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "error")]
        public string Error { get; set; }

        /// <summary>
        /// Gets or sets the error message.
        /// </summary>
        /// <value>The error message.</value>
        [JsonProperty(
            Order = 1,
            Required = Required.Default,
            PropertyName = "error_description")]
        public string ErrorDescription { get; set; }

        /// <summary>
        /// Gets or sets the error URI.
        /// </summary>
        /// <value>The error URI.</value>
        [JsonProperty(
            Order = 2,
            Required = Required.Default,
            PropertyName = "error_uri")]
        public string ErrorUri { get; set; }
    }
}
