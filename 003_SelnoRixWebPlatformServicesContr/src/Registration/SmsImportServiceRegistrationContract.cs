/*
 * Registers an import service role instance with role, machine, start time, version and run mode
 * details, plus optional host facts. Five members are marked Required.Always. A payload that lacks
 * roleId, machineName, startDate, assemblyVersion or runMode, or carries null for them, fails
 * deserialization. The remaining members are optional: strings default to null and the processor
 * counts default to zero. The class is sealed, so no subclass can add to these rules.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public sealed class SmsImportServiceRegistrationContract : BaseContract
    {
        [JsonProperty(PropertyName = "roleId", Required = Required.Always, Order = 0)]
        public string RoleId { get; set; }

        [JsonProperty(PropertyName = "roleName", Required = Required.Default, Order = 1)]
        public string RoleName { get; set; }

        [JsonProperty(PropertyName = "machineName", Required = Required.Always, Order = 2)]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "startDate", Required = Required.Always, Order = 3)]
        public DateTime StartDate { get; set; }

        [JsonProperty(PropertyName = "assemblyVersion", Required = Required.Always, Order = 4)]
        public string AssemblyVersion { get; set; }

        [JsonProperty(PropertyName = "runMode", Required = Required.Always, Order = 5)]
        public string RunMode { get; set; }

        /// <summary>
        /// The JSON key is tempPath even though the property is named TemporaryDirectoryPath, so
        /// payloads must use the short key.
        /// </summary>
        [JsonProperty(PropertyName = "tempPath", Required = Required.Default, Order = 6)]
        public string TemporaryDirectoryPath { get; set; }

        /// <summary>
        /// A zero after reading means the key was either absent or sent as zero.
        /// </summary>
        [JsonProperty(PropertyName = "logicalProcessorCount", Required = Required.Default, Order = 7)]
        public int LogicalProcessorCount { get; set; }

        [JsonProperty(PropertyName = "physicalProcessorCount", Required = Required.Default, Order = 8)]
        public int PhysicalProcessorCount { get; set; }

        [JsonProperty(PropertyName = "privateId", Required = Required.Default, Order = 9)]
        public string PrivateId { get; set; }

        [JsonProperty(PropertyName = "subscriptionId", Required = Required.Default, Order = 10)]
        public string SubscriptionId { get; set; }

        [JsonProperty(PropertyName = "affinityGroup", Required = Required.Default, Order = 11)]
        public string AffinityGroup { get; set; }

        [JsonProperty(PropertyName = "deploymentLocation", Required = Required.Default, Order = 12)]
        public string DeploymentLocation { get; set; }
    }
}
