/*
 * Describes one mappable item for a listing: its name, type, download URL, version timestamp, and
 * the identifiers that tie it to sources.
 */
using System;
using System.Collections.Generic;
using SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Mapping
{
    /// <summary>
    /// The downloadUrl and uniqueIdentifiers keys must appear in the JSON but may be null. Name,
    /// type and versionTimestamp are optional, so a missing timestamp reads as DateTime.MinValue.
    /// Identifier entries use UniqueIdentifierContract from the transfer namespace.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class MappableItemContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "name")]
        public String Name { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "type")]
        public MappableType Type { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.AllowNull, PropertyName = "downloadUrl")]
        public String DownloadUrl { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "versionTimestamp")]
        public DateTime VersionTimestamp { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.AllowNull, PropertyName = "uniqueIdentifiers")]
        public List<UniqueIdentifierContract> UniqueIdentifiers { get; set; }
    }
}
