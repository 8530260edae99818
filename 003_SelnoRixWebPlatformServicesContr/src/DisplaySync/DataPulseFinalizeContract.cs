/*
 * Closes a data pulse transfer for one file id by stating its total logical packet count and total
 * length; all three fields must be present and non-null when deserialized.
 */
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DataPulseFinalizeContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "mlfId")]
        public Guid MlfId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "totalLogicalPackets")]
        public ulong TotalLogicalPackets { get; set; }

        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "totalLength")]
        public ulong TotalLength { get; set; }
    }
}
