using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace BrateRel.Shared.Core.Threading
{
    /// <summary>
    /// Represents a concurrency error result that can be return from a service or validation check via exception.
    /// </summary>
    [Serializable]
    public class ConcurrencyException : Exception
    {
        /// <summary>
        /// These keys name the custom fields in serialized data; renaming them breaks reading
        /// exceptions serialized earlier.
        /// </summary>
        private const string THROWING_TYPE_SERIALIZATION_KEY = "ConcurrencyException.ThrowingType";
        private const string CONCURRENCY_ERROR_TYPE_KEY = "ConcurrencyException.ErrorType";

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrencyException" /> class.
        /// </summary>
        /// <param name="thrower">The object that called for the exception.</param>
        /// <param name="message">A message describing the cause of the exception.</param>
        /// <param name="errorType">The error type.</param>
        public ConcurrencyException( object thrower, string message, ConcurrencyErrorType errorType = ConcurrencyErrorType.ServerError ) : base( message )
        {
            Guard.IsNotNull( thrower, nameof( thrower ) );

            ThrowingType = thrower.GetType();
            ErrorType = errorType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrencyException" /> class.
        /// </summary>
        /// <param name="thrower">The object that called for the exception.</param>
        /// <param name="message">A message describing the cause of the exception.</param>
        /// <param name="errorType">The error type.</param>
        /// <param name="innerException">An inner exception (if any).</param>
        public ConcurrencyException( object thrower, string message, ConcurrencyErrorType errorType, Exception innerException ) : base( message, innerException )
        {
            Guard.IsNotNull( thrower, nameof( thrower ) );
            // Unlike the other constructor, this one rejects Any, because that value is meant for
            // matching, not for describing an error.
            Guard.AreNotEqual( ( uint )errorType, uint.MaxValue, nameof( errorType ), "The Any ConcurrencyErrorType is not allowed." );

            ThrowingType = thrower.GetType();
            ErrorType = errorType;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ConcurrencyException" /> class
        /// with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" /> that holds the serialized object data about the exception being thrown.</param>
        /// <param name="context">The <see cref="StreamingContext" /> that contains contextual information about the source or destination.</param>
        public ConcurrencyException( SerializationInfo info, StreamingContext context ) : base( info, context )
        {
            if ( info != null )
            {
                ThrowingType = ( Type )info.GetValue( THROWING_TYPE_SERIALIZATION_KEY, typeof( Type ) );

                // The error type is stored by name, so renumbering enum members keeps old data
                // readable. An unknown name leaves ErrorType at its default of 0, which has no
                // named member.
                if ( Enum.TryParse<ConcurrencyErrorType>( info.GetString( CONCURRENCY_ERROR_TYPE_KEY ), true, out var result ) )
                {
                    ErrorType = result;
                }
            }
        }

        /// <summary>
        /// Gets the throwing type for diagnostic purposes.
        /// </summary>
        /// <value>The throwing type.</value>
        public Type ThrowingType { get; set; }

        /// <summary>
        /// Gets the error type.
        /// </summary>
        /// <value>The error type.</value>
        public ConcurrencyErrorType ErrorType { get; set; }

        /// <inheritdoc cref="Exception.GetObjectData(SerializationInfo,StreamingContext)" />
        public override void GetObjectData( SerializationInfo info, StreamingContext context )
        {
            base.GetObjectData( info, context );
            info.AddValue( THROWING_TYPE_SERIALIZATION_KEY, ThrowingType );
            // The error type is written as text to match the Enum.TryParse in the deserializing
            // constructor.
            info.AddValue( CONCURRENCY_ERROR_TYPE_KEY, ErrorType.ToString() );
        }

        /// <summary>
        /// Indicates what type of concurrency error is described.
        /// </summary>
        [Flags]
        [JsonConverter( typeof( StringEnumConverter ) )]
        public enum ConcurrencyErrorType : uint
        {
            /// <summary>
            /// No error type; its complement stands for every type.
            /// </summary>
            None                       = 0u,

            /// <summary>
            /// The cancellation token was canceled or a service-specific callback indicates cancellation.
            /// </summary>
            ServerError                  = 1u,

            /// <summary>
            /// The concurrency detection error is detected.
            /// </summary>
            Detected                   = 1u << 1,

            /// <summary>
            /// Will catch any errors from a service and not based on anything specific, uses all bits (to check for errors being thrown from a service during concurrency operations or after).
            /// </summary>
            Any                        = uint.MaxValue,
        }
    }
}
