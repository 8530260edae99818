/*
 * Returns a single page count, serialized under the name pages.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using Newtonsoft.Json;

    public class IlfPageCountContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.DisallowNull, PropertyName = "pages")]
        public int Pages { get; set; }
    }
}
