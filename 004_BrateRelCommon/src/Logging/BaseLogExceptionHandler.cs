/*
 * Turns an exception into a JSON metadata string for logging, and returns an explanatory message
 * string instead of throwing when any step fails. A derived handler fixes the exception type and
 * builds the wrapper object in GetConcreteExceptionMetadataWrapper. The base class checks for null
 * and for the right type, asks for the wrapper, and then serializes it with Json.NET, either
 * indented or compact. BaseExceptionWrapper exposes the exception's Data, HelpLink and HResult for
 * serialization and keeps the exception object itself out of the output.
 */
using System;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;
using Newtonsoft.Json;

namespace BrateRel.Common.Logging {
    public abstract class BaseLogExceptionHandler<TException> : ILogExceptionHandler
        where TException : Exception
    {

        public Type GetExceptionType() => typeof(TException);

        public string GetExceptionMetadataIndentedString(Exception ex) => GetExceptionMetadataStringHelper(ex, true);
        public string GetExceptionMetadataString(Exception ex) => GetExceptionMetadataStringHelper(ex, false);

        private string GetExceptionMetadataStringHelper(Exception ex, bool isIndented)
        {

            if (ex == null)
            {
                return "The supplied exception object was NULL.";
            }

            // A mismatched exception gives back a message naming both types, not an error. For
            // example, an InvalidOperationException passed to a handler for ArgumentException gets
            // this message.
            if (!(ex is TException specificException))
            {
                return
                    $"The supplied exception:{ex.GetType().GetFullName()} was not of type:{typeof(TException).GetFullName()}.";
            }

            IExceptionWrapper exceptionWrapper;

            // Exceptions from the derived wrapper factory are caught so logging never throws. The
            // message names the handler type and the failure.
            try
            {
                exceptionWrapper = GetConcreteExceptionMetadataWrapper(specificException);
            }
            catch (Exception exception)
            {
                
                return string.Format("Failed to get the exception wrapper. {0}:{1}:{2}", GetType().GetFullName(),
                                     exception.GetType().GetFullName(), exception.Message);
            }

            if(exceptionWrapper == null)
            {
                return string.Format("The implementation of BaseLogExceptionHandler<{0}> returned a NULL exception wrapper.", 
                                     typeof(TException).GetFullName());
            }
            
            try
            {
                return JsonConvert.SerializeObject(exceptionWrapper, isIndented ? Formatting.Indented : Formatting.None);
            }
            catch (Exception exception)
            {
                
                return string.Format("Failed to serialize exception wrapper of BaseLogExceptionHandler<{0}>.  Error Message:{1}",
                    typeof(TException).GetFullName(), exception.Message);

            }


        }

        protected abstract IExceptionWrapper GetConcreteExceptionMetadataWrapper(TException exception);

        
        protected class BaseExceptionWrapper<T> : BaseModel, IExceptionWrapper where T : Exception {
            protected BaseExceptionWrapper(T ex) {
                this.WrappedException = ex;
            }

            /// <summary>
            /// Excluded from JSON so that only the listed properties are serialized, not the
            /// wrapped exception's own members.
            /// </summary>
            [JsonIgnore]
            public T             WrappedException { get; }

            [UsedImplicitly]
            public  System.Collections.IDictionary ExceptionData => WrappedException.Data;
            [UsedImplicitly]
            public string                            HelpLink      => WrappedException.HelpLink;
            public  int                              HResult       => WrappedException.HResult;
            
        }
    }
}
