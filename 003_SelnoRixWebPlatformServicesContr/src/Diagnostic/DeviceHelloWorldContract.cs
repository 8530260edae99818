/*
 * Describes a registered device for a diagnostic greeting. It carries the device's id, name and
 * creation and modification times, plus a registration payload whose type is chosen by the caller.
 * It also includes an optional retirement date and the name and version of the consuming
 * application.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Diagnostic
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class DeviceHelloWorldContract<T> : BaseContract
        where T : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "deviceId")]
        public int DeviceId { get; set; }

        /// <summary>
        /// Name is the only property with Required.Always, so a missing or null name makes
        /// deserialization fail.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(Order = 2, Required = Required.DisallowNull, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }

        [JsonProperty(Order = 3, Required = Required.DisallowNull, PropertyName = "dateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// T is constrained to BaseContract, so the payload is always another contract type. It is
        /// serialized as a nested object and must not be null.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.DisallowNull, PropertyName = "deviceRegistrationRequestData")]
        public T DeviceRegistrationRequestData { get; set; }

        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "retirementDate")]
        public DateTime? RetirementDate { get; set; }
		
		[JsonProperty(Order = 11, Required = Required.Default, PropertyName = "consumerName")]
		public string ConsumerName { get; set; }
		
        /// <summary>
        /// Order 12 follows consumerName at 11, keeping the consumer details together at the end of
        /// the JSON.
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.Default, PropertyName = "consumerVersion")]
        public string ConsumerVersion { get; set; }
	}
}
