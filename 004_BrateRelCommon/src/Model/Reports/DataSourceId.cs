/*
 * Identifies where data came from, serialized by name. Values are explicit and sparse, so each
 * number is fixed. Missing (-1) is separate from Unknown (0), and Unknown is the default.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Common.Model.Reports
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum DataSourceId
    {
        Missing = -1,
        
        Unknown = 0,

        SMS = 1,

        SelnoRix = 2,
        SelnoRixMobile = 3,

        BrateRel = 5,

        ISO = 10,

        AdaptOther = 15,

        Hemisphere = 20,

        Raven = 30,

        Trimble = 40,

        CNH = 401,

        JohnDeere = 500,

        Climate = 1030,

        Precision = 2000,

        PrecisionClimate = 2010,

        PrecisionPlanting = 2015,

        TwentyTwenty = 2020,
        /// <summary>
        /// The BrateRel variants use the 5000 block, apart from BrateRel = 5.
        /// </summary>
        BrateRelDisplayOrVariant = 5000,
        /// <summary>
        /// Variants continue in steps of ten inside that block.
        /// </summary>
        BrateRelLegacy = 5010,
        BrateRelFromSms = 5020,
    }
}
