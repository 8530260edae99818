/*
 * Returns the outcome of a registration, including license and terms-of-use state, to a client.
 * Deserialization enforces presence rules per member. The two flags and the expiration date must
 * be present and non-null. The retirement date and both lists must appear but may be null. The
 * rest are optional. Derived responses add members with higher Order values, so those members are
 * ordered after these.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using System.Collections.Generic;
    using SelnoRix.WebPlatform.Services.Contracts.Licenses;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class RegistrationResponseContract : BaseContract
    {
        [JsonProperty(PropertyName = "schemaVersion", Required = Required.Default, Order = 0)]
        public int SchemaVersion { get; set; }

        [JsonProperty(PropertyName = "isRegistered", Required = Required.Always, Order = 1)]
        public bool IsRegistered { get; set; }

        [JsonProperty(PropertyName = "isTermsOfUseAccepted", Required = Required.Always, Order = 2)]
        public bool IsTermsOfUseAccepted { get; set; }

        /// <summary>
        /// A missing or null expirationDate makes deserialization fail, because this DateTime has
        /// no null form.
        /// </summary>
        [JsonProperty(PropertyName = "expirationDate", Required = Required.Always, Order = 3)]
        public DateTime ExpirationDate { get; set; }

        [JsonProperty(PropertyName = "retirementDate", Required = Required.AllowNull, Order = 4)]
        public DateTime? RetirementDate { get; set; }

        [JsonProperty(PropertyName = "licenses", Required = Required.AllowNull, Order = 5)]
        public List<LicenseContract> Licenses { get; set; }

        [JsonProperty(PropertyName = "supportedHubNames", Required = Required.AllowNull, Order = 6)]
        public List<string> SupportedHubNames { get; set; }

        [JsonProperty(PropertyName = "consumerName", Required = Required.Default, Order = 7)]
        public string ConsumerName { get; set; }

        [JsonProperty(PropertyName = "consumerVersion", Required = Required.Default, Order = 8)]
        public string ConsumerVersion { get; set; }

        /// <summary>
        /// When this value is null, the key is left out of the written JSON instead of being
        /// emitted as null.
        /// </summary>
        [JsonProperty(PropertyName = "bingMapsApiKey", Required = Required.Default, NullValueHandling = NullValueHandling.Ignore, Order = 9)]
        public string BingMapsApiKey { get; set; }

        [JsonProperty(PropertyName = "selnoRixVersion", Required = Required.Default, Order = 10)]
        public string SelnoRixVersion { get; set; }
    }
}
