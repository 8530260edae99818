/*
 * Asks for a contact to be verified by unique id, e-mail address, or both.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Contacts
{
    /// <summary>
    /// Both keys are optional; a missing uniqueId stays null rather than becoming Guid.Empty.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ContactVerificationRequestContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid? UniqueId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "emailAddress")]
        public String EmailAddress { get; set; }
    }
}
