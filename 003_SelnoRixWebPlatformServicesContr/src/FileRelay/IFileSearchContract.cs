using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// Defines the contract used when searching for AgData Service files.
    /// </summary>
    public interface IFileSearchContract
    {
        /// <summary>
        /// File (data) type.
        /// </summary>
        string FileType { get; }

        /// <summary>
        /// File name to search for. Exact match will be used. If null, than file name will not be included in the search criteria.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// File version to search for. If null, than file version will not be included in search criteria.
        /// </summary>
        string FileVersion { get; }

        /// <summary>
        /// Unique identifier to search for. If null than unique identifier will not be included in the search criteria.
        /// </summary>
        Guid UniqueId { get; }

        /// <summary>
        /// Upload date from file upload.  Note that this will be based off the EPK date of the UploadQueueItem, <b>NOT</b> the 
        /// Dbo.FileUploadRecord entity.  This is because the FileUploadRecord is not created/updated until the file is ready 
        /// for VDM to process/read.  In situations where users have multiple files to upload the last step in the queue 
        /// may not be processed for >2hrs depending on the number of files, the size and the bandwidth.  In these 
        /// special situations it is important to know when the file was uploaded so that we can accurately create/update
        /// the file record. To search on the FileUploadRecord.UpdatedUtc instead use the IncludeMetadata property.
        /// </summary>
        DateTime UploadPriorDate { get; }

        /// <summary>
        /// Search for file uploads after this instant. This is used in conjunction with <see cref="UploadPriorDate"/> to 
        /// create a date range.
        /// </summary>
        DateTime UploadAfterDate { get; }

        /// <summary>
        /// Include full metadata information normally provided when downloading a file.  This information is contained
        /// in a FileUploadRecord. Typically includes information such as captured geographic area, field name(s), etc..
        /// </summary>
        bool? IncludeMetadata { get; }
    }
}
