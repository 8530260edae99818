using SelnoRix.WebPlatform.Services.Contracts.Accounts;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Test
{
    /// <summary>
    /// Request contract for adding a user to an existing account. Every field is Required.Always,
    /// so a payload missing any one of them fails deserialization. Password is a plain string here
    /// and, unlike CreateAccountContract, ToString does not mask it.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class AddUserContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the account id.
        /// </summary>
        /// <value>
        /// The account id.
        /// </value>
        [JsonProperty(
            Order = 0,
            Required = Required.Always,
            PropertyName = "accountId")]
        public int AccountId { get; set; }

        /// <summary>
        /// Gets or sets the name of the user.
        /// </summary>
        /// <value>
        /// The name of the user.
        /// </value>
        [JsonProperty(
            Order = 1,
            Required = Required.Always,
            PropertyName = "userName")]
        public string UserName { get; set; }

        /// <summary>
        /// Gets or sets the email.
        /// </summary>
        /// <value>
        /// The email.
        /// </value>
        [JsonProperty(
            Order = 2,
            Required = Required.Always,
            PropertyName = "email")]
        public string Email { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        /// <value>
        /// The password.
        /// </value>
        [JsonProperty(
            Order = 3,
            Required = Required.Always,
            PropertyName = "password")]
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the role of the user.
        /// </summary>
        /// <value>
        /// The role.
        /// </value>
        [JsonProperty(
            Order = 4,
            Required = Required.Always,
            PropertyName = "role")]
        public string Role { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is eula accepted.
        /// </summary>
        /// <value><c>true</c> if this instance is eula accepted; otherwise, <c>false</c>.</value>
        [JsonProperty(
            Order = 5,
            Required = Required.Always,
            PropertyName = "isEulaAccepted")]
        public bool IsEulaAccepted { get; set; }
    }
}
