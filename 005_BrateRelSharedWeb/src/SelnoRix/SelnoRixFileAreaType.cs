namespace BrateRel.Shared.Web.SelnoRix
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// Enum SelnoRixFileAreaType
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum SelnoRixFileAreaType
    {
        /// <summary>
        /// The file relay
        /// </summary>
        FileRelay,

        /// <summary>
        /// The cloud sync
        /// </summary>
        CloudSync,

        /// <summary>
        /// The display cast
        /// </summary>
        DisplayCast
    }
}
