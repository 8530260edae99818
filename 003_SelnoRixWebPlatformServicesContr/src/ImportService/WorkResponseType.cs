using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.ImportService
{
    /// <summary>
    /// Import work contract types
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum WorkResponseType
    {
        /// <summary>
        /// Unknown. Should never be received.
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Valid
        /// </summary>
        Valid = 1,

        /// <summary>
        /// Out of date.  Do not request (service) should stop requesting jobs because this one is out of data.  It probably 
        /// timed out due to slow processing?
        /// </summary>
        RequestOutOfDate = 2,

        /// <summary>
        /// Not valid. 
        /// </summary>
        RequestInvalid = 3,

        /// <summary>
        /// Already complete.
        /// </summary>
        RequestAlreadyComplete = 4
    }
}
