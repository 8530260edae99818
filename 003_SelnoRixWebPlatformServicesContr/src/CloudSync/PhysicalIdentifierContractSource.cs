using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// Choices for placing into the 'source' field in a physical identifier contract.
    /// </summary>
    [JsonConverter(typeof(StringEnumConverter))]
    public enum PhysicalIdentifierContractSource
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// BrateRel Smart phone.
        /// </summary>
        BrateRelSms = 1,

        /// <summary>
        /// SelnoRix web.
        /// </summary>
        SelnoRixWeb = 2,

        /// <summary>
        /// SelnoRix mobile apps.
        /// </summary>
        SelnoRixMobile = 3,

        /// <summary>
        /// Venom 
        /// </summary>
        Venom = 5000
    }
}
