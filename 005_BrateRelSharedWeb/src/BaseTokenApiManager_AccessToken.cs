/*
 * Defines a three-value State enum nested in BaseTokenApiManager and a serializable exception that
 * takes only a message.
 */
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Shared.Web
{
    public class BaseTokenApiManager
    {
        /// <summary>
        /// Json.NET writes State values as their names, such as "UpdatingToken", instead of as
        /// numbers.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public enum State
        {
            Readable,
            UpdatingToken,
            NotAuthenticated
        }
    }

    [Serializable]
    public class FatalBindingException : Exception
    {
        public FatalBindingException(string message)
            : base(message)
        {
        }
    }
}
