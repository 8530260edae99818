/*
 * Describes one domain row of an account as JSON, linking it to its account through AccountId and
 * to another domain through ParentDomainId.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// The three ids and both dates are Required.Always, so a payload missing any of them fails to
    /// deserialize. The name key must be present but may be null. A missing uniqueId leaves
    /// Guid.Empty, and only attributed properties take part in JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AccountDomainContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "accountDomainId")]
        public int AccountDomainId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "accountId")]
        public int AccountId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.AllowNull, PropertyName = "name")]
        public String Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "parentDomainId")]
        public int ParentDomainId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Always, PropertyName = "dateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }
    }
}
