/*
 * Carries an agronomic payload string under the key data, which Required.Always makes mandatory
 * and non-null in both directions.
 */
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Agronomic.Transfer
{
    [JsonObject(MemberSerialization.OptIn)]
    public class SelnoRixTransferContract : BaseStandardContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Always, PropertyName = "data")]
        public string AgronomicDataPayload { get; set; }
    }
}
