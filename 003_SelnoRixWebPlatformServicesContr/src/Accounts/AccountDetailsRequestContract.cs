/*
 * Carries a request for account details: the request id, the account's unique id and type, user
 * and owner identity strings, optional other-user fields, a nonce, and a flag asking for licenses.
 * Every key is optional to Json.NET, so a payload with any subset of keys deserializes, and
 * IsValid is the completeness check. Several C# names differ from their keys: SecureUserName is
 * "userName", SecureOwnerEmail is "ownerEmail", SecureOtherUserName is "otherUserName" and
 * SecureOtherEmail is "otherEmail".
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// IsValid needs both GUIDs to be non-empty and the user name, owner email, nonce and account
    /// type to be non-blank. The other-user fields and ReturnLicenses are not checked. A request
    /// that is complete except for a nonce of " " is invalid.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AccountDetailsRequestContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "requestId")]
        public Guid RequestId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "accountUniqueId")]
        public Guid AccountUniqueId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "accountType")]
        public String AccountType { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "userName")]
        public String SecureUserName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "ownerEmail")]
        public String SecureOwnerEmail { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "returnLicenses")]
        public Boolean ReturnLicenses { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "otherUserName")]
        public String SecureOtherUserName { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "otherEmail")]
        public String SecureOtherEmail { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "nonce")]
        public String Nonce { get; set; }

        /// <summary>
        /// </summary>
        [JsonIgnore]
        public Boolean IsValid => !RequestId.Equals(Guid.Empty) &&
                                  !AccountUniqueId.Equals(Guid.Empty) &&
                                  !String.IsNullOrWhiteSpace(SecureUserName) &&
                                  !String.IsNullOrWhiteSpace(SecureOwnerEmail) &&
                                  !String.IsNullOrWhiteSpace(Nonce) &&
                                  !String.IsNullOrWhiteSpace(AccountType);
    }
}
