/*
 * Carries a registration request: machine identity, a configuration hash, version, an optional
 * install id, host hardware and software facts, and an optional install to take over. No member
 * sets Required, so every key is optional on read. Absent numbers become zero and absent strings
 * become null. The Order values leave gaps (0–3, 10–18, 20–21), which only affect where keys
 * appear in the written JSON.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SmsRegistrationContract : BaseContract
    {
        [JsonProperty(PropertyName = "machineName", Order = 0)]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "computerConfigurationHashValue", Order = 1)]
        public int ComputerConfigurationHashValue { get; set; }

        [JsonProperty(PropertyName = "smsVersion", Order = 2)]
        public string SmsVersion { get; set; }

        /// <summary>
        /// This is nullable, so a request may leave it out or send null. SmsInstallContract.Create
        /// turns a null here into Guid.Empty.
        /// </summary>
        [JsonProperty(PropertyName = "installId", Order = 3)]
        public Guid? InstallId { get; set; }

        [JsonProperty(PropertyName = "osVersion", Order = 10)]
        public string OsVersion { get; set; }

        [JsonProperty(PropertyName = "memorySizeMb", Order = 11)]
        public int MemorySizeMb { get; set; }

        [JsonProperty(PropertyName = "webBrowserVersion", Order = 12)]
        public string WebBrowserVersion { get; set; }

        [JsonProperty(PropertyName = "installationDirectory", Order = 13)]
        public string InstallationDirectory { get; set; }

        [JsonProperty(PropertyName = "installDriveSizeMb", Order = 14)]
        public int InstallDriveSizeMb { get; set; }

        [JsonProperty(PropertyName = "installDriveFreeSizeMb", Order = 15)]
        public int InstallDriveFreeSizeMb { get; set; }

        [JsonProperty(PropertyName = "languageUsed", Order = 16)]
        public string LanguageUsed { get; set; }

        [JsonProperty(PropertyName = "logicalProcessorCount", Order = 17)]
        public int LogicalProcessorCount { get; set; }

        [JsonProperty(PropertyName = "physicalProcessorCount", Order = 18)]
        public int PhysicalProcessorCount { get; set; }

        /// <summary>
        /// Names another install by id and machine name. It is null when the key is absent.
        /// </summary>
        [JsonProperty(PropertyName = "takeOverInstall", Order = 20)]
        public SmsInstallContract TakeOverInstall { get; set; }

        [JsonProperty(PropertyName = "moduleProductCode", Order = 21)]
        public string ModuleProductCode { get; set; }
    }
}
