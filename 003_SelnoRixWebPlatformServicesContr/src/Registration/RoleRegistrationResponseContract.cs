/*
 * Reports whether a role registered and which event id it was given. isRegistered and roleEventId
 * must both be present and non-null when read. The consumer and version strings are optional and
 * default to null.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Registration
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public sealed class RoleRegistrationResponseContract : BaseContract
    {
        [JsonProperty(PropertyName = "isRegistered", Required = Required.Always, Order = 0)]
        public bool IsRegistered { get; set; }

        [JsonProperty(PropertyName = "roleEventId", Required = Required.Always, Order = 1)]
        public long RoleEventId { get; set; }

        [JsonProperty(PropertyName = "consumerName", Required = Required.Default, Order = 2)]
        public string ConsumerName { get; set; }

        [JsonProperty(PropertyName = "consumerVersion", Required = Required.Default, Order = 3)]
        public string ConsumerVersion { get; set; }

        [JsonProperty(PropertyName = "selnoRixVersion", Required = Required.Default, Order = 4)]
        public string SelnoRixVersion { get; set; }
    }
}
