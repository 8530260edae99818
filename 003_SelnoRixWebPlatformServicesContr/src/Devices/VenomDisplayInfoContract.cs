/*
 * Identifies a display by name, serial number, product id, firmware version and universal
 * identifier.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptOut)]
    public class VenomDisplayInfoContract : BaseContract
    {
        /// <summary>
        /// displayName is the only property that may be sent as null; the others use DisallowNull.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(Order = 1, Required = Required.DisallowNull, PropertyName = "serialNumber")]
        public string SerialNumber { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "productId")]
        public string ProductId { get; set; }

        [JsonProperty(Order = 3, Required = Required.DisallowNull, PropertyName = "firmwareVersion")]
        public string FirmwareVersion { get; set; }

        /// <summary>
        /// Because this is a non-nullable Guid, an absent universalIdentifier deserializes as
        /// Guid.Empty.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.DisallowNull, PropertyName = "universalIdentifier")]
        public Guid UniversalIdentifier { get; set; }
    }
}
