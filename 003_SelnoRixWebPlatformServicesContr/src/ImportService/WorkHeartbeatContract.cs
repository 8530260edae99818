namespace SelnoRix.WebPlatform.Services.Contracts.ImportService
{
    using System;
    using Newtonsoft.Json;

    /// <summary>
    /// A heartbeat message from a task of the import service.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class WorkHeartbeatContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the role event identifier
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "roleEventId")]
        public long RoleEventId { get; set; }

        /// <summary>
        /// Gets or sets the task name.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "taskName")]
        public string TaskName { get; set; }

        /// <summary>
        /// Gets or sets the heartbeat result.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "isSuccess")]
        public bool IsSuccess { get; set; }

        /// <summary>
        /// Gets or sets processing time stamp
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "processDate")]
        public DateTime ProcessDate { get; set; }
    }
}
