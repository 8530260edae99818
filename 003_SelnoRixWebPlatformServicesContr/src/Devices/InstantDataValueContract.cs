/*
 * Carries one named instantaneous reading: an attribute name and a numeric value. It can also
 * carry an optional product id, grouping id and controlling unit. Create fills all five properties
 * in a single call.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Devices
{
    using System;
    using Newtonsoft.Json;

    [JsonObject(MemberSerialization.OptIn)]
    public class InstantDataValueContract : BaseContract
    {
        [JsonProperty(Order = 0, Required = Required.Default, PropertyName = "attribute")]
        public string Attribute { get; set; }

        /// <summary>
        /// Value is a non-nullable double, so a missing value deserializes as 0.
        /// </summary>
        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "value")]
        public double Value { get; set; }

        /// <summary>
        /// The property ProductUniqueId is read and written under the JSON name productId.
        /// </summary>
        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "productId")]
        public Guid? ProductUniqueId { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "groupingId")]
        public string GroupingId { get; set; }

        [JsonProperty(Order = 3, Required = Required.Default, PropertyName = "controllingUnit")]
        public string ControllingUnit { get; set; }

        /// <summary>
        /// Only attribute and value must be passed; the other three arguments default to null. For
        /// example, Create("rate", 2.5) leaves the product, grouping and controlling-unit
        /// properties null.
        /// </summary>
        public static InstantDataValueContract Create(string attribute, double value, Guid? productId = null, string groupingId = null, string controllingUnit = null)
        {
            InstantDataValueContract ret = new InstantDataValueContract();

            ret.Attribute = attribute;
            ret.Value = value;
            ret.ProductUniqueId = productId;
            ret.GroupingId = groupingId;
            ret.ControllingUnit = controllingUnit;

            return ret;
        }
    }
}
