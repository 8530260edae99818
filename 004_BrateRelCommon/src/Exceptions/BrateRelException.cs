/*
 * Application exception that carries a BrateRelErrorCodeType and an optional free-form payload.
 * Serialization writes only the error code, as an int under ERROR_CODE_SERIALIZATION_KEY, and the
 * serialization constructor reads it back. AdditionalErrorInformation is therefore null after a
 * round trip.
 */
using System;
using System.Runtime.Serialization;

namespace BrateRel.Common.Exceptions
{
    [Serializable]
    public class BrateRelException : Exception
    {
        private const string ERROR_CODE_SERIALIZATION_KEY = "BrateRelException.ErrorCode";

        public BrateRelException(BrateRelErrorCodeType errorCodeType, string message) : base(message)
        {
            ErrorCode = errorCodeType;
        }

        public BrateRelException(BrateRelErrorCodeType errorCodeType, string message, Exception innerException) : base(message, innerException)
        {
            ErrorCode = errorCodeType;
        }

        public BrateRelException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // This must read the same key and int form that GetObjectData writes. Renaming the key
            // or changing the cast breaks deserialization of data written before the change.
            ErrorCode = (BrateRelErrorCodeType)info.GetInt32(ERROR_CODE_SERIALIZATION_KEY);
        }

        public BrateRelErrorCodeType ErrorCode { get; set; }

        /// <summary>
        /// This can be anything.
        /// </summary>
        public object AdditionalErrorInformation { get; set; }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);

            info.AddValue(ERROR_CODE_SERIALIZATION_KEY, (int)ErrorCode);
        }
    }
}
