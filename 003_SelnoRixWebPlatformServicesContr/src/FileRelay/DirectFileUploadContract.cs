/*
 * Describes a direct file upload and can be built from a resumable upload description. The copy
 * constructor moves the shared fields across, then either shares the source metadata object or
 * builds a separate copy with new tag objects.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DirectFileUploadContract : BaseContract
    {
        public DirectFileUploadContract()
        {

        }

        /// <summary>
        /// A null source leaves every property at its default. FileCollectionName has no
        /// counterpart on the source and stays null, and the source's FileName and FileSize are not
        /// carried over.
        /// </summary>
        public DirectFileUploadContract(ResumeFileUploadContract other, bool deepMetadataClone = false)
        {
            if (other != null)
            {
                FileType = other.FileType;
                FileSource = other.FileSource;
                Version = other.Version;
                Description = other.Description;
                AccountDomainId = other.AccountDomainId;
                UniqueId = other.UniqueId;

                // Deep mode with no source metadata leaves MetadataContract null rather than
                // creating an empty object.
                if (deepMetadataClone)
                {
                    if (other.FileMetadata != null)
                    {
                        MetadataContract = new FileMetadataContract();
                        MetadataContract.BoundingBox = other.FileMetadata.BoundingBox;
                        MetadataContract.BoundingRegion = other.FileMetadata.BoundingRegion;
                        var tags = other.FileMetadata.Tags;
                        // Null or empty tags become an empty list, never null, which keeps the
                        // Required.Always tags key serializable.
                        if (tags == null || tags.Count == 0)
                        {
                            MetadataContract.Tags = new System.Collections.Generic.List<MetadataTagContract>(0);
                        }
                        else
                        {
                            MetadataContract.Tags = new System.Collections.Generic.List<MetadataTagContract>(tags.Count);
                            // Each tag goes through the copy constructor, so a null element
                            // becomes a default tag instead of staying null.
                            MetadataContract.Tags.AddRange(tags.Select(x => new MetadataTagContract(x)));
                        }
                    }
                }
                else
                {
                    // Shallow mode assigns the same FileMetadataContract reference, so later edits
                    // to its tags or bounds show up in both contracts.
                    MetadataContract = other.FileMetadata;
                }
            }
        }

        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "fileSource")]
        public string FileSource { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "fileCollectionName")]
        public string FileCollectionName { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "accountDomainId")]
        public int? AccountDomainId { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid? UniqueId { get; set; }

        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "fileMetadata")]
        public FileMetadataContract MetadataContract { get; set; }
    }
}
