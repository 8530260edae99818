/*
 * Search filter for display sync files by type, name, version, unique id and an upload date
 * window. Every field is optional. An omitted uniqueId deserializes to Guid.Empty and omitted
 * dates to DateTime.MinValue, while includeMetadata is nullable so that an absent value can be
 * told apart from false.
 */
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DisplaySyncSearchContract : BaseContract, IFileSearchContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "fileName")]
        public string FileName { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "fileVersion")]
        public string FileVersion { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "uploadPriorDate")]
        public DateTime UploadPriorDate { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "uploadAfterDate")]
        public DateTime UploadAfterDate { get; set; }

        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "includeMetadata")]
        public bool? IncludeMetadata { get; set; }
    }
}
