/*
 * Wraps a single state string, which deserialization rejects if it is sent as an explicit null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptOut)]
    public class VenomAuthenticationContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "state")]
        public string State { get; set; }
    }
}
