using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// Request contract telling the service how long to disable a task.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class DisableTaskContract : BaseContract
    {
        /// <summary>
        /// Needed for deserialization. MinutesToDisableTask stays 0 until it is set.
        /// </summary>
        public DisableTaskContract()
        {
        }

        /// <summary>
        /// The value is stored as given, with no range check, so zero or negative values pass
        /// through.
        /// </summary>
        public DisableTaskContract(int minutesToDisableTask)
        {
            MinutesToDisableTask = minutesToDisableTask;
        }

        /// <summary>
        /// Gets or sets the minutes to disable task.
        /// </summary>
        /// <value>
        /// The minutes to disable task.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "minutesToDisableTask")]
        public int MinutesToDisableTask { get; set; }
    }
}
