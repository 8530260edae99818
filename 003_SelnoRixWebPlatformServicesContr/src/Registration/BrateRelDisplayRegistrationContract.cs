/*
 * Describes a display being registered through five optional string members, written in the order
 * their Order values give. Any key left out of the incoming JSON stays null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class BrateRelDisplayRegistrationContract : BaseContract
    {
        [JsonProperty(PropertyName = "displayName", Required = Required.Default, Order = 0)]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "serialNumber", Required = Required.Default, Order = 1)]
        public string SerialNumber { get; set; }

        [JsonProperty(PropertyName = "productId", Required = Required.Default, Order = 2)]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "firmwareVersion", Required = Required.Default, Order = 3)]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// The deregistration contract types this identifier as a Guid, but here it is a string, so
        /// no Guid format check happens when it is read.
        /// </summary>
        [JsonProperty(PropertyName = "universalIdentifier", Required = Required.Default, Order = 4)]
        public string UniversalIdentifier { get; set; }
    }
}
