/*
 * Defines the JSON shape of one account record for Json.NET, written under camel-case keys in the
 * given Order. Ids, both dates and the e-mail preference flag must be present when read; name,
 * e-mail and phone keys must be present but may hold null; unique id, dealer id and account type
 * may be left out.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// With opt-in serialization, any property added without a JsonProperty attribute is neither
    /// written nor read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AccountContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "accountId")]
        public int AccountId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.AllowNull, PropertyName = "name")]
        public String Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "dateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.AllowNull, PropertyName = "emailAddress")]
        public String EmailAddress { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.AllowNull, PropertyName = "phoneNumber")]
        public String PhoneNumber { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.Always, PropertyName = "receiveBrateRelProductEmailMessages")]
        public Boolean ReceiveBrateRelProductEmailMessages { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 8, Required = Required.Default, PropertyName = "dealerId")]
        public String DealerId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 9, Required = Required.Default, PropertyName = "accountType")]
        public String AccountType { get; set; }

        /// <summary>
        /// Each read builds a new instance, so callers never share one, and the two UtcNow calls
        /// are separate and may differ by a few ticks. The id is 0 and the account type is the text
        /// "Unknown". Every other member keeps its default: null strings, false, and Guid.Empty.
        /// </summary>
        public static AccountContract Empty => new AccountContract {AccountId = 0, AccountType = "Unknown", DateCreated = DateTime.UtcNow, DateModified = DateTime.UtcNow};
    }
}
