namespace SelnoRix.WebPlatform.Services.Contracts.OpenId
{
    using Newtonsoft.Json;

    /// <summary>
    /// The JSON web token that an OpenID provider issues to a client after a successful authentication.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class IdentityTokenContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the URL of the OpenID provider server that issued this token.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "iss")]
        public string IssuingHostAddress { get; set; }

        /// <summary>
        /// Gets or sets the unique and non-reusable subject identifier.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Always, PropertyName = "sub")]
        public string SubjectUniqueId { get; set; }

        /// <summary>
        /// Gets or sets the clientID of the RP this token is intended for.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "aud")]
        public string Audience { get; set; }

        /// <summary>
        /// Gets or sets the expiration time of this token.
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "exp")]
        public int ExpirationTimeInSecondsUtcOfUnix { get; set; }

        /// <summary>
        /// Gets or sets the time at which this token was issued.
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "iat")]
        public int IssuingTimeInSecondsUtcOfUnix { get; set; }

        /// <summary>
        /// Gets or sets the time at which the subject was authenticated.
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.Always, PropertyName = "auth_time")]
        public int SubjectAuthenticationTimeInSecondsUtcOfUnix { get; set; }

        /// <summary>
        /// Gets or sets the nonce the RP included in the authentication request, if there was one.
        /// </summary>
        [ExcludeFromSwagger]
        [JsonProperty(Order = 6, Required = Required.Default, PropertyName = "nonce", NullValueHandling = NullValueHandling.Ignore)]
        public string Nonce { get; set; }

        /// <summary>
        /// Gets or sets the full name of the subject, if known.
        /// </summary>
        [JsonProperty(Order = 7, Required = Required.Default, PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string DisplayName { get; set; }

        /// <summary>
        /// Gets or sets the first name of the subject, if known.
        /// </summary>
        [JsonProperty(Order = 8, Required = Required.Default, PropertyName = "given_name", NullValueHandling = NullValueHandling.Ignore)]
        public string FirstName { get; set; }

        /// <summary>
        /// Gets or sets the last name of the subject, if known.
        /// </summary>
        [JsonProperty(Order = 9, Required = Required.Default, PropertyName = "family_name", NullValueHandling = NullValueHandling.Ignore)]
        public string LastName { get; set; }

        /// <summary>
        /// Gets or sets the time, in seconds from Unix epoch, the subject's information was last changed.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "updated_at", NullValueHandling = NullValueHandling.Ignore)]
        public int? SubjectLastModifiedTimeInSecondsUtcOfUnix { get; set; }

        /// <summary>
        /// Gets or sets the email address of the subject, if known.
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "email", NullValueHandling = NullValueHandling.Ignore)]
        public string EmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the email address of the account, if known.
        /// </summary>
        [JsonProperty(Order = 12, Required = Required.Default, PropertyName = "AccountEmailAddress", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountEmailAddress { get; set; }

        /// <summary>
        /// Gets or sets the account name
        /// </summary>
        [JsonProperty(Order = 13, Required = Required.Default, PropertyName = "AccountName", NullValueHandling = NullValueHandling.Ignore)]
        public string AccountName { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred system of measure.
        /// </summary>
        [JsonProperty(Order = 14, Required = Required.Default, PropertyName = "SystemOfMeasure", NullValueHandling = NullValueHandling.Ignore)]
        public string SystemOfMeasure { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred contact phone number.
        /// </summary>
        /// <remarks>
        /// Expected to follow E.164 numbering convention.
        /// </remarks>
        [JsonProperty(Order = 15, Required = Required.Default, PropertyName = "phone_number", NullValueHandling = NullValueHandling.Ignore)]
        public string PhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred work phone number, if known.
        /// </summary>
        /// <remarks>
        /// Expected to follow E.164 numbering convention.
        /// </remarks>
        [JsonProperty(Order = 16, Required = Required.Default, PropertyName = "work_phone_number", NullValueHandling = NullValueHandling.Ignore)]
        public string WorkPhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred mobile phone number, if known.
        /// </summary>
        /// <remarks>
        /// Expected to follow E.164 numbering convention.
        /// </remarks>
        [JsonProperty(Order = 17, Required = Required.Default, PropertyName = "mobile_phone_number", NullValueHandling = NullValueHandling.Ignore)]
        public string MobilePhoneNumber { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred mailing address, if known.
        /// </summary>
        /// <remarks>
        /// The body of this data structure is loosely modeled after the OpenID Connect Messages 1.0 specification.
        /// </remarks>
        [JsonProperty(Order = 100, Required = Required.Default, PropertyName = "address", NullValueHandling = NullValueHandling.Ignore)]
        public OpenIdAddressContract Address { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred billing address, if known.
        /// </summary>
        /// <remarks>
        /// The body of this data structure is loosely modeled after the OpenID Connect Messages 1.0 specification.
        /// </remarks>
        [JsonProperty(Order = 101, Required = Required.Default, PropertyName = "billing_address", NullValueHandling = NullValueHandling.Ignore)]
        public OpenIdAddressContract BillingAddress { get; set; }

        /// <summary>
        /// Gets or sets the subject's preferred shipping address, if known.
        /// </summary>
        /// <remarks>
        /// The body of this data structure is loosely modeled after the OpenID Connect Messages 1.0 specification.
        /// </remarks>
        [JsonProperty(Order = 102, Required = Required.Default, PropertyName = "shipping_address", NullValueHandling = NullValueHandling.Ignore)]
        public OpenIdAddressContract ShippingAddress { get; set; }
    }
}
