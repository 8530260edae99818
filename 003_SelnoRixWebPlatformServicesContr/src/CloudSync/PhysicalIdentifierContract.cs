/*
 * Identifies one physical item by a type and a source, plus an optional GUID and an optional
 * string identifier, with a static factory to build one.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.CloudSync
{
    /// <summary>
    /// physicalType and source are Required.Always. The two identifiers may be left out, in which
    /// case they stay null.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class PhysicalIdentifierContract : BaseContract
    {
        /// <summary>
        /// Create sets all four properties at once. Omitting the last two arguments leaves both
        /// identifiers null, which their Default requirement allows.
        /// </summary>
        public static PhysicalIdentifierContract Create(PhysicalIdentifierContractType physicalType,
                                                        PhysicalIdentifierContractSource source,
                                                        Guid? uniqueId = null,
                                                        String uniqueString = null)
            => new PhysicalIdentifierContract
               {
                   PhysicalType = physicalType,
                   Source = source,
                   UniqueId = uniqueId,
                   UniqueString = uniqueString
               };

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "physicalType")]
        public PhysicalIdentifierContractType PhysicalType { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "source")]
        public PhysicalIdentifierContractSource Source { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid? UniqueId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "uniqueString")]
        public String UniqueString { get; set; }
    }
}
