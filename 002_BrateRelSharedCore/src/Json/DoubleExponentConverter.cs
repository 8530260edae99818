/*
 * Json.NET converter that writes double and nullable double values as strings in exponent notation
 * with fifteen decimal places, using invariant culture. For example, 1234.5 is written as
 * "1.234500000000000E+003". On reading, only a null token or such a string is accepted.
 */
using System;
using System.Globalization;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core.Json
{
   public sealed class DoubleExponentConverter : JsonConverter
   {
      public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
      {
         if ( value == null )
         {
            writer.WriteNull();
            return;
         }

         var dValue = (double)value;

         writer.WriteValue( dValue.ToString( "E15", CultureInfo.InvariantCulture ) );
      }

      public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
      {
         if ( reader.TokenType == JsonToken.Null )
            return null;

         if ( reader.TokenType == JsonToken.String )
         {
            if ( double.TryParse( reader.Value?.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out var dValue ) )
               return dValue;

            // A string that does not parse becomes NaN rather than raising an error.
            return double.NaN;
         }

         // A bare JSON number also reaches this line, because only string tokens are accepted.
         throw new InvalidOperationException( "Unsupported JSON data." );
      }

      public override bool CanConvert( Type objectType )
      {
         return objectType == typeof( double ) || objectType == typeof( double? );
      }
   }
}
