using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// Response listing third-party access records. The list is Required.Always, so a missing key
    /// fails deserialization.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ThirdPartyDetailsContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the access contracts.
        /// </summary>
        /// <value>
        /// The access contracts.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "accessContracts")]
        public List<ThirdPartyAccessContract> AccessContracts { get; set; }
    }
}
