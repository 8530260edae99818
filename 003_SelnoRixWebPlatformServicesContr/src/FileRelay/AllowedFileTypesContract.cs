/*
 * Serializes the file types allowed for upload and for download. Opt-in mode means only these two
 * attributed lists reach JSON.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// The file types allowed for upload and download.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AllowedFileTypesContract : BaseContract
    {
        /// <summary>
        /// Required.Always makes deserialization throw if uploadFileTypes is missing or null.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "uploadFileTypes")]
        public List<string> UploadFileTypes { get; set; }
        
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "downloadFileTypes")]
        public List<string> DownloadFileTypes { get; set; }
    }
}
