/*
 * Extends the general registration response with timing, maintenance and conflict details, plus
 * the registration and install ids. The inherited presence rules still apply. A payload missing
 * isRegistered, isTermsOfUseAccepted or expirationDate fails to deserialize, even though every
 * member added here is optional. The added Order values start at 20, which places these keys after
 * the inherited ones that end at 10.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SmsRegistrationResponseContract : RegistrationResponseContract
    {
        [JsonProperty(PropertyName = "reregisterTime", Required = Required.Default, Order = 20)]
        public DateTime ReregisterTime { get; set; }
        
        /// <summary>
        /// Interval values are plain seconds, so 300 means five minutes. An absent key reads as 0.
        /// </summary>
        [JsonProperty(PropertyName = "promptIntervalSeconds", Required = Required.Default, Order = 21)]
        public int PromptIntervalSeconds { get; set; }

        [JsonProperty(PropertyName = "deregistrationIntervalSeconds", Required = Required.Default, Order = 22)]
        public int DeregistrationIntervalSeconds { get; set; }

        [JsonProperty(PropertyName = "isInMaintenance", Required = Required.Default, Order = 23)]
        public bool IsInMaintenance { get; set; }

        [JsonProperty(PropertyName = "reregisterNagThresholdSeconds", Required = Required.Default, Order = 24)]
        public int ReregisterNagThresholdSeconds { get; set; }
        
        /// <summary>
        /// The JSON key is conflictingRegistration, while the property is
        /// DefaultConflictingRegistration. It holds a single entry, separate from the list below.
        /// </summary>
        [JsonProperty(PropertyName = "conflictingRegistration", Required = Required.Default, Order = 30)]
        public SmsRegistrationConflictContract DefaultConflictingRegistration { get; set; }

        [JsonProperty(PropertyName = "conflictingRegistrations", Required = Required.Default, Order = 31)]
        public List<SmsRegistrationConflictContract> ConflictingRegistrations { get; set; }

        [JsonProperty(PropertyName = "tooManyRecentDeregistrationAttempts", Required = Required.Default, Order = 32)]
        public bool TooManyRecentDeregistrationAttempts { get; set; }

        [JsonProperty(PropertyName = "smsRegistrationId", Required = Required.Default, Order = 40)]
        public int SmsRegistrationId { get; set; }

        [JsonProperty(PropertyName = "installId", Required = Required.Default, Order = 41)]
        public Guid InstallId { get; set; }
    }
}
