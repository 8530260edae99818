/*
 * Describes another registration that a registration response reports as conflicting. It records
 * which install and machine hold it, its version, the user's display name and email, and when it
 * last registered. SmsInstallContract.Create can turn it into an install reference.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SmsRegistrationConflictContract : BaseContract
    {
        [JsonProperty(PropertyName = "installId", Order = 0)]
        public Guid InstallId { get; set; }

        [JsonProperty(PropertyName = "machineName", Order = 1)]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "smsVersion", Order = 2)]
        public string SmsVersion { get; set; }

        [JsonProperty(PropertyName = "userDisplayName", Order = 3)]
        public string UserDisplayName { get; set; }

        [JsonProperty(PropertyName = "userEmail", Order = 4)]
        public string UserEmail { get; set; }

        [JsonProperty(PropertyName = "lastRegistrationTime", Order = 5)]
        public DateTime LastRegistrationTime { get; set; }
    }
}
