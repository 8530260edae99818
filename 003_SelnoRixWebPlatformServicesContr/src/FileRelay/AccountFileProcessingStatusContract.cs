namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// A status of uploaded files and processing status.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AccountFileProcessingStatusContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the account identifier for the reportCounts
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "accountId")]
        public int AccountId { get; set; }
        
        /// <summary>
        /// Gets or sets the total number of items tracked
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "totalCount")]
        public int TotalCount { get; set; }

        /// <summary>
        /// Gets or sets the total number of in flight items tracked
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "totalInFlightItemCount")]
        public int TotalInFlightItemCount { get; set; }

        /// <summary>
        /// Gets or sets the count of in flight items, by task type.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "inFlightTaskTypeToCountMap")]
        public Dictionary<string, int> InFlightTaskTypeToCountMap { get; set; }

        /// <summary>
        /// Gets or sets the count of completed items, by task type.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "completedTaskTypeToCountMap")]
        public Dictionary<string, int> CompletedTaskTypeToCountMap { get; set; }

        /// <summary>
        /// Gets or sets the count of failed items, by task type.
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Always, PropertyName = "failedTaskTypeToCountMap")]
        public Dictionary<string, int> FailedTaskTypeToCountMap { get; set; }
    }
}
