/*
 * Carries four optional lists in one JSON object: display heartbeats, data pulse file groups,
 * mobile device heartbeats and cloud user heartbeats. Opt-in serialization writes only these four
 * marked properties, in the order 0 to 3.
 */
using SelnoRix.WebPlatform.Services.Contracts.Accounts;
using SelnoRix.WebPlatform.Services.Contracts.Devices;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ActiveDisplaysOperationContract : BaseContract
    {
        /// <summary>
        /// Ignore leaves a null list out of the output, but an empty list is still written as [].
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore, PropertyName = "activeDisplays")]
        public List<DisplayHeartbeatContract> ActiveDisplays { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore, PropertyName = "activeDataPulses")]
        public List<MlfFileGroupContract> ActiveDataPulses { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore, PropertyName = "activeMobileDevices")]
        public List<MobileHeartbeatContract> ActiveMobileDevices { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, DefaultValueHandling = DefaultValueHandling.Ignore, PropertyName = "activeCloudUsers")]
        public List<UserHeartbeatContract> ActiveCloudUsers { get; set; }
    }
}
