using System;

using SelnoRix.WebPlatform.Services.Contracts.Accounts;

using BrateRel.Shared.Core;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    /// <summary>
    /// Carries an authorization code. The code is tagged as a secure property and is masked in
    /// ToString. No Order or Required is given, so the serializer uses its defaults.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AuthorizationCodeContract : BaseContract,
        ISecurePropertyContract
    {
        /// <summary>
        /// Gets or sets the authorization code.
        /// </summary>
        /// <value>
        /// The authorization code.
        /// </value>
        [SecureContractProperty]
        [JsonProperty(
            PropertyName = "authorization_code")]
        public string AuthorizationCode { get; set; }
        
        /// <summary>
        /// Gets or sets the request identifier.
        /// </summary>
        /// <value>
        /// The request identifier.
        /// </value>
        [JsonProperty(
            PropertyName = "requestId")]
        public Guid RequestId { get; set; }

        /// <summary>
        /// Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // The code is hidden for the duration of the base JSON dump and then restored. The
            // instance is mutated in the meantime, so it must not be read concurrently during this
            // call.
            var authorizationCode = AuthorizationCode;
            AuthorizationCode = "********";
            var returnValue = base.ToString();
            AuthorizationCode = authorizationCode;
            return returnValue;
        }
    }
}
