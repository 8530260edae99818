/*
 * Pairs a source with an identifier, given as a GUID, a string, or both, plus a creation date.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer
{
    /// <summary>
    /// Only source is required and must be non-null. A missing uniqueId reads as Guid.Empty and a
    /// missing dateCreated as DateTime.MinValue.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class UniqueIdentifierContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "source")]
        public String Source { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "uniqueString")]
        public String UniqueString { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }
    }
}
