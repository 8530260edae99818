/*
 * Defines an exception that carries an HTTP status code next to its message. The code is written
 * and read under one fixed key during serialization, so it survives being serialized. ToString
 * puts the code in front of the normal exception text.
 */
using System;
using System.Net;

namespace BrateRel.Shared.Web
{
    [Serializable]
    public class SimpleApiException : Exception
    {

        #region Public properties 
        /// <summary>
        /// Optional HTTP status code associated with call that caused this exception.
        /// </summary>
        public HttpStatusCode HttpStatusCode { get; set; }

        /// <summary>
        /// The serialization constructor reads this key and GetObjectData writes it, so both must
        /// use the same name.
        /// </summary>
        private const string HTTP_STATUS_CODE_SERIALIZATION_KEY = "SimpleApiException.HttpStatusCode";
        #endregion

        #region Constructor(s) 
        public SimpleApiException(string errorMessage) : base(errorMessage) 
        {
        }

        public SimpleApiException(string errorMessage, Exception innerException) : base(errorMessage, innerException) 
        {
        }

        /// <summary>
        /// Serialization constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public SimpleApiException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
            // Fails when the serialized data has no entry under this key.
            HttpStatusCode = (HttpStatusCode)info.GetInt32(HTTP_STATUS_CODE_SERIALIZATION_KEY);
        }

        #endregion

        /// <summary>
        /// Custom serialization
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            base.GetObjectData(info, context);
            // The enum is stored as its integer value, and the constructor casts it back.
            info.AddValue(HTTP_STATUS_CODE_SERIALIZATION_KEY, (int)HttpStatusCode);
        }

        public override string ToString()
        {
            string baseToString = base.ToString();

            // Adds a prefix such as "{HTTP:404:NotFound}"; when no code was set, the enum is 0 and
            // the prefix reads "{HTTP:0:0}".
            return string.IsNullOrWhiteSpace(baseToString)
                ? $"{{HTTP:{(int)HttpStatusCode}:{HttpStatusCode}}}"
                : $"{{HTTP:{(int)HttpStatusCode}:{HttpStatusCode}}} {baseToString}";
        }
    }
}
