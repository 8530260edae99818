/*
 * Holds a compact view of one registration: its install, machine, version and licenses. It can be
 * copied from another instance. Only the licenses member must be present on read, and even that
 * may be null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using SelnoRix.WebPlatform.Services.Contracts.Licenses;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SmsRegistrationSimpleContract : BaseContract
    {
        public SmsRegistrationSimpleContract()
        {
            
        }

        /// <summary>
        /// A null source leaves every member at its default. Scalars and strings are assigned
        /// directly. The license list is rebuilt instead of shared, with each entry passed through
        /// new LicenseContract(l). Adding or removing licenses on the copy therefore leaves the
        /// source list unchanged.
        /// </summary>
        public SmsRegistrationSimpleContract(SmsRegistrationSimpleContract toCopy)
        {
            if (toCopy == null)
            {
                return;
            }

            InstallId = toCopy.InstallId;
            MachineName = toCopy.MachineName;
            ComputerConfigurationHashValue = toCopy.ComputerConfigurationHashValue;
            SmsVersion = toCopy.SmsVersion;
            MajorVersion = toCopy.MajorVersion;
            LastRegistrationTime = toCopy.LastRegistrationTime;
            List<LicenseContract> licenses = toCopy.Licenses;

            // A null source list stays null on the copy, while an empty one becomes a new empty
            // list. For example, a source with two licenses gives a list of capacity 2 holding two
            // new entries.
            if (licenses != null)
            {
                Licenses = new List<LicenseContract>(licenses.Count);

                if (licenses.Count > 0)
                {
                    Licenses.AddRange(licenses.Select(l => new LicenseContract(l)));
                }
            }
        }

        [JsonProperty(PropertyName = "installId", Order = 0)]
        public Guid InstallId { get; set; }

        [JsonProperty(PropertyName = "machineName", Order = 1)]
        public string MachineName { get; set; }

        [JsonProperty(PropertyName = "computerConfigurationHashValue", Order = 2)]
        public int ComputerConfigurationHashValue { get; set; }

        [JsonProperty(PropertyName = "smsVersion", Order = 3)]
        public string SmsVersion { get; set; }

        [JsonProperty(PropertyName = "majorVersion", Order = 4)]
        public int MajorVersion { get; set; }

        [JsonProperty(PropertyName = "lastRegistrationTime", Order = 5)]
        public DateTime LastRegistrationTime { get; set; }

        [JsonProperty(PropertyName = "licenses", Required = Required.AllowNull, Order = 10)]
        public List<LicenseContract> Licenses { get; set; }
    }
}
