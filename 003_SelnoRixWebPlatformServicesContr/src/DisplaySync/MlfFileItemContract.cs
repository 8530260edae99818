/*
 * Describes one log file held by a display: its id, the display's serial number, the highest
 * logical packet id, its last update time, its length and whether it is finalized. All properties
 * reject explicit nulls.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class MlfFileItemContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "mlfId")]
        public Guid MlfId { get; set; }

        [JsonProperty(Order = 1, Required = Required.DisallowNull, PropertyName = "displaySerialNumber")]
        public string DisplaySerialNumber { get; set; }

        /// <summary>
        /// Packet ids and lengths are ulong, so JSON values must be non-negative integers that fit
        /// in 64 bits.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "maxLogicalPacketId")]
        public ulong MaxLogicalPacketId { get; set; }

        [JsonProperty(Order = 3, Required = Required.DisallowNull, PropertyName = "lastUpdated")]
        public DateTime LastUpdated { get; set; }

        [JsonProperty(Order = 4, Required = Required.DisallowNull, PropertyName = "mlfLength")]
        public ulong MlfLength { get; set; }

        /// <summary>
        /// IsFinalized separates a completed file from one that can still grow.
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.DisallowNull, PropertyName = "isFinalized")]
        public bool IsFinalized { get; set; }
    }
}
