namespace SelnoRix.WebPlatform.Services.Contracts.ImportService
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// A report on a file work item of the import service.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WorkReportContract : BaseContract
    {
        /// <summary>
        /// Gets or sets a key used to impersonate an api requests caller when the request actor
        /// is something that does not have a concept of impersonation, such as an agent.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "encryptedApiCallImpersonationKey")]
        public string EncryptedApiCallImpersonationKey { get; set; }

        /// <summary>
        /// Gets or sets the identifier for the report.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "reportId")]
        public Guid ReportId { get; set; }

        /// <summary>
        /// Gets or sets the role event identifier
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "roleEventId")]
        public long RoleEventId { get; set; }

        /// <summary>
        /// Gets or sets the processing start time, if known.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "processingStartTime")]
        public DateTime? ProcessingStartTime { get; set; }

        /// <summary>
        /// Gets or sets the account identifier
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Always, PropertyName = "accountId")]
        public int AccountId { get; set; }

        /// <summary>
        /// Gets or sets the account file category
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.Always, PropertyName = "category")]
        public string Category { get; set; }

        /// <summary>
        /// Gets or sets the account file identifier
        /// </summary>
        [JsonProperty(Order = 13, Required = Required.Always, PropertyName = "fileId")]
        public int FileId { get; set; }

        /// <summary>
        /// Gets or sets the unique id of the file
        /// </summary>
        [JsonProperty(Order = 14, Required = Required.Always, PropertyName = "fileUniqueId")]
        public Guid FileUniqueId { get; set; }

        /// <summary>
        /// Gets or sets the file hash value
        /// </summary>
        [JsonProperty(Order = 15, Required = Required.Always, PropertyName = "fileHashValue")]
        public Guid FileHashValue { get; set; }

        /// <summary>
        /// Gets or sets the file size, in bytes
        /// </summary>
        [JsonProperty(Order = 16, Required = Required.Always, PropertyName = "fileSize")]
        public long FileSize { get; set; }

        /// <summary>
        /// Gets or sets the file type of the item
        /// </summary>
        [JsonProperty(Order = 20, Required = Required.Default, PropertyName = "fileType")]
        public string FileType { get; set; }

        /// <summary>
        /// Gets or sets the source of the file.
        /// </summary>
        [JsonProperty(Order = 21, Required = Required.Default, PropertyName = "fileSource")]
        public string FileSource { get; set; }

        /// <summary>
        /// Gets or sets the name of the file in the file folder.
        /// </summary>
        [JsonProperty(Order = 22, Required = Required.Default, PropertyName = "fileName")]
        public string FileName { get; set; }

        /// <summary>
        /// Gets or sets the file version, if it exists
        /// </summary>
        [JsonProperty(Order = 23, Required = Required.Default, PropertyName = "fileVersion")]
        public string FileVersion { get; set; }

        /// <summary>
        /// Gets or sets the file watermark
        /// </summary>
        [JsonProperty(Order = 24, Required = Required.Default, PropertyName = "fileWatermark")]
        public long FileWatermark { get; set; }

        /// <summary>
        /// Gets or sets the expected number of total transfers for the file.
        /// </summary>
        [JsonProperty(Order = 25, Required = Required.Default, PropertyName = "expectedNumberOfTransferFiles")]
        public int? ExpectedNumberOfTransferFiles { get; set; }

        /// <summary>
        /// Gets or sets the error message, if the provider could not process the file.
        /// </summary>
        [JsonProperty(Order = 30, Required = Required.Default, PropertyName = "errorMessage")]
        public string ErrorMessage { get; set; }
    }
}
