/*
 * Holds a postal address as JSON: an id, creation and modification dates, country, province and
 * city names with country and province codes, two street lines and a postal code. The id, dates,
 * first street line and country code are Required.Always; the remaining keys must be present but
 * may carry null.
 */
using System;
using Newtonsoft.Json;

namespace SelnoRix.WebPlatform.Services.Contracts.Common
{
    /// <summary>
    /// LineOne and CountryCode are strings under Required.Always, so Json.NET throws when either is
    /// null, whether serializing or deserializing. A null in Country, Province, City, LineTwo,
    /// PostalCode or ProvinceCode is accepted as long as the key appears. A payload that leaves out
    /// lineTwo entirely is still rejected.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class AddressContract : BaseContract
    {
        /// <summary>
        /// </summary>
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "addressId")]
        public int AddressId { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Always, PropertyName = "dateCreated")]
        public DateTime DateCreated { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.Always, PropertyName = "dateModified")]
        public DateTime DateModified { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.AllowNull, PropertyName = "country")]
        public String Country { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.AllowNull, PropertyName = "province")]
        public String Province { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 3, Required = Required.AllowNull, PropertyName = "city")]
        public String City { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 4, Required = Required.Always, PropertyName = "lineOne")]
        public String LineOne { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 5, Required = Required.AllowNull, PropertyName = "lineTwo")]
        public String LineTwo { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 6, Required = Required.AllowNull, PropertyName = "postalCode")]
        public String PostalCode { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 7, Required = Required.Always, PropertyName = "countryCode")]
        public String CountryCode { get; set; }

        /// <summary>
        /// </summary>
        [JsonProperty(Order = 8, Required = Required.AllowNull, PropertyName = "provinceCode")]
        public String ProvinceCode { get; set; }
    }
}
