/*
 * Log record that serializes to compact JSON with short, ordered property names, converts itself
 * to log4net LoggingEventData, and renders a plain-text line through a replaceable formatter
 * delegate. With MemberSerialization.OptIn, only members marked JsonProperty are serialized, so
 * ExceptionString and the formatter travel separately. Cloning is a JSON round trip followed by
 * copying those two members by hand.
 */
using System;
using System.Text;
using BrateRel.Shared.Core;
using log4net.Core;
using Newtonsoft.Json;
using JsonPropertyAttribute = Newtonsoft.Json.JsonPropertyAttribute;

namespace BrateRel.Common.Logging
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LogEventData : ICloneable, IConcreteCloneable<LogEventData>
    {
        [JsonIgnore]
        private Func<string> m_FormattedMessageFunction;

        public LogEventData()
        {
            m_FormattedMessageFunction = GetFormattedMessage;
        }

        [JsonProperty(Order = 0, PropertyName = "thread")]
        public int ManagedThreadId { get; set; }

        [JsonProperty(Order = 1, PropertyName = "context")]
        public int ContextId { get; set; }
        
        [JsonProperty(Order = 2, PropertyName = "time")]
        public DateTime Timestamp { get; set; }

        [JsonProperty(Order = 3, PropertyName = "level")]
        public LogLevel Level { get; set; }

        [JsonProperty(Order = 4, PropertyName = "levelName")]
        public string LogLevel { get; set; }

        [JsonProperty(Order = 5, PropertyName = "logName")]
        public string LoggerName { get; set; }

        [JsonProperty(Order = 6, PropertyName = "message")]
        public string UnformattedMessage { get; set; }

        [JsonProperty(Order = 7, PropertyName = "userName")]
        public string UserName { get; set; }

        [JsonProperty(Order = 8, PropertyName = "exception")]
        public LogExceptionData ExceptionData { get; set; }

        [JsonIgnore]
        public string ExceptionString { get; set; }


        [JsonIgnore]
        public Func<string> FormattedMessageFunc
        {
            get
            {
                // The getter and the setter both fall back to GetFormattedMessage. Assigning null
                // restores the default rather than turning formatting off, and the property never
                // returns null.
                if (m_FormattedMessageFunction == null) return GetFormattedMessage;
                else return m_FormattedMessageFunction;
            }
            set
            {
                if (value == null)
                {
                    m_FormattedMessageFunction = GetFormattedMessage;
                }
                else
                {
                    m_FormattedMessageFunction = value;
                }
            }
        }


        public override string ToString()
        {
            try
            {
                // Serialization errors are caught and reported in the returned text, so ToString
                // does not throw when the object cannot be serialized.
                return string.Format("{0}:{1}", GetType(), JsonConvert.SerializeObject(this, Formatting.None));
            }
            catch (Exception x)
            {
                return string.Format("{0}:{1}: {2}", GetType(), "Unable to serialize this object.", x.Message);
            }

        }

        public LoggingEventData ToLoggingEventData()
        {
            LoggingEventData result = new LoggingEventData();

            switch (Level)
            {
                case Logging.LogLevel.Debug:
                    result.Level = global::log4net.Core.Level.Debug;
                    break;
                case Logging.LogLevel.Info:
                    result.Level = global::log4net.Core.Level.Info;
                    break;
                case Logging.LogLevel.Warn:
                    result.Level = global::log4net.Core.Level.Warn;
                    break;
                case Logging.LogLevel.Error:
                    result.Level = global::log4net.Core.Level.Error;
                    break;
                case Logging.LogLevel.Fatal:
                    result.Level = global::log4net.Core.Level.Fatal;
                    break;
                // Any LogLevel other than the five listed maps to log4net's Off level.
                default:
                    result.Level = global::log4net.Core.Level.Off;
                    break;
            }
            
            // Only ExceptionString is copied; ExceptionData and ContextId do not reach the log4net
            // event.
            result.ExceptionString = ExceptionString;
            result.LoggerName = LoggerName;
            result.Message = UnformattedMessage;
            result.ThreadName = ManagedThreadId.ToString(global::System.Globalization.CultureInfo.InvariantCulture);
            // Timestamp goes into the UTC field without conversion, so it is taken as UTC exactly
            // as given.
            result.TimeStampUtc = Timestamp;
            result.Domain = "SelnoRix.WebPlatform";
            result.UserName = UserName;

            return result;
        }

        public object Clone()
        {
            return ConcreteClone();
        }


        public LogEventData ConcreteClone()
        {
            string jsonString = JsonConvert.SerializeObject(this, Formatting.None);

            LogEventData result = JsonConvert.DeserializeObject<LogEventData>(jsonString);
            // Delegate equality compares both target and method, and GetFormattedMessage here is
            // bound to this instance, so the default formatter is detected. The clone then keeps
            // its own default bound to itself, while a custom delegate is shared. Copying the
            // default would make the clone render the original's fields.
            if (FormattedMessageFunc != GetFormattedMessage)
            {
                result.FormattedMessageFunc = FormattedMessageFunc;
            }

            // ExceptionString is JsonIgnore, so the round trip drops it and it has to be copied by
            // hand.
            result.ExceptionString = ExceptionString;

            return result;
        }

        private string GetFormattedMessage()
        {
            StringBuilder sb = new StringBuilder(1024);

            sb.Append(Timestamp.ToIso8601());

            // Padding keeps the bracketed fields aligned: thread 7 gives " [ 7]" and thread 12
            // gives " [12]". Context 5 gives "[  5] ", 42 gives "[ 42] ", 123 gives "[123] " and
            // -1 gives "[ -1] ".
            if (ManagedThreadId < 10) sb.AppendFormat(" [ {0}]", ManagedThreadId);
            else sb.AppendFormat(" [{0}]", ManagedThreadId);

            if (ContextId < 0) sb.AppendFormat("[ {0}] ", ContextId);
            else if (ContextId < 10) sb.AppendFormat("[  {0}] ", ContextId);
            else if (ContextId < 100) sb.AppendFormat("[ {0}] ", ContextId);
            else sb.AppendFormat("[{0}] ", ContextId);

            // Level names shorter than five characters get an extra space, e.g. "INFO  app - "
            // versus "ERROR app - ". LogLevel is read through .Length, so it must be set before
            // formatting.
            if (LogLevel.Length < 5) sb.AppendFormat("{0}  {1} - ", LogLevel, LoggerName);
            else sb.AppendFormat("{0} {1} - ", LogLevel, LoggerName);
            
            if (!string.IsNullOrWhiteSpace(UnformattedMessage))
            {
                sb.Append(UnformattedMessage);
                sb.Append(Environment.NewLine);
            }

            RenderException(sb, ExceptionData);

            return sb.ToString();
        }


        private static void RenderException(StringBuilder result, LogExceptionData exceptionData)
        {
            // The recursion is depth-first. Each exception writes its type, message and stack; if
            // it has inner exceptions, a header follows and then each inner one in list order,
            // nested to any depth.
            if (exceptionData == null || result == null) return;

            result.Append(exceptionData.ExceptionTypeName);
            result.Append(" - ");
            result.Append(Environment.NewLine);
            result.Append(exceptionData.Message);
            result.Append(Environment.NewLine);
            result.Append(exceptionData.StackTrace);
            result.Append(Environment.NewLine);
            if (exceptionData.InnerExceptions != null && exceptionData.InnerExceptions.Count > 0)
            {
                result.Append(Environment.NewLine);
                result.Append("--- Inner Exception(s) ---");
                result.Append(Environment.NewLine);
                result.Append(Environment.NewLine);

                exceptionData.InnerExceptions.ForEach(x => RenderException(result, x));
            }
        }
    }
}
