using SelnoRix.WebPlatform.Services.Contracts.Accounts;

using BrateRel.Shared.Core;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Authorization request fields use OAuth2 query names such as response_type, client_id and
    /// redirect_uri. None of them is marked required, so any subset deserializes.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class OAuth2AuthorizeContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the response type.
        /// The authorization server supports authorization code only, so this value SHALL be set to 'code'.
        /// </summary>
        /// <value>
        /// The response type.
        /// </value>
        [JsonProperty(PropertyName = "response_type" )]
        public string ResponseType { get; set; }

        /// <summary>
        /// Gets or sets the public key.
        /// This value is OPTIONAL if the client doesn't have a public or private key value.
        /// This value is used by the Authorization Server to identify the application (client) applying
        /// for authorization (access tokens).
        /// </summary>
        /// <value>
        /// The public key or client identifier.
        /// </value>
        [JsonProperty(PropertyName= "client_id" )]
        public string PublicAccessKey { get; set; }
        
        /// <summary>
        /// Gets or sets the redirection URL.
        /// This is an OPTIONAL attribute. If this property is NOT set then the 'default' redirection URL is used for the client.
        /// This 'default' must match one of the values stored for the client (Client URI OR Redirect URI).
        /// The 'default' will be the first non-zero, non-null value found in the Client URI then the Redirect URI.
        /// </summary>
        /// <value>
        /// The redirection URL.
        /// </value>
        [JsonProperty(PropertyName = "redirect_uri" )]
        public string RedirectionUrl { get; set; }

        /// <summary>
        /// Gets or sets the scope.
        /// This value is ignored by the Authorization Server, but it is stored for logging purposes only.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        [JsonProperty(PropertyName= "scope" )]
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets the nonce.
        /// </summary>
        /// <value>
        /// The nonce.
        /// </value>
        [JsonProperty(PropertyName= "nonce")]
        public string Nonce { get; set; }

        /// <summary>
        /// Opaque value passed through by name.
        /// </summary>
        [JsonProperty(PropertyName= "state" )]
        public string State { get; set; }

        /// <summary>
        /// Optional prompt value. It is a plain string with no validation here.
        /// </summary>
        [JsonProperty(
            PropertyName = "prompt")]
        public string Prompt { get; set; }

        /// <summary>
        /// A non-nullable int, so an omitted max_age reads as 0. It is also emitted as "0" by
        /// ToNameValuePairs, which makes it indistinguishable from an explicit zero.
        /// </summary>
        [JsonProperty(
            PropertyName = "max_age")]
        public int MaxAuthenticationAge { get; set; }
    }
}
