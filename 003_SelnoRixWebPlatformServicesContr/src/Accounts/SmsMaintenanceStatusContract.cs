/*
 * Reports an SMS version, whether it is in maintenance, and an optional expiration date.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// No Required is set, so every key is optional. A missing isInMaintenance reads false and a
    /// missing expirationDate reads null.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class SmsMaintenanceStatusContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, PropertyName = "smsVersion")]
        public String SmsVersion { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, PropertyName = "isInMaintenance")]
        public Boolean IsInMaintenance { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, PropertyName = "expirationDate")]
        public DateTime? ExpirationDate { get; set; }
    }
}
