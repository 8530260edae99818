/*
 * Describes a resumable file upload and can be built from a direct upload description, mirroring
 * the opposite conversion. The copy constructor copies the shared fields, then either shares the
 * source metadata object or builds a separate one with new tag objects. Only fileType and
 * fileSource are mandatory in JSON.
 */
using Newtonsoft.Json;
using System;
using System.Linq;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class ResumeFileUploadContract : BaseContract
    {
        /// <summary>
        /// Public constant used as the JSON key of FileMetadata below, so other code can name that
        /// key without repeating the literal.
        /// </summary>
        public const string FILE_METADATA_CONTRACT_PROPERTY_NAME = "fileMetadata";

        public ResumeFileUploadContract()
        {

        }

        /// <summary>
        /// A null source leaves all properties at their defaults. FileName and FileSize have no
        /// counterpart on the source and stay null and 0, and the source's FileCollectionName is
        /// dropped.
        /// </summary>
        public ResumeFileUploadContract(DirectFileUploadContract other, bool deepMetadataClone = false)
        {
            if (other != null)
            {
                FileType = other.FileType;
                FileSource = other.FileSource;
                Version = other.Version;
                Description = other.Description;
                AccountDomainId = other.AccountDomainId;
                UniqueId = other.UniqueId;

                if (deepMetadataClone)
                {
                    // When deep copying is requested but the source has no metadata, FileMetadata
                    // stays null.
                    if (other.MetadataContract != null)
                    {
                        FileMetadata = new FileMetadataContract();
                        FileMetadata.BoundingBox = other.MetadataContract.BoundingBox;
                        FileMetadata.BoundingRegion = other.MetadataContract.BoundingRegion;
                        var tags = other.MetadataContract.Tags;
                        // Null or empty source tags become an empty list rather than null, which
                        // keeps the Required.Always tags key serializable.
                        if (tags == null || tags.Count == 0)
                        {
                            FileMetadata.Tags = new System.Collections.Generic.List<MetadataTagContract>(0);
                        }
                        else
                        {
                            FileMetadata.Tags = new System.Collections.Generic.List<MetadataTagContract>(tags.Count);
                            // Each element is copied through the tag copy constructor, so a null
                            // element turns into a default tag.
                            FileMetadata.Tags.AddRange(tags.Select(x => new MetadataTagContract(x)));
                        }
                    }
                }
                else
                {
                    // Shallow mode shares the same metadata reference, so edits through either
                    // contract affect both.
                    FileMetadata = other.MetadataContract;
                }
            }
        }

        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "fileType")]
        public string FileType { get; set; }

        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "fileSource")]
        public string FileSource { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "fileName")]
        public string FileName { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "version")]
        public string Version { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "description")]
        public string Description { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "fileSize")]
        public long FileSize { get; set; }

        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid? UniqueId { get; set; }

        [ExcludeFromSwagger]
        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "accountDomainId")]
        public int? AccountDomainId { get; set; }

        [JsonProperty(Order = 8, Required = Required.Default, PropertyName = FILE_METADATA_CONTRACT_PROPERTY_NAME)]
        public FileMetadataContract FileMetadata { get; set; }
    }
}
