/*
 * Carries a contact's identifier, display name, email address and first and last names as a JSON
 * body. CloneFrom copies all five values from another instance into this one.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Contacts
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class ContactContract : BaseContract
    {
        /// <summary>
        /// DisallowNull rejects an explicit null for uniqueId but lets the property be absent,
        /// which leaves the Guid at Guid.Empty.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "uniqueId")]
        public Guid UniqueId { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "emailAddress")]
        public string EmailAddress { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "firstName")]
        public string FirstName { get; set; }

        [JsonProperty(Order = 4, Required = Required.Default, PropertyName = "lastName")]
        public string LastName { get; set; }
        
        public void CloneFrom(ContactContract other)
        {
            // A null source leaves every field as it was instead of throwing.
            if (other == null)
                return;

            UniqueId = other.UniqueId;
            DisplayName = other.DisplayName;
            EmailAddress = other.EmailAddress;
            FirstName = other.FirstName;
            LastName = other.LastName;
        }
    }
}
