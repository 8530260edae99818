/*
 * Carries basic user identity details. The username key must be present and non-null when read.
 * The first name, last name, display name and email strings are optional and default to null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Security
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class UserBasicContract : BaseContract
    {
        /// <summary>
        /// The JSON key is all-lowercase username, while the property is UserName.
        /// </summary>
        [JsonProperty(PropertyName = "username", Required = Required.Always, Order = 0)]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "firstName", Required = Required.Default, Order = 1)]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "lastName", Required = Required.Default, Order = 2)]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "displayName", Required = Required.Default, Order = 3)]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "emailAddress", Required = Required.Default, Order = 4)]
        public string EmailAddress { get; set; }
    }
}
