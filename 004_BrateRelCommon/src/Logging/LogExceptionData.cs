/*
 * Exception snapshot for log records, serialized as JSON with short ordered names. Inner
 * exceptions nest as a list, so one instance can describe a whole exception tree. ToString returns
 * the type name plus that JSON, or an error note if serialization fails.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace BrateRel.Common.Logging
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LogExceptionData
    {
        [JsonProperty(Order = 0, PropertyName = "type")]
        public string ExceptionTypeName { get; set; }

        [JsonProperty(Order = 1, PropertyName = "message")]
        public string Message { get; set; }

        /// <summary>
        /// Metadata is serialized with the other properties, but the text rendering in LogEventData
        /// does not print it.
        /// </summary>
        [JsonProperty(Order = 2, PropertyName = "metadata")]
        public string Metadata { get; set; }

        [JsonProperty(Order = 3, PropertyName = "stack")]
        public string StackTrace { get; set; }

        [JsonProperty(Order = 4, PropertyName = "innerExceptions")]
        public List<LogExceptionData> InnerExceptions { get; set; }


        public override string ToString()
        {
            try
            {
                return string.Format("{0}:{1}", GetType(), JsonConvert.SerializeObject(this, Formatting.None));
            }
            catch (global::System.Exception x)
            {
                return string.Format("{0}:{1}: {2}", GetType(), "Unable to serialize this object.", x.Message);
            }
        }
    }
}
