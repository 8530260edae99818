/*
 * Wraps a list of file descriptions in a standard response under the JSON key data. The key must
 * be present but may be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class FileRelayListingContract : BaseStandardContract
    {
        [JsonProperty(Order = 10, Required = Required.AllowNull, PropertyName = "data")]
        public List<FileInformationContract> Files { get; set; }
    }
}
