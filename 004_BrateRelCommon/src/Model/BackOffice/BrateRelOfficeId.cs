/*
 * Regional office identifiers serialized by name. Unknown is 0 and carries NonInstalledValue, and
 * the regions run from 1 to 4.
 */
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Common.Model.BackOffice
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum BrateRelOfficeId
    {
        [NonInstalledValue]
        Unknown = 0,
        NorthAmerica,//1
        SouthAmerica,
        EuropeMiddleEastAfrica,
        AsiaPacific
    }
}
