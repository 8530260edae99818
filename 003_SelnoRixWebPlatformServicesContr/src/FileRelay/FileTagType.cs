using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// The list of possible tag types that can be applied to a file being uploaded via DisplayCast or FileRelay.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FileTagType
    {
        /// <summary>
        /// Unknown tag type.  This should never be used when setting up a tag.  Used only for 'matching'.
        /// </summary>
        [ExcludeFromSwagger]
        Unknown = 0,

        /// <summary>
        /// Grower tag type.
        /// </summary>
        Grower = 1,

        /// <summary>
        /// Farm tag type.
        /// </summary>
        Farm = 2,

        /// <summary>
        /// Field tag type.
        /// </summary>
        Field = 3,

        /// <summary>
        /// Product tag type.
        /// </summary>
        Product = 4,

        /// <summary>
        /// Operation tag type.
        /// </summary>
        OperationType = 5,

        /// <summary>
        /// Operator tag type.
        /// </summary>
        Operator = 6,

        /// <summary>
        /// Operation Event tag type.
        /// </summary>
        [ExcludeFromSwagger]
        OperationEvent = 7,

        /// <summary>
        /// Vehicle tag type.
        /// </summary>
        Vehicle = 8,

        /// <summary>
        /// Implement tag type.
        /// </summary>
        Implement = 9,
        /// <summary>
        /// Container tag type.
        /// </summary>
        Container = 10,
        /// <summary>
        /// Season tag type.
        /// </summary>
        Season = 11,

        /// <summary>
        /// Label tag type.
        /// </summary>
        Label = 12,

        /// <summary>
        /// Operation configuration tag type.
        /// </summary>
        [ExcludeFromSwagger]
        OperationConfiguration = 13,

        /// <summary>
        /// A project name is a (separate) tag created by something like SMS to allow for a group of files to be tagged 
        /// in a collective way to track/store/categorize for a 'project'.
        /// </summary>
        [ExcludeFromSwagger]
        ProjectName = 14,

        /// <summary>
        /// Export to a user external to the account
        /// </summary>
        [ExcludeFromSwagger]
        TargetAccountEmail = 15,

        /// <summary>
        /// A John Deere organization
        /// </summary>
        JohnDeereOrganization = 400,

        /// <summary>
        /// John Deere File with a Creation Year
        /// </summary>
        FileCreationYear = 401
    }
}
