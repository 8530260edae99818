/*
 * Extends the finalize contract with a wait timeout in seconds; Order 10 places it after the three
 * inherited fields in the JSON.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.DisplaySync
{
    [JsonObject(MemberSerialization.OptIn)]
    public class DataPulseFinalizeResponseContract : DataPulseFinalizeContract
    {
        [JsonProperty(Order = 10, Required = Required.Always, PropertyName = "finalizationWaitTimeoutSeconds")]
        public int FinalizationWaitTimeoutSeconds { get; set; }
    }
}
