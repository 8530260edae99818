/*
 * Models an OAuth 2.0 token response using the standard snake_case keys, deriving from
 * BaseStandardContract. The access token, token type and expiry must be present and non-null when
 * read, so a response lacking any of them throws. The refresh token, scope and id token are
 * optional, and each is left out of the written JSON when null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class OAuth2ResponseContract : BaseStandardContract, IOAuth2ResponseContract
    {
        public OAuth2ResponseContract()
        {
            
        }

        /// <summary>
        /// The base constructor receives the argument first. The six token members are then copied
        /// only when the argument's runtime type is OAuth2ResponseContract or a subclass; otherwise
        /// they keep their defaults. A null argument makes the cast null, so no token member is
        /// copied.
        /// </summary>
        public OAuth2ResponseContract(BaseStandardContract baseStandardContract)
            : base(baseStandardContract)
        {
            var theContract = baseStandardContract as OAuth2ResponseContract;

            if (theContract != null)
            {
                AccessToken = theContract.AccessToken;
                TokenType = theContract.TokenType;
                TokenExpirationTimeInSeconds = theContract.TokenExpirationTimeInSeconds;
                RefreshToken = theContract.RefreshToken;
                Scope = theContract.Scope;
                IdToken = theContract.IdToken;
            }
        }

        [JsonProperty(PropertyName = "access_token", Required = Required.Always, Order = 0)]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "token_type", Required = Required.Always, Order = 1)]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "expires_in", Required = Required.Always, Order = 2)]
        public int TokenExpirationTimeInSeconds { get; set; }

        [JsonProperty(PropertyName = "refresh_token", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 3)]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "scope", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 4)]
        public string Scope { get; set; }

        [JsonProperty(PropertyName = "id_token", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 5)]
        public string IdToken { get; set; }
    }
}
