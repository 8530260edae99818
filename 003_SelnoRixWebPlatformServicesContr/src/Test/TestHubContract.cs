using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// A contract for testing hubs.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TestHubContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the name of the hub.
        /// </summary>
        /// <value>
        /// The name of the hub.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "hubName")]
        public string HubName { get; set; }

        /// <summary>
        /// Gets or sets the name of the method.
        /// </summary>
        /// <value>
        /// The name of the method.
        /// </value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "methodName")]
        public string MethodName { get; set; }

        /// <summary>
        /// Gets or sets the data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        [JsonProperty(
            Order = 2,
            Required = Required.Always,
            PropertyName = "hubData")]
        public string Data { get; set; }

        /// <summary>
        /// Gets or sets the extra data.
        /// </summary>
        /// <value>
        /// The extra data.
        /// </value>
        [JsonProperty(
            Order = 3,
            Required = Required.Always,
            PropertyName = "extraData")]
        public string ExtraData { get; set; }
    }
}
