using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    /// <summary>
    /// The user's search preference filter used to determine what files are returned related to sharing.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum FileRelayFileShareSearchType
    {
        /// <summary>
        /// No filter, return files as they would normally appear.
        /// </summary>
        None = 0,

        /// <summary>
        /// All files, both shared & not shared with other users.
        /// </summary>
        All = 1,

        /// <summary>
        /// All files that I have shared with other users.
        /// </summary>
        MySharedFiles = 2,

        /// <summary>
        /// All files that have been shared with me.
        /// </summary>
        OnlySharedFiles = 3
    }
}
