using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Mapping
{
    /// <summary>
    /// The physical identifier type.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum MappableType
    {
        /// <summary>
        /// Unknown type. This should never be set unless the caller is unaware of what type it is providing.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Field boundary type.
        /// </summary>
        FieldBoundary = 1,

        /// <summary>
        /// Logged dataset type.
        /// </summary>
        LoggedDataSet = 2,
    }
}
