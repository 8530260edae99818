using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.ThirdParty
{
    /// <summary>
    /// Represents a John Deere organization.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class JohnDeereOrganizationContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the native identifier.
        /// </summary>
        /// <value>
        /// The native identifier.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "nativeId")]
        public long NativeId { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "name")]
        public string Name { get; set; }
    }
}
