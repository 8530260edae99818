/*
 * Adds a list of mappable items under the key data to the members of BaseStandardContract. The
 * list is optional and may be null.
 */
using System.Collections.Generic;
using SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Mapping
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MappableListingContract : BaseStandardContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "data")]
        public List<MappableItemContract> MappableItems { get; set; }
    }
}
