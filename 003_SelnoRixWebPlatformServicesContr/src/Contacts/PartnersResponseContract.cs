/*
 * Returns a list of partner contacts; the partners key must be present in the JSON, but its value
 * may be null.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Contacts
{
    [JsonObject(MemberSerialization.OptIn)]
    public class PartnersResponseContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.AllowNull, PropertyName = "partners")]
        public List<ContactContract> Partners { get; set; }
    }
}
