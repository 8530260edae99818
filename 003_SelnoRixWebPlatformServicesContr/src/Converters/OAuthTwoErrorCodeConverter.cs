/*
 * Converts OAuthTwoErrorCode values to and from lower snake-case JSON strings. WriteJson lowers
 * the enum name and puts an underscore before each inner capital letter. ReadJson reverses this by
 * stripping underscores and parsing without regard to case, and it also accepts null and integer
 * tokens. CanConvert limits the converter to that one enum type, which is cached in s_Type.
 */
namespace SelnoRix.WebPlatform.Services.Contracts.Converters
{
    using System;
    using System.Linq;
    using System.Text;
    using Errors;
    using Newtonsoft.Json;
    using BrateRel.Shared.Core;

    public class OAuthTwoErrorCodeConverter : JsonConverter
    {
        private static readonly Type s_Type = typeof (OAuthTwoErrorCode);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            if (value == null)
            {
                writer.WriteNull();
                return;
            }

            var errorCode = (OAuthTwoErrorCode) value;
            // The default enum value is written as an empty string, not as its name.
            if (errorCode == default(OAuthTwoErrorCode))
            {
                writer.WriteValue(string.Empty);
                return;
            }

            // The capacity of 32 is only an initial size, and the builder grows if a name needs
            // more.
            var builder = new StringBuilder(errorCode.ToString(), 32);
            // The first letter is lowered without an underscore, so no leading underscore appears.
            builder[0] = char.ToLowerInvariant(builder[0]);
            for (var index = 1; index < builder.Length; index++)
            {
                var character = builder[index];
                // After the insert, the lowered letter moves to index + 1, and the next pass sees
                // it as lowercase, so it is never handled twice. For example, "AbcDef" lowers 'D'
                // at index 3 and inserts '_' there, giving "abc_def".
                if (char.IsUpper(character))
                {
                    builder[index] = char.ToLowerInvariant(character);
                    builder.Insert(index, '_');
                }
            }

            writer.WriteValue(builder.ToString());
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
                return OAuthTwoErrorCode.None;

            if (reader.TokenType == JsonToken.String)
            {
                var readerValue = reader.Value as string;
                if (string.IsNullOrWhiteSpace(readerValue))
                {
                    return OAuthTwoErrorCode.None;
                }

                // Removing underscores lets "abc_def" match a member named AbcDef, because the
                // parse ignores case.
                readerValue = readerValue.Trim().Replace("_", string.Empty);
                OAuthTwoErrorCode errorCode;
                if (Enum.TryParse(readerValue, true, out errorCode))
                    return errorCode;
            }
            else
            {
                if (reader.TokenType == JsonToken.Integer)
                {
                    var integerValue = reader.Value;

                    Guard.IsNotNull(integerValue, "readerValue");
                    // Enum.ToObject does not check that the number matches a defined member.
                    return (OAuthTwoErrorCode) Enum.ToObject(s_Type, integerValue);
                }
            }

            // Strings that fail to parse, and any token that is not null, a string or an integer,
            // end here.
            throw new FormatException($"Unable to create OAuthTwoErrorCode from {reader.Value}");
        }

        public override bool CanConvert(Type objectType)
        {
            return objectType == s_Type;
        }
    }
}
