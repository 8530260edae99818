namespace SelnoRix.WebPlatform.Services.Contracts.Microservices
{
    using Newtonsoft.Json;

    /// <summary>
    /// Holds the variable base host url for all microsevice hosts/machines
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class ServiceUrlDirectoryContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the url for display cast repositories
        /// </summary>
        [JsonProperty(Order = 1, PropertyName = "displayCastSetupSyncUrl")]
        public string DisplayCastSetupSyncUrl { get; set; }

        /// <summary>
        /// Gets or sets the url to acquire firmware update packages
        /// </summary>
        [JsonProperty(Order = 2, PropertyName = "firmwareUpdateRepositoryUrl")]
        public string FirmwareUpdateRepositoryUrl { get; set; }

        /// <summary>
        /// Gets or sets the url for help casts
        /// </summary>
        [JsonProperty(Order = 3, PropertyName = "helpCastUrl")]
        public string HelpCastUrl { get; set; }

        /// <summary>
        /// Gets or sets the application insights connection string
        /// </summary>
        [JsonProperty(Order = 4, PropertyName = "applicationInsightsConnectionString")]
        public string ApplicationInsightsConnectionString { get; set; }
    }
}
