using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// The legend preferences contract.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class LegendPreferencesContract : AccountIdContract
    {
        /// <summary>
        /// Gets or sets the legend preference data.
        /// </summary>
        /// <value>
        /// The legend preference data.
        /// </value>
        [JsonProperty(
            Order = 10,
            Required = Required.Default,
            PropertyName = "legendPreferenceData")]
        public string LegendPreferenceData { get; set; }

        /// <summary>
        /// Gets or sets the data definition id.
        /// </summary>
        /// <value>
        /// The data definition id.
        /// </value>
        [JsonProperty(
            Order = 11,
            Required = Required.Default,
            PropertyName = "dataDefinitionId")]
        public string DataDefinitionId { get; set; }

        /// <summary>
        /// Gets or sets the operation type id.
        /// </summary>
        /// <value>
        /// The operation type id.
        /// </value>
        [JsonProperty(
            Order = 12,
            Required = Required.Default,
            PropertyName = "operationTypeId")]
        public string OperationTypeId { get; set; }

        /// <summary>
        /// Gets or sets the product type id.
        /// </summary>
        /// <value>
        /// The product type id.
        /// </value>
        [JsonProperty(
            Order = 13,
            Required = Required.Default,
            PropertyName = "productTypeId")]
        public string ProductTypeId { get; set; }
    }
}
