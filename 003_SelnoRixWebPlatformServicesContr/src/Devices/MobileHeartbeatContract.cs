/*
 * Describes one mobile device's heartbeat. It adds to the base fields the device's unique id, app
 * version, manufacturer, OS version, model, operation and last heartbeat time. It also carries an
 * activity threshold and a cache flag. DevicePresentationName picks a label from the name or the
 * hardware details and is not serialized.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class MobileHeartbeatContract : BaseHeartbeatContract
    {
        /// <summary>
        /// UniqueId is a non-nullable Guid with Required.Default, so an absent uniqueId
        /// deserializes as Guid.Empty.
        /// </summary>
        [JsonProperty(Order = 100, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [JsonProperty(Order = 101, Required = Required.Default, PropertyName = "mobileVersion")]
        public string MobileVersion { get; set; }

        [JsonProperty(Order = 102, Required = Required.Default, PropertyName = "deviceManufacturer")]
        public string DeviceManufacturer { get; set; }

        [JsonProperty(Order = 103, Required = Required.Default, PropertyName = "deviceVersion")]
        public string DeviceVersion { get; set; }

        [JsonProperty(Order = 104, Required = Required.Default, PropertyName = "deviceModel")]
        public string DeviceModel { get; set; }

        [JsonProperty(Order = 105, Required = Required.Default, PropertyName = "operation")]
        public string Operation { get; set; }
		
        [JsonProperty(Order = 110, Required = Required.Default, PropertyName = "lastHeartbeat")]
        public DateTime? LastHeartbeat { get; set; }
        
        /// <summary>
        /// The high Order values place the threshold and the cache flag after all the
        /// device-description properties.
        /// </summary>
        [JsonProperty(Order = 200, Required = Required.Default, PropertyName = "activeDevicesThreshold")]
        public TimeSpan? ActiveDevicesThreshold { get; set; }

        /// <summary>
        /// The flag is nullable here, unlike the plain bool with the same JSON name on
        /// ActiveDevicesResponseContract, so "not sent" can be told apart from false.
        /// </summary>
        [JsonProperty(Order = 201, Required = Required.Default, PropertyName = "useCache")]
        public bool? UseCachedTelematicsData { get; set; }

        [JsonIgnore]
        public string DevicePresentationName
        {
            get
            {
                // A non-blank Name always takes priority over the hardware details.
                if (!string.IsNullOrWhiteSpace(Name))
                    return Name;

                // Both manufacturer and model must be present; if either is blank, the result is
                // null.
                if (string.IsNullOrWhiteSpace(DeviceManufacturer) ||
                    string.IsNullOrWhiteSpace(DeviceModel))
                    return null;

                // For example, manufacturer "Acme" and model "X1" give "Acme (X1)".
                return $"{DeviceManufacturer} ({DeviceModel})";
            }
        }
    }
}
