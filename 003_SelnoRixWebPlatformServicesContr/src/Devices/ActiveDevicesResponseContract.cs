/*
 * Bundles the currently active displays, mobile devices and cloud users, each as a list of its own
 * heartbeat contract. The response also carries a flag for recent real-time map data, the
 * threshold used for activity, a retirement date, the platform version and the cache setting. With
 * opt-in serialization, only the attributed properties appear, sorted by their Order values.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using System.Collections.Generic;
    using Accounts;
    using Common;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class ActiveDevicesResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "activeDisplays")]
        public List<DisplayHeartbeatContract> ActiveDisplays { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "activeMobileDevices")]
        public List<MobileHeartbeatContract> ActiveMobileDevices { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "activeCloudUsers")]
        public List<UserHeartbeatContract> ActiveCloudUsers { get; set; }
		
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "isThereRecentRealTimeMapData")]
        public bool IsThereRecentRealTimeMapData { get; set; }
        
        /// <summary>
        /// The gaps between Order values (0–3, then 10–12, then 100) group the JSON output and
        /// leave room for new properties without renumbering.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "activeDevicesThreshold")]
        public TimeSpan? ActiveDevicesThreshold { get; set; }

        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "retirementDate")]
        public DateTime? RetirementDate { get; set; }
        
        /// <summary>
        /// DisallowNull makes deserialization fail when selnoRixVersion is sent as an explicit
        /// null.
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.DisallowNull, PropertyName = "selnoRixVersion")]
        public VersionContract SelnoRixVersion { get; set; }
        
        /// <summary>
        /// The JSON name useCache differs from the C# property name, so clients must use useCache.
        /// </summary>
        [JsonProperty(Order = 100, Required = Required.Default, PropertyName = "useCache")]
        public bool UseCachedTelematicsData { get; set; }
    }
}
