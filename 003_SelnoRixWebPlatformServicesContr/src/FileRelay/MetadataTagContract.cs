/*
 * A typed metadata tag with an optional value and unique id. It can be built through constructors,
 * a factory or a copy constructor, and a static comparison orders tags by type and then by value.
 */
using BrateRel.Shared.Core.Json;
using Newtonsoft.Json;
using System;

namespace SelnoRix.WebPlatform.Services.Contracts.FileRelay
{
    [JsonObject(MemberSerialization.OptIn)]
    public class MetadataTagContract : BaseContract
    {
        public MetadataTagContract()
        {

        }

        public MetadataTagContract(FileTagType tagType, string value, Guid? uniqueId = null)
        {
            TagType = tagType;
            Value = value;
            UniqueId = uniqueId;
        }

        public static MetadataTagContract Create(FileTagType tagType, string value, Guid? uniqueId = null)
        {
            return new MetadataTagContract(tagType, value, uniqueId);
        }

        /// <summary>
        /// A null source yields a tag with the default type and a null value and id, rather than an
        /// exception.
        /// </summary>
        public MetadataTagContract(MetadataTagContract other)
        {
            if (other != null)
            {
                TagType = other.TagType;
                Value = other.Value;
                UniqueId = other.UniqueId;
            }
        }

        [JsonConverter(typeof(SafeStringEnumConverter))]
        [JsonProperty(Order = 0, Required = Required.Always, PropertyName = "type")]
        public FileTagType TagType { get; set; }

        [JsonProperty(Order = 1, Required = Required.Default, PropertyName = "value")]
        public string Value { get; set; }

        [JsonProperty(Order = 2, Required = Required.Default, PropertyName = "uniqueId")]
        public Guid? UniqueId { get; set; }

        /// <summary>
        /// Orders nulls first, then by TagType's underlying enum value, then by Value ignoring case
        /// under the invariant culture. For example, two tags of the same type with values "abc"
        /// and "ABC" compare as 0, and a null Value sorts before any text. The signature fits
        /// Comparison&lt;MetadataTagContract&gt;.
        /// </summary>
        public static int Compare(MetadataTagContract x, MetadataTagContract y)
        {
            if (ReferenceEquals(x, y))
            {
                return 0;
            }

            if (x == null)
            {
                return -1;
            }

            if (y == null)
            {
                return 1;
            }

            var result = x.TagType.CompareTo(y.TagType);
            if (result == 0)
            {
                result = StringComparer.InvariantCultureIgnoreCase.Compare(x.Value, y.Value);
            }

            return result;
        }
    }
}
