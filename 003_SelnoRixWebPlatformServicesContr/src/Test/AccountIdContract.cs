/*
 * Holds an account's integer identifier and Guid as an opt-in JSON contract, built either empty or
 * by copying both identifiers from an AccountContract.
 */
using System;

using SelnoRix.WebPlatform.Services.Contracts.Accounts;

using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <seealso cref="BaseContract" />
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AccountIdContract : BaseContract
    {
        public AccountIdContract()
        {
        }

        public AccountIdContract(AccountContract other)
        {
            // A null source returns early rather than throwing, leaving AccountId at zero and
            // UniqueId at Guid.Empty.
            if (other == null)
            {
                return;
            }
            AccountId = other.AccountId;
            UniqueId = other.UniqueId;
        }
        
        /// <summary>
        /// Gets or sets the Selnorix account identifier.
        /// </summary>
        /// <value>
        /// The account identifier.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "accountId")]
        public int AccountId { get; set; }

        /// <summary>
        /// Required.Default lets JSON lacking uniqueId still deserialize, leaving Guid.Empty, while
        /// a missing accountId fails under Required.Always.
        /// </summary>
        [JsonProperty(
            Order = 1,
            Required = Required.Default,
            PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }
    }
}
