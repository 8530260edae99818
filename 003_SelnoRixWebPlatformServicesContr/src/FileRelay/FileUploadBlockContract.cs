/*
 * Describes one block of an upload by its offset, length and name. All three are optional, so a
 * missing offset or length reads as 0.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileUploadBlockContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "offsetIndex")]
        public long OffsetIndex { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "length")]
        public long Length { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "name")]
        public string Name { get; set; }
    }
}
