/*
 * Reports the processing status of one file, echoing the unique id and file type from the request.
 * The status is a free string, and all three fields are required.
 */
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileProcessingStatusResponseContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "status")]
        public string Status { get; set; }
    }
}
