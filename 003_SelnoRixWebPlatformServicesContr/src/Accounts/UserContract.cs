using SelnoRix.WebPlatform.Services.Contracts.Security;
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.Accounts
{
    /// <summary>
    /// UserContract contains all pertinent user information, including credentials for authentication.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class UserContract : BaseContract, ISecurePropertyContract
    {
        /// <summary>
        /// The domain id of the user.
        /// </summary>
        [JsonProperty(PropertyName = "accountDomainId", Required = Required.Always, Order = 0)]
        public int AccountDomainId { get; set; }

        /// <summary>
        /// The user name of the user.
        /// </summary>
        [JsonProperty(PropertyName = "userName", Required = Required.Always, Order = 1)]
        public string UserName { get; set; }

        /// <summary>
        /// The display name of the user.
        /// </summary>
        [JsonProperty(PropertyName = "displayName", Required = Required.AllowNull, Order = 2)]
        public string DisplayName { get; set; }

        /// <summary>
        /// The user's email address.
        /// </summary>
        [JsonProperty(PropertyName = "emailAddress", Required = Required.AllowNull, Order = 3)]
        public string EmailAddress { get; set; }

        /// <summary>
        /// The user's creation date.
        /// </summary>
        [JsonProperty(PropertyName = "dateCreated", Required = Required.Always, Order = 4)]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// The user's last modified date.
        /// </summary>
        [JsonProperty(PropertyName = "dateModified", Required = Required.Always, Order = 5)]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// The users first name.
        /// </summary>
        [JsonProperty(PropertyName = "firstName", Required = Required.AllowNull, Order = 6)]
        public string FirstName { get; set; }

        /// <summary>
        /// The users last name.
        /// </summary>
        [JsonProperty(PropertyName = "lastName", Required = Required.AllowNull, Order = 7)]
        public string LastName { get; set; }

        /// <summary>
        /// The users office phone number.
        /// </summary>
        [JsonProperty(PropertyName = "workPhone", Required = Required.AllowNull, Order = 8)]
        public string WorkPhone { get; set; }

        /// <summary>
        /// The users mobile phone number.
        /// </summary>
        [JsonProperty(PropertyName = "mobilePhone", Required = Required.AllowNull, Order = 9)]
        public string MobilePhone { get; set; }

        /// <summary>
        /// The user's web service password.
        /// </summary>
        [JsonProperty(PropertyName = "webPassword", Required = Required.AllowNull, Order = 10)]
        [SecureContractProperty]
        public string WebServicePassword { get; set; }

        /// <inheritdoc />
        public override string ToString()
        {
            // Masks the password only while the base string is built. The real value is held in a
            // local and put back afterwards, so the instance is left as it was. A null or
            // whitespace password shows as empty, so the output reveals whether one was set but
            // never its text. This swap mutates the instance, so it is not safe for threads that
            // read the password at the same moment.
            var pwd = WebServicePassword;
            WebServicePassword = string.IsNullOrWhiteSpace(pwd) ? string.Empty : "****";
            // The base implementation is expected to read WebServicePassword from this instance,
            // which is why it is swapped rather than copied.
            var s = base.ToString();
            // Restore before returning so that later serialization still sends the real password.
            WebServicePassword = pwd;
            return s;
        }

        #region Legacy

        /// <summary>
        /// The legacy ID of the user.
        /// </summary>
        [JsonProperty(PropertyName = "userId", Required = Required.Always, Order = 11)]
        public int UserId { get; set; }

        #endregion

        /// <summary>
        /// The unique Id of the user.
        /// </summary>
        [JsonProperty(PropertyName = "uniqueId", Required = Required.Default, Order = 12)]
        public Guid UniqueId { get; set; }

        /// <summary>
        /// Get an empty or rigged instance of this class.
        /// </summary>
        public static UserContract Empty => new UserContract
        {
            UserId = 0,
            AccountDomainId = 0,
            UserName = "Empty",
            DateCreated = DateTime.UtcNow,
            DateModified = DateTime.UtcNow
        };
    }
}
