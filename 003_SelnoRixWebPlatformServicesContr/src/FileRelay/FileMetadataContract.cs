/*
 * Holds a file's metadata: a list of typed tags plus optional bounding box and bounding region
 * strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileMetadataContract : BaseContract
    {
        /// <summary>
        /// Required.Always: a null Tags list throws on serialization, and a missing or null tags
        /// key throws on deserialization.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "tags")]
        public List<MetadataTagContract> Tags { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "boundingBox")]
        public string BoundingBox { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "boundingRegion")]
        public string BoundingRegion { get; set; }
    }
}
