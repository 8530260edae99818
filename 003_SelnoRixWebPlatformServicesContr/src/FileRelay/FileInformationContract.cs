/*
 * Describes one stored file as returned to clients: its name, type and source, identity, upload
 * and modification times, sizes, an optional download URL, hash and watermark, sharing details and
 * optional metadata.
 */
using SelnoRix.WebPlatform.Services.Contracts.Security;
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileInformationContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "fileName")]
        public string FileName { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "fileSource")]
        public string FileSource { get; set; }

        [JsonProperty(Order = 3, Required = Required.AllowNull, PropertyName = "fileVersion")]
        public string FileVersion { get; set; }

        /// <summary>
        /// The unique id is a string here, while the request contracts carry it as a Guid.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "uniqueId")]
        public string UniqueId { get; set; }

        [JsonProperty(Order = 5, Required = Required.AllowNull, PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(Order = 6, Required = Required.Always, PropertyName = "uploadDate")]
        public DateTime UploadDate { get; set; }

        [JsonProperty(Order = 7, Required = Required.Always, PropertyName = "modifiedDate")]
        public DateTime ModifiedDate { get; set; }

        [JsonProperty(Order = 8, Required = Required.Always, PropertyName = "size")]
        public long Size { get; set; }

        [JsonProperty(Order = 9, Required = Required.Always, PropertyName = "storageSize")]
        public long StorageSize { get; set; }

        /// <summary>
        /// AllowNull: the key must be present on deserialization but may hold null.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.AllowNull, PropertyName = "downloadUrl")]
        public string DownloadUrl { get; set; }

        /// <summary>
        /// Required.Default: when the key is absent on deserialization, Md5Hash is Guid.Empty and
        /// Watermark is 0.
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "md5Hash")]
        public Guid Md5Hash { get; set; }

        [JsonProperty(Order = 12, Required = Required.Default, PropertyName = "watermark")]
        public long Watermark { get; set; }

        /// <summary>
        /// Always on a bool means the key must appear when deserializing; serialization always
        /// writes it, since a bool is never null.
        /// </summary>
        [JsonProperty(Order = 20, Required = Required.Always, PropertyName = "isSharedFile")]
        public bool IsSharedFile { get; set; }

        /// <summary>
        /// The key is required even for unshared files, with null accepted as its value.
        /// </summary>
        [JsonProperty(Order = 21, Required = Required.AllowNull, PropertyName = "sharedByUser")]
        public UserBasicContract SharedByUser { get; set; }

        [JsonProperty(Order = 22, Required = Required.Default, PropertyName = "metadata")]
        public FileMetadataContract Metadata { get; set; }
    }
}
