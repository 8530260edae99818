/*
 * Json.NET converter that claims it can neither read nor write, so the serializer falls back to
 * its own default handling for whatever it is attached to.
 */
using System;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core.Json
{
   public class ForceDefaultConverter : JsonConverter
   {
      public override bool CanRead => false;
      public override bool CanWrite => false;

      /// <summary>
      /// This throws on any call, so the converter cannot be added to a list that the serializer
      /// queries through CanConvert.
      /// </summary>
      public override bool CanConvert( Type objectType )
      {
         throw new NotSupportedException();
      }
      public override object ReadJson( JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer )
      {
         throw new NotSupportedException();
      }

      public override void WriteJson( JsonWriter writer, object value, JsonSerializer serializer )
      {
         throw new NotSupportedException();
      }
   }
}
