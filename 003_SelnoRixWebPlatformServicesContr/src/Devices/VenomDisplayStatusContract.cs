/*
 * Reports a display's current status: position as longitude, latitude and elevation, plus heading
 * and speed. It also carries the current operation, an optional log id and a flag for pending log
 * data. Every property is optional, so a status can carry only the values that are known.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptOut)]
    public class VenomDisplayStatusContract : BaseContract
    {
        /// <summary>
        /// Nullable coordinates let a display without a position fix send null instead of 0,
        /// because 0,0 is a real location.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "longitude")]
        public double? Longitude { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "latitude")]
        public double? Latitude { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "elevation")]
        public double? Elevation { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "heading")]
        public double? Heading { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "speed")]
        public double? Speed { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "operation")]
        public string Operation { get; set; }

        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "ilfId")]
        public Guid? IlfId { get; set; }

        /// <summary>
        /// Being nullable, PendingLogData separates "unknown" (null) from a confirmed false.
        /// </summary>
        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "pendingLogData")]
        public bool? PendingLogData { get; set; }
    }
}
