/*
 * Groups the active log files for one op event and one instance set, together with an integer
 * operation value.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class MlfFileGroupContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "opEventId")]
        public Guid OpEventId { get; set; }

        [JsonProperty(Order = 1, Required = Required.DisallowNull, PropertyName = "instanceSetId")]
        public Guid InstanceSetId { get; set; }

        /// <summary>
        /// Operation is an int here, while the heartbeat and status contracts carry operation as a
        /// string.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "operation")]
        public int Operation { get; set; }

        /// <summary>
        /// DisallowNull rejects a null list but still accepts an empty one.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.DisallowNull, PropertyName = "activeMlfs")]
        public List<MlfFileItemContract> ActiveMlfs { get; set; }
    }
}
