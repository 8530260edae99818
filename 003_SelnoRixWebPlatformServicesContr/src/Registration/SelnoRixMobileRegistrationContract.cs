/*
 * Describes a mobile client being registered: a name, a Guid identifier, and several device and
 * version strings. All members are optional, so missing keys leave null strings and a Guid.Empty
 * identifier.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SelnoRixMobileRegistrationContract : BaseContract
    {
        [JsonProperty(PropertyName = "name", Required = Required.Default, Order = 0)]
        public string Name { get; set; }

        /// <summary>
        /// This is a non-nullable Guid, so a client that omits the key cannot be told apart from
        /// one that sends the empty Guid.
        /// </summary>
        [JsonProperty(PropertyName = "uniqueId", Required = Required.Default, Order = 1)]
        public Guid UniqueId { get; set; }

        [JsonProperty(PropertyName = "mobileVersion", Required = Required.Default, Order = 2)]
        public string MobileVersion { get; set; }

        [JsonProperty(PropertyName = "deviceManufacturer", Required = Required.Default, Order = 3)]
        public string DeviceManufacturer { get; set; }

        [JsonProperty(PropertyName = "deviceVersion", Required = Required.Default, Order = 4)]
        public string DeviceVersion { get; set; }

        [JsonProperty(PropertyName = "deviceModel", Required = Required.Default, Order = 5)]
        public string DeviceModel { get; set; }
    }
}
