using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Sign-in check request. Every field is Required.Default, so deserialization accepts partial
    /// payloads. Completeness is enforced only through IsValid, which requires a non-empty
    /// RequestId plus a non-blank user name, password and nonce. IsValid is excluded from JSON.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AuthenticateCheckRequestContract : BaseContract
    {
        /// <summary>
        /// Gets a value indicating whether this instance is valid.
        /// </summary>
        /// <value><c>true</c> if this instance is valid; otherwise, <c>false</c>.</value>
        [JsonIgnore]
        public bool IsValid => !RequestId.Equals(Guid.Empty) && !string.IsNullOrWhiteSpace(SecureUserName) &&
                               !string.IsNullOrWhiteSpace(SecurePassword) && !string.IsNullOrWhiteSpace(Nonce);

        /// <summary>
        /// Gets or sets the request identifier.
        /// </summary>
        /// <value>The request identifier.</value>
        [JsonProperty(
            Order = 0,
            Required = Required.Default,
            PropertyName = "requestId")]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Gets or sets the secure name of the user.
        /// </summary>
        /// <value>The secure name of the user.</value>
        [JsonProperty(
            Order = 1,
            Required = Required.Default,
            PropertyName = "userName")]
        public string SecureUserName { get; set; }

        /// <summary>
        /// Gets or sets the secure password.
        /// </summary>
        /// <value>The secure password.</value>
        [JsonProperty(
            Order = 2,
            Required = Required.Default,
            PropertyName = "password")]
        public string SecurePassword { get; set; }

        /// <summary>
        /// Gets or sets the nonce.
        /// </summary>
        /// <value>The nonce.</value>
        [JsonProperty(
            Order = 3,
            Required = Required.Default,
            PropertyName = "nonce")]
        public string Nonce { get; set; }
    }
}
