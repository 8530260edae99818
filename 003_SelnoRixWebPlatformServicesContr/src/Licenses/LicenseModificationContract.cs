namespace SelnoRix.WebPlatform.Services.Contracts.Licenses
{
    using System;
    using System.Collections.Generic;
    using SelnoRix.WebPlatform.Services.Contracts.Accounts;
    using SelnoRix.WebPlatform.Services.Contracts.Registration;
    using BrateRel.Shared.Core;
    using Newtonsoft.Json;

    /// <summary>
    /// License is the basis of access to the performance portal.
    /// A farmer’s employees, ag consultants and equipment dealers may all need different licenses to assist the farmer’s performance portal.
    /// Our licenses primarily cover two products: AgControl 400 (AC400) and the performance portal.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LicenseModificationContract : BaseContract
    {
        /// <summary>
        /// Builds a request carrying only the account id; all three lists stay null.
        /// </summary>
        public static LicenseModificationContract CreateEmpty(int testAgentAccountId)
        {
            return new LicenseModificationContract { TestAgentAccountId = testAgentAccountId };
        }

        /// <summary>
        /// Gets or sets the test agent account id.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "testAgentAccountId")]
        public int TestAgentAccountId { get; set; }

        /// <summary>
        /// Gets or sets the list of licenses to modify.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "licensesToModify")]
        public List<TestAgentLicenseContract> LicensesToModify { get; set; }

        /// <summary>
        /// Gets or sets the list of account jobs to modify.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "accountJobs")]
        public List<AccountJobContract> AccountJobs { get; set; }

        /// <summary>
        /// Gets or sets the list of sms registrations to modify.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "smsRegistrations")]
        public List<SmsRegistrationSimpleContract> SmsRegistrations { get; set; }

        /// <summary>
        /// Gets or sets the license modification search threshold.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "licenseModificationSearchThreshold")]
        public DateTime? LicenseModificationSearchThreshold { get; set; }

        /// <summary>
        /// Gets the total number of items for pagination.
        /// </summary>
        [JsonIgnore]
        public int TotalItemCount => LicensesToModify.GetSafeCount() + AccountJobs.GetSafeCount() + SmsRegistrations.GetSafeCount();
    }
}
