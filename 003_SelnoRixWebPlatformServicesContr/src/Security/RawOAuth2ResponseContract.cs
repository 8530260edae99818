/*
 * Reads the same token response keys as OAuth2ResponseContract, but every member is optional, so a
 * payload missing any key still deserializes. A missing expires_in reads as 0, and missing strings
 * read as null. It derives from BaseContract rather than BaseStandardContract.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class RawOAuth2ResponseContract : BaseContract, IOAuth2ResponseContract
    {
        public RawOAuth2ResponseContract()
        {
            
        }

        /// <summary>
        /// Unlike OAuth2ResponseContract, this constructor does not pass its argument to a base
        /// constructor. The six members are copied only when the argument is a
        /// RawOAuth2ResponseContract. For any other type, or for null, they keep their default
        /// values.
        /// </summary>
        public RawOAuth2ResponseContract(BaseContract rawContract)
        {
            var theContract = rawContract as RawOAuth2ResponseContract;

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

        [JsonProperty(PropertyName = "access_token", Required = Required.Default, Order = 0)]
        public string AccessToken { get; set; }

        [JsonProperty(PropertyName = "token_type", Required = Required.Default, Order = 1)]
        public string TokenType { get; set; }

        [JsonProperty(PropertyName = "expires_in", Required = Required.Default, Order = 2)]
        public int TokenExpirationTimeInSeconds { get; set; }

        [JsonProperty(PropertyName = "refresh_token", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 3)]
        public string RefreshToken { get; set; }

        [JsonProperty(PropertyName = "scope", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 4)]
        public string Scope { get; set; }

        [JsonProperty(PropertyName = "id_token", NullValueHandling = NullValueHandling.Ignore, Required = Required.Default, Order = 5)]
        public string IdToken { get; set; }
    }
}
