using BrateRel.Shared.Core;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Contract for sending and receiving OAuth2 requests.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class OAuth2RequestContract
        : BaseContract,
            ISecurePropertyContract
    {
        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        [ExcludeFromSwagger]
        [JsonProperty(
            Order = 0,
            Required = Required.Default,
            PropertyName = "username"
        )]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [ExcludeFromSwagger]
        [SecureContractProperty]
        [JsonProperty(
            Order = 1,
            Required = Required.Default,
            PropertyName = "password"
        )]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the type of the grant.
        /// </summary>
        /// <value>
        /// The type of the grant.
        /// </value>
        [JsonProperty(
            Order = 2,
            Required = Required.Default,
            PropertyName = "grant_type"
        )]
        public string GrantType { get; set; }

        /// <summary>
        /// Gets or sets the scope.
        /// </summary>
        /// <value>
        /// The scope.
        /// </value>
        [ExcludeFromSwagger]
        [JsonProperty(
            Order = 3,
            Required = Required.AllowNull,
            PropertyName = "scope"
        )]
        public string Scope { get; set; }

        /// <summary>
        /// Gets or sets the refresh key.
        /// </summary>
        /// <value>
        /// The refresh key.
        /// </value>
        [JsonProperty(
            Order = 4,
            Required = Required.AllowNull,
            PropertyName = "refresh_token"
        )]
        public string RefreshKey { get; set; }

        /// <summary>
        /// Gets or sets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        [JsonProperty(
            Order = 5,
            Required = Required.Default,
            PropertyName = "code"
        )]
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the redirect URI.
        /// </summary>
        /// <value>
        /// The redirect URI.
        /// </value>
        [JsonProperty(
            Order = 6,
            Required = Required.Default
        , PropertyName = "redirect_uri"
        )]
        public string RedirectionUrl { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The password is masked in the base JSON dump and then restored. The instance is
            // briefly mutated, so concurrent access during logging could observe "********".
            var securePassword = Password;
            Password = "********";
            var returnValue = base.ToString();
            Password = securePassword;
            return returnValue;
        }
    }
}
