using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.ThirdParty
{
    /// <summary>
    /// Represents the services response for John Deere organizations.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JohnDeereOrganizationsResponseContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the organizations.
        /// </summary>
        /// <value>
        /// The organizations.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "organizations")]
        public List<JohnDeereOrganizationContract> Organizations { get; set; }
    }
}
