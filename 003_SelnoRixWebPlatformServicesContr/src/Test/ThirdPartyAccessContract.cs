using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// The third party access contract.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ThirdPartyAccessContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the public access key.
        /// </summary>
        /// <value>
        /// The public access key.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "publicAccessKey")]
        public string PublicAccessKey { get; set; }

        /// <summary>
        /// Gets or sets the private access key.
        /// </summary>
        /// <value>
        /// The private access key.
        /// </value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "privateAccessKey")]
        public Guid PrivateAccessKey { get; set; }

        /// <summary>
        /// Gets or sets the application name.
        /// </summary>
        /// <value>
        /// The application name.
        /// </value>
        [JsonProperty(
            Order = 2,
            Required = Required.Always,
            PropertyName = "applicationName")]
        public string ApplicationName { get; set; }
    }
}
