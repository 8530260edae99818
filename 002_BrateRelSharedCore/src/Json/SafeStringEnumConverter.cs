/*
 * Enum converter that lets unrecognized enum text through without failing deserialization.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Shared.Core.Json
{
   public class SafeStringEnumConverter : StringEnumConverter
   {
      public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
      {
         try
         {
            return base.ReadJson( reader, objectType, existingValue, serializer );
         }
         catch ( JsonSerializationException )
         {
            // Returns the value the serializer passed in instead of throwing, so an unknown value
            // leaves that value in place.
            return existingValue;
         }
      }
   }
}
