/*
 * Carries one 64-bit watermark value, which must be present in the JSON for deserialization to
 * succeed.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Common
{
    [JsonObject(MemberSerialization.OptIn)]
    public class WatermarkContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "watermark")]
        public long Watermark { get; set; }
    }
}
