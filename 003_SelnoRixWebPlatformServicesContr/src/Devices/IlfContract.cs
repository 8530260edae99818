/*
 * Describes one log entry with its id, type, event, optional field and start and end times.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// Opt-out serialization includes every public property not marked JsonIgnore, and here every
    /// property also carries an explicit name and order.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class IlfContract : BaseContract
    {
        /// <summary>
        /// The property Ilf is read and written under the JSON name logId.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "logId")]
        public Guid Ilf { get; set; }

        [JsonProperty(Order = 1, Required = Required.DisallowNull, PropertyName = "logType")]
        public string LogType { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "event")]
        public Guid Event { get; set; }

        /// <summary>
        /// Field is the only nullable member and the only one that may be sent as null.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "field")]
        public Guid? Field { get; set; }

        [JsonProperty(Order = 4, Required = Required.DisallowNull, PropertyName = "startTime")]
        public DateTime StartTime { get; set; }

        [JsonProperty(Order = 5, Required = Required.DisallowNull, PropertyName = "endTime")]
        public DateTime EndTime { get; set; }
    }
}
