namespace SelnoRix.WebPlatform.Services.Contracts.OpenId
{
    using Newtonsoft.Json;

    /// <summary>
    /// A mailing address structure.
    /// </summary>
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class OpenIdAddressContract : BaseContract
    {
        /// <summary>
        /// Gets or sets the street address line.
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "street_address")]
        public string StreetAddress { get; set; }

        /// <summary>
        /// Gets or sets the city the address belongs to.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "locality")]
        public string City { get; set; }

        /// <summary>
        /// Gets or sets the postal code for the address.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "postal_code")]
        public string PostalCode { get; set; }

        /// <summary>
        /// Gets or sets the ISO 3166 Alpha 2 country code for the address.
        /// </summary>
        [JsonProperty(Order = 10, Required = Required.Default, PropertyName = "country_alpha_two")]
        public string CountryCode { get; set; }

        /// <summary>
        /// Gets or sets the ISO 3166-2 code of the provice or territoty for the address.
        /// </summary>
        [JsonProperty(Order = 11, Required = Required.Default, PropertyName = "province_code", NullValueHandling = NullValueHandling.Ignore)]
        public string ProvinceCode { get; set; }

        /// <summary>
        /// Gets or sets the name of the country for the address.
        /// </summary>
        [JsonProperty(Order = 20, Required = Required.Default, PropertyName = "country", NullValueHandling = NullValueHandling.Ignore)]
        public string Country { get; set; }

        /// <summary>
        /// Gets or sets the name of the provice or territoty for the address.
        /// </summary>
        [JsonProperty(Order = 21, Required = Required.Default, PropertyName = "region", NullValueHandling = NullValueHandling.Ignore)]
        public string ProvinceName { get; set; }
    }
}
