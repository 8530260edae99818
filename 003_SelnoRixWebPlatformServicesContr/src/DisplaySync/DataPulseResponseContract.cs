/*
 * Answers a data pulse request with the operation event id, the instance set id and the list of
 * active file items.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DataPulseResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "opEventId")]
        public Guid OpEventId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "instanceSetId")]
        public Guid InstanceSetId { get; set; }

        /// <summary>
        /// Required.Always means the list must be present and non-null, so no active items has to
        /// be sent as an empty array.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "activeMlfs")]
        public List<MlfFileItemContract> ActiveMlfs { get; set; }
    }
}
