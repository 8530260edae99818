/*
 * Identifies one install by its Guid and machine name. It can be built directly or through one of
 * two factory methods.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using System;
    using BrateRel.Shared.Core.Attributes;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class SmsInstallContract : BaseContract
    {
        [JsonProperty(PropertyName = "installId", Order = 0)]
        public Guid InstallId { get; set; }

        [JsonProperty(PropertyName = "machineName", Order = 1)]
        public string MachineName { get; set; }

        public static SmsInstallContract Create([NotNull] SmsRegistrationConflictContract conflict)
        {
            return new SmsInstallContract
            {
                InstallId = conflict.InstallId,
                MachineName = conflict.MachineName,
            };
        }

        /// <summary>
        /// A request with no installId yields Guid.Empty here, because GetValueOrDefault maps a
        /// null Guid? to the default value.
        /// </summary>
        public static SmsInstallContract Create([NotNull] SmsRegistrationContract contract)
        {
            return new SmsInstallContract
            {
                InstallId = contract.InstallId.GetValueOrDefault(),
                MachineName = contract.MachineName,
            };
        }
    }
}
