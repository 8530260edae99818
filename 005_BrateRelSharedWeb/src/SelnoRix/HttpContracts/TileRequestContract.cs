/*
 * Request parameters for one map tile: its X, Y and zoom plus a version, all marked
 * Required.Always, with an optional layer context id and field id string. Being a BaseModel, it
 * can be flattened into name-value pairs and sent as a query string.
 */
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;
using System;

namespace BrateRel.Shared.Web.SelnoRix.HttpContracts
{
    public class TileRequestContract : BaseModel
    {
        [CanBeNull]
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "tileLayerContextId")]
        public Guid? TileLayerContextId { get; set; }

        /// <summary>
        /// The property is BoundaryFieldIds but serializes as fieldIds, and it holds a single
        /// string, not a list.
        /// </summary>
        [CanBeNull]
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "fieldIds")]
        public string BoundaryFieldIds { get; set; }

        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "tileX")]
        public uint TileX { get; set; }

        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "tileY")]
        public uint TileY { get; set; }

        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "tileZoom")]
        public uint TileZoom { get; set; }

        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "version")]
        public long Version { get; set; }
    }
}
