/*
 * Describes one display's heartbeat. It adds to the base fields the display's product code and
 * serial number, its current operation, the optional ids for its field, pattern, op event and op
 * config, its last heartbeat and data-pulse times, and a list of instantaneous readings.
 * DevicePresentationName builds a label for the display and is never serialized.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class DisplayHeartbeatContract : BaseHeartbeatContract
    {
        /// <summary>
        /// Required.Always makes deserialization fail if productCode or serialNumber is missing or
        /// null, unlike the optional base fields.
        /// </summary>
        [JsonProperty(Order = 100, Required = Required.Always, PropertyName = "productCode")]
        public string ProductCode { get; set; }
	    
        [JsonProperty(Order = 101, Required = Required.Always, PropertyName = "serialNumber")]
        public string SerialNumber { get; set; }
	    
	    [JsonProperty(Order = 102, Required = Required.Default, PropertyName = "operation")]
        public string Operation { get; set; }

        [JsonProperty(Order = 103, Required = Required.Default, PropertyName = "fieldId")]
	    public Guid? FieldId { get; set; }

        [JsonProperty(Order = 104, Required = Required.Default, PropertyName = "patternId")]
	    public Guid? PatternId { get; set; }

        [JsonProperty(Order = 105, Required = Required.Default, PropertyName = "opEventId")]
        public Guid? OpEventId { get; set; }

        [JsonProperty(Order = 106, Required = Required.Default, PropertyName = "opConfigId")]
        public Guid? OpConfigId { get; set; }
		
        [JsonProperty(Order = 110, Required = Required.Default, PropertyName = "lastHeartbeat")]
        public DateTime? LastHeartbeat { get; set; }
        
        [JsonProperty(Order = 111, Required = Required.Default, PropertyName = "lastDataPulse")]
	    public DateTime? LastDataPulse { get; set; }

        /// <summary>
        /// The list can be null when no readings are sent, so readers must check it before
        /// iterating.
        /// </summary>
        [JsonProperty(Order = 120, Required = Required.Default, PropertyName = "instantaneousValues")]
        public List<InstantDataValueContract> InstantaneousValues { get; set; }

        [JsonIgnore]
        public string DevicePresentationName
        {
            get
            {
                // The property returns null only when both values are blank, where "blank"
                // includes whitespace-only text.
                if (string.IsNullOrWhiteSpace(SerialNumber) &&
                    string.IsNullOrWhiteSpace(Name))
                    return null;

                // With no name, only the serial number in parentheses is shown, for example
                // "(123)".
                if (string.IsNullOrWhiteSpace(Name))
                    return $"({SerialNumber})";

                // With both values set, Name "Tractor" and serial "123" give "Tractor (123)". A
                // name with a blank serial still yields the name followed by parentheses around
                // that blank value.
                return $"{Name} ({SerialNumber})";
            }
        }
    }
}
