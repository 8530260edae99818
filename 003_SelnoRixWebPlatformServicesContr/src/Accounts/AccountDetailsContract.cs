/*
 * Bundles an account's billing record, its domains, its user and addresses, optional second-user
 * data and linked licenses into one JSON payload. AccountId is read through BillingAccount rather
 * than stored. Empty gives a minimal instance whose required members are filled. ToString swaps
 * both users' web-service passwords for a mask, takes the base text, then puts the original values
 * back, so the text carries no password and the objects end up as they were.
 */
using System;
using System.Collections.Generic;
using SelnoRix.WebPlatform.Services.Contracts.Common;
using SelnoRix.WebPlatform.Services.Contracts.Licenses;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// The billingAccount, accountDomains and user properties are Required.Always, so Json.NET
    /// rejects a payload that omits any of them or sets it to null. The address keys must be
    /// present but may be null, and the rest are optional.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AccountDetailsContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonIgnore]
        public int AccountId => BillingAccount?.AccountId ?? 0;

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "billingAccount")]
        public AccountContract BillingAccount { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "accountDomains")]
        public List<AccountDomainContract> AccountDomains { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "user")]
        public UserContract User { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.AllowNull, PropertyName = "billingAddress")]
        public AddressContract BillingAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.AllowNull, PropertyName = "shippingAddress")]
        public AddressContract ShippingAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "userAddress")]
        public AddressContract UserAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "requestId")]
        public Guid RequestId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "otherUser")]
        public UserContract OtherUser { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.Default, PropertyName = "otherUserAddress")]
        public AddressContract OtherUserAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 13, Required = Required.Default, PropertyName = "otherUserPermission")]
        public String OtherUserPermission { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 20, Required = Required.Default, PropertyName = "licenses")]
        public List<LinkedLicenseContract> Licenses { get; set; }

        /// <summary>
        /// Fills exactly the three Always members, so the result can be serialized. The domain list
        /// is empty rather than null, and AccountId reads 0.
        /// </summary>
        public static AccountDetailsContract Empty => new AccountDetailsContract
                                                      {
                                                          BillingAccount = AccountContract.Empty,
                                                          AccountDomains = new List<AccountDomainContract>(0),
                                                          User = UserContract.Empty
                                                      };

        /// <summary>
        /// </summary>
        /// <returns></returns>
        public override String ToString()
        {
            // Modify for logging
            String existingPassword = null;
            // Only users that exist are masked; a null User or OtherUser is skipped here and again
            // when restoring.
            if (User != null)
            {
                // Save the user password, and obscure it for logging
                existingPassword = User.WebServicePassword;
                // A blank password becomes an empty string and any other becomes "****", so the
                // text shows whether a password is set but not its length. For example, "abc" and
                // "longer1" both print as "****", while "  " prints as empty.
                User.WebServicePassword = String.IsNullOrWhiteSpace(existingPassword) ? String.Empty : "****";
            }

            // Save the other user password
            String otherExistingPassword = null;
            if (OtherUser != null)
            {
                // The same save-and-mask pattern for the second user, kept in its own variable so
                // each user is restored separately.
                otherExistingPassword = OtherUser.WebServicePassword;
                OtherUser.WebServicePassword = String.IsNullOrWhiteSpace(otherExistingPassword) ? String.Empty : "****";
            }

            // Call the base to log
            var returnValue = base.ToString();

            // Restore the existing password if replaced
            if (User != null) User.WebServicePassword = existingPassword;
            // A null original password is restored as null as well.
            // Restoring runs only after base.ToString, and an exception there leaves both
            // passwords masked.
            if (OtherUser != null) OtherUser.WebServicePassword = otherExistingPassword;
            return returnValue;
        }
    }
}
