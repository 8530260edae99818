/*
 * Abstract base holding the heartbeat fields that the display and mobile heartbeat contracts
 * inherit: device id, name, heading, speed, position text and the last authenticated user's
 * display name.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public abstract class BaseHeartbeatContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "deviceId")]
        public int DeviceId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Heading and speed are nullable, so a heartbeat can report no value instead of a
        /// misleading zero.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "heading")]
        public double? Heading { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "speed")]
        public double? Speed { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "position")]
        public string Position { get; set; }
	    
        /// <summary>
        /// Order 9 keeps the base fields ahead of the subclass properties, which start at 100 in
        /// the JSON output.
        /// </summary>
        [JsonProperty(Order = 9, Required = Required.Default, PropertyName = "lastAuthenticatedUserDisplayName")]
        public string LastAuthenticatedUserDisplayName { get; set; }
    }
}
