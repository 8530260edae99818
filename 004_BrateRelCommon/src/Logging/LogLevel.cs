/*
 * Severity levels serialized by name: Unknown through Fatal are 0–5, Special is 10 and Custom is
 * 15.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Common.Logging
{
    [JsonConverter(typeof(StringEnumConverter))]
    public enum LogLevel
    {
        Unknown,
        Debug,
        Info,
        Warn,
        Error,
        Fatal,
        Special = 10,
        Custom = 15,
    }
}
