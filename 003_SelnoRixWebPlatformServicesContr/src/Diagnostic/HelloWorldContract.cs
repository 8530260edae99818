/*
 * Returns the caller's identity for a diagnostic greeting: user name and email, account domain,
 * billing account and consumer application. It may also include the consumer's public key, the
 * consumer version and the platform version.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Diagnostic
{
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class HelloWorldContract : BaseContract
    {
        /// <summary>
        /// The user name, account domain name, billing account name and consumer application name
        /// all use Required.Always. Deserialization fails if any of them is missing or null.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "userEmail")]
        public string UserEmail { get; set; }

        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "accountDomainName")]
        public string AccountDomainName { get; set; }

        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "billingAccountName")]
        public string BillingAccountName { get; set; }

        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "consumerApplicationName")]
        public string ConsumerApplicationName { get; set; }

        [JsonProperty(Order = 5, Required = Required.Default, PropertyName = "consumerPublicKey")]
        public string ConsumerPublicKey { get; set; }
		
        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "consumerVersion")]
        public string ConsumerVersion { get; set; }
		
        /// <summary>
        /// The platform version is a plain string here, whereas ActiveDevicesResponseContract
        /// carries it as a VersionContract.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "selnoRixVersion")]
        public string SelnoRixVersion  { get; set; }
    }
}
