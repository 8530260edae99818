using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts
{
    /// <summary>
    /// A response wrapper that provides standard results for every service call.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class StandardContract<T>
        : BaseStandardContract
        where T : BaseContract
    {
        /// <summary>
        /// Gets or sets the request data.
        /// </summary>
        /// <value>
        /// The data.
        /// </value>
        [JsonProperty(
            Order = 10,
            Required = Required.AllowNull,
            PropertyName = "data")]
        public T Data { get; set; }
    }
}
