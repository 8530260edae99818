/*
 * Asks for the processing status of one file, identified by its Guid unique id and its file type;
 * both fields are required.
 */
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileProcessingStatusRequestContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "fileType")]
        public string FileType { get; set; }
    }
}
