/*
 * Asks for a transfer to be generated for a list of physical identifiers.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// The physicals key must be present and non-null, though the list may be empty. skipVaultFiles
    /// is optional, and its null stays distinct from false.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GenerateAgTransferRequestContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "physicals")]
        public List<PhysicalIdentifierContract> PhysicalIdentifiers { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "skipVaultFiles")]
        public bool? SkipVaultFiles { get; set; }
    }
}
