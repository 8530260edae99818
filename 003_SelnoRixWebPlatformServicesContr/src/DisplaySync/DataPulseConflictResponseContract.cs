/*
 * Describes a data pulse conflict reply: the file, the operation event and the instance set it
 * concerns, plus the ids of the packets still missing.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DataPulseConflictResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "mlfId")]
        public Guid MlfId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "opEventId")]
        public Guid OpEventId { get; set; }

        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "instanceSetId")]
        public Guid InstanceSetId { get; set; }

        /// <summary>
        /// Required.Always makes deserialization fail when missingPackets is absent or null, so a
        /// reply with nothing missing has to send an empty array.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "missingPackets")]
        public List<ulong> MissingPacketIds { get; set; }
    }
}
