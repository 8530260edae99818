/*
 * Search filter for relay files that combines a file share search mode with type, name, version,
 * unique id, account domain and an upload date window. Every field is optional, and omitted value
 * types fall back to their defaults.
 */
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileRelaySearchContract : BaseContract, IFileSearchContract
    {
        /// <summary>
        /// This property is written under includeFileShares, a name that does not match the
        /// property.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "includeFileShares")]
        public FileRelayFileShareSearchType FileShareSearchType { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "fileName")]
        public string FileName { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "fileVersion")]
        public string FileVersion { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [ExcludeFromSwagger]
        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "accountDomainId")]
        public int AccountDomainId { get; set; }

        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "uploadPriorDate")]
        public DateTime UploadPriorDate { get; set; }

        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "uploadAfterDate")]
        public DateTime UploadAfterDate { get; set; }

        [JsonProperty(Order = 8, Required = Required.Default, PropertyName = "includeSharedByUsers")]
        public bool IncludeSharedByUsers { get; set; }

        /// <summary>
        /// Nullable, so an absent includeMetadata stays null and can be told apart from an explicit
        /// false; IncludeSharedByUsers has no such distinction.
        /// </summary>
        [JsonProperty(Order = 9, Required = Required.Default, PropertyName = "includeMetadata")]
        public bool? IncludeMetadata { get; set; }
    }
}
