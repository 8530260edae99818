/*
 * Requests a range of logical packets from one log file by its id and start and end packet ids.
 * Create sets all three serialized properties in one call.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class MlfFilePartRequestContract : BaseContract
    {
        /// <summary>
        /// Create stores the arguments exactly as given; it does not compare the start and end ids.
        /// </summary>
        public static MlfFilePartRequestContract Create(Guid mlfId, ulong startPacketId, ulong endPacketId)
        {
            MlfFilePartRequestContract ret = new MlfFilePartRequestContract();

            ret.MlfId = mlfId;
            ret.StartLogicalPacketId = startPacketId;
            ret.EndLogicalPacketId = endPacketId;

            return ret;
        }

        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "mlfId")]
        public Guid MlfId { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "startLogicalPacketId")]
        public ulong StartLogicalPacketId { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "endLogicalPacketId")]
        public ulong EndLogicalPacketId { get; set; }
    }
}
