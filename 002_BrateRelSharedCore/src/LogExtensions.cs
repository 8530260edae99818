using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BrateRel.Shared.Core.Attributes;
using log4net;
using Newtonsoft.Json;

namespace BrateRel.Shared.Core
{
    public static class LogExtensions
    {
        /// <summary>
        /// Extension method used for logging which obfuscates the actual object to determine whether it is NOT_NULL or NULL.
        /// </summary>
        /// <param name="item">The item to inspect for null state.</param>
        /// <returns>A <see cref="string"/> that can be inserted into the log via the format provided(e.g. "{0}") which represents the value's null reference state, not value state.</returns>
        public static string IsNullLogValue( [NoEnumeration] this object item )
        {
            // Only null or non-null is logged here, never the content of the item.
            return item == null ? "NULL" : "NOT_NULL";
        }

        /// <summary>
        /// For a null value the static type T is reported, because there is no runtime type to
        /// read.
        /// </summary>
        public static string ToLogString<T>( this T value ) where T : class
        {
            var type = value == null ? typeof( T ) : value.GetType();
            return ToLogString( value, type );
        }

        /// <summary>Logs a debug message on the logger instance that accepts arguments that will convert each argument to a log
        /// string value.</summary>
        /// <param name="log">The logger object.</param>
        /// <param name="message">The debug message format.</param>
        /// <param name="values">An array of objects that will be provided to format the log message.</param>
        /// <remarks>CAUTION: This method will traverse all properties of the values provided to determine whether any of the properties implements <see cref="ISecurePropertyModel"/> interface, which allows
        /// the object to be sanitized for logging purposes. The resulting string will, therefore, not be the results of the object's <see cref="object.ToString"/> method, which is different from the pass through of
        /// the <paramref name="values"/> in the <see cref="ILog.DebugFormat(string,object[])"/> method.</remarks>
        [StringFormatMethod( "message" )]
        public static void DebugWithLogStrings( this ILog log, string message, params object[] values )
        {
            // Serialization only runs when the level is enabled, because turning each argument
            // into JSON can be costly.
            if ( log.IsDebugEnabled )
            {
                log.DebugFormat( message, values.Select( x => ToLogString( x, x == null ? typeof( object ) : x.GetType() ) ).Cast<object>().ToArray() );
            }
        }

        /// <summary>Logs an information message on the logger instance that accepts arguments that will convert each argument to a log
        /// string value.</summary>
        /// <param name="log">The logger object.</param>
        /// <param name="message">The information message format.</param>
        /// <param name="values">An array of objects that will be provided to format the log message.</param>
        /// <remarks>CAUTION: This method will traverse all properties of the values provided to determine whether any of the properties implements <see cref="ISecurePropertyModel"/> interface, which allows
        /// the object to be sanitized for logging purposes. The resulting string will, therefore, not be the results of the object's <see cref="object.ToString"/> method, which is different from the pass through of
        /// the <paramref name="values"/> in the <see cref="ILog.DebugFormat(string,object[])"/> method.</remarks>
        [StringFormatMethod( "message" )]
        public static void InfoWithLogStrings( this ILog log, string message, params object[] values )
        {
            if ( log.IsInfoEnabled )
            {
                log.InfoFormat( message, values.Select( x => ToLogString( x, x == null ? typeof( object ) : x.GetType() ) ).Cast<object>().ToArray() );
            }
        }

        private static string ToLogString( object value, Type type )
        {
            if ( value == null )
            {
                // The type name is kept so a null can still be told apart from other nulls in the
                // log.
                return string.Format( "{0}:NULL", type );
            }

            try
            {
                var collectionCount = GetCollectionCount( value, type );
                if ( collectionCount != null )
                {
                    return type + "(" + collectionCount.Value.ToString( CultureInfo.InvariantCulture ) + "):" + GetSecurePropertyLogString( value, type );
                }

                return type + ":" + GetSecurePropertyLogString( value, type );
            }
            catch ( Exception e )
            {
                // Failures from serialization are turned into log text, so logging never throws
                // because of a bad argument.
                return string.Format( "{0}:{1}: {2}", type, "Unable to convert to JSON", e.Message );
            }
        }

        private static string GetSecurePropertyLogString( object value, Type type )
        {
            // Secure models supply their own text for logging, so they are never serialized to
            // JSON.
            if ( value is ISecurePropertyModel secure )
            {
                return secure.ToString();
            }

            var interfaces = type.GetInterfaces();
            if ( interfaces.IsNullOrEmpty() )
            {
                return JsonConvert.SerializeObject( value, Formatting.None ); 
            }

            // The contract is matched by interface name alone, so any interface named
            // ISecurePropertyContract, ignoring case, makes the value log through ToString. This
            // works without a reference to that type.
            if ( interfaces.Any( x => x.Name.EqualsOrdinalIgnoreCase( "ISecurePropertyContract" ) ) )
            {
                return value.ToString();
            }

            return JsonConvert.SerializeObject( value, Formatting.None ); 
        }

        private static int? GetCollectionCount( object value, Type type )
        {
            try
            {
                if ( value is ICollection collection )
                {
                    return collection.Count;
                }

                if ( type.GenericTypeArguments.Length > 0 )
                {
                    // A generic IReadOnlyCollection<object> also matches collections of reference
                    // types, through covariance.
                    if ( value is IReadOnlyCollection<object> readOnly )
                    {
                        return readOnly.Count;
                    }

                    // This looks up a public Count property through reflection for generic
                    // collections that are not ICollection.
                    if ( type.GetInterface( "System.Collections.Generic.ICollection`1" ) != null )
                    {
                        var counter = type.GetProperty( "Count" );
                        if ( counter != null )
                        {
                            return ( int )counter.GetValue( value, null );
                        }
                    }
                }

                return null;
            }
            catch ( Exception )
            {
                // A count that cannot be read only drops the count prefix from the log text; it
                // does not fail the logging.
                return null;
            }
        }
    }
}
