using SelnoRix.WebPlatform.Services.Contracts.Devices;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// UserHeartbeatContract contains methods and properties relating to user's heartbeat status (connection to WebPlatform)
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class UserHeartbeatContract : BaseHeartbeatContract
    {
        
        #region Legacy
        /// <summary>
        /// Unlike UserContract, where userId is Required.Always, here it is optional, so a
        /// heartbeat without userId deserializes with UserId left at 0.
        /// </summary>
        [JsonProperty(PropertyName = "userId", Required = Required.Default, Order = 10)]
        public int UserId { get; set; }

        #endregion

        /// <summary>
        /// Position Accuracy (in Meters).
        /// </summary>
        [JsonProperty(PropertyName = "positionAccuracy", Required = Required.Default, Order = 11)]
        public double? PositionAccuracy { get; set; }
    }
}
