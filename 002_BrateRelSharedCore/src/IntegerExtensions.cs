using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// Helpers for number parsing, range checks and culture-independent formatting.
    /// </summary>
    public static class IntegerExtensions
    {
        private static readonly ILog s_Log = LogManager.GetLogger( typeof( IntegerExtensions ) );

        /// <summary>Attempts to parse a provided string value into an <see cref="long" />, throws on failure.</summary>
        /// <param name="value">The <see cref="string" /> value to be parsed.</param>
        /// <param name="message">The message to be used when the parse fails.</param>
        /// <param name="formatArgs">The format arguments.</param>
        /// <returns>The <see cref="int" /> representation of the string value.</returns>
        [StringFormatMethod( "message" )]
        public static long ParseLong( string value, string message, params object[] formatArgs )
        {
            // Parse failure is reported through Guard with the caller's message, and the current
            // culture's number format applies.
            Guard.IsTrue( long.TryParse( value, out var result ), message, formatArgs );
            return result;
        }

        /// <summary>Determines whether the specified number is odd.</summary>
        /// <param name="value">The value.</param>
        /// <returns>True if the value is odd; otherwise false.</returns>
        public static bool IsOdd( this int value )
        {
            var valueIn = value;
            if ( valueIn < 0 )
            {
                // For int.MinValue the negation overflows back to int.MinValue, which is even, so
                // the result is still correct. The low bit alone would decide oddness the same way
                // for negative numbers.
                valueIn = 0 - valueIn;
            }

            return ( valueIn & 1 ) == 1;
        }

        /// <summary>Takes a long value that represents a possible <see cref="int" /> value and returns it as int safely. Will throw if outside the range, else returns safe int.</summary>
        /// <param name="value">The long value that is intended to represent an int but without the safety of developer intent.</param>
        /// <param name="paramName">Name of the parameter in the greater caller context.</param>
        /// <param name="message">The message.</param>
        /// <param name="formatArg1">The format argument1.</param>
        /// <param name="formatArg2">The format argument2.</param>
        /// <param name="formatArg3">The format argument3.</param>
        /// <param name="caller">The caller.</param>
        /// <param name="callerSourceFile">The caller source file.</param>
        /// <param name="callerLine">The caller line.</param>
        /// <returns>
        /// A <see cref="int" /> value that is a safe representation of the provided long value.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">If <see cref="int.MinValue" /> > value > <see cref="int.MaxValue" />, else returns safe int.</exception>
        [StringFormatMethod( "message" )]
        public static int GetSafeInteger( this long value, string paramName, string message = null, object formatArg1 = null, object formatArg2 = null,
                                          object formatArg3 = null, [CallerMemberName] string caller = null, [CallerFilePath] string callerSourceFile = null,
                                          [CallerLineNumber] int callerLine = -1 )
        {
            // Both bounds are inclusive, so int.MinValue and int.MaxValue themselves convert
            // without error.
            if ( value >= int.MinValue && value <= int.MaxValue )
            {
                return ( int )value;
            }

            // Formatting is skipped for null or whitespace messages, so a message containing
            // braces but no arguments is still formatted and can throw FormatException here.
            if ( !string.IsNullOrWhiteSpace( message ) )
            {
                message = string.Format( message, formatArg1, formatArg2, formatArg3 );
            }

            // The caller member, file and line are filled in by the compiler at the call site and
            // added to the exception text.
            message = message + " Caller: " + caller + " at " + callerSourceFile + " line " + callerLine.ToString( CultureInfo.InvariantCulture );

            // The exception is thrown and caught here so it can be logged as fatal with its stack
            // trace before being rethrown unchanged.
            try
            {
                // ReSharper disable once NotResolvedInText
                throw new ArgumentOutOfRangeException( paramName, message );
            }
            catch ( Exception e )
            {
                s_Log.Fatal( "GetSafeInteger: Throwing ArgumentOutOfRangeException:" + paramName + ":" + message + ".", e );
                throw;
            }
        }

        /// <summary>Determines whether the specified value is inclusively within the range of lower and upper bounds.</summary>
        /// <param name="value">The value.</param>
        /// <param name="lowerBound">The lower bound.</param>
        /// <param name="upperBound">The upper bound.</param>
        /// <returns>
        ///   <c>true</c> if the specified value is inclusively within; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsInclusive( this int value, int lowerBound, int upperBound )
        {
            return value >= lowerBound && value <= upperBound;
        }

        /// <summary>
        /// Determines whether [is greater than or equal to] [the specified other].
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="other">The other.</param>
        /// <returns>
        ///   <c>true</c> if [is greater than or equal to] [the specified other]; otherwise, <c>false</c>.
        /// </returns>
        public static bool IsGreaterThanOrEqualTo( this int value, int other )
        {
            return value >= other;
        }

        /// <summary>Creates a sequence from a index start, by an increasing offset.</summary>
        /// <param name="start">The starting index.</param>
        /// <param name="end">The ending index.</param>
        /// <returns>An <see cref="IEnumerable{T}" /> of indexes from start to end.</returns>
        public static IEnumerable<ulong> Range( this ulong start, ulong end )
        {
            // If end is ulong.MaxValue, i wraps to 0 after the last value and the loop never ends.
            // If start is greater than end, the sequence is empty.
            for ( var i = start; i <= end; i++ )
            {
                yield return i;
            }
        }

        /// <summary>Converts the <see cref="int" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="int" /> value.</returns>
        public static string ToInvariantString( this int value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="uint" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="uint" /> value.</returns>
        public static string ToInvariantString( this uint value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="long" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="long" /> value.</returns>
        public static string ToInvariantString( this long value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="ulong" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="ulong" /> value.</returns>
        public static string ToInvariantString( this ulong value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="short" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="short" /> value.</returns>
        public static string ToInvariantString( this short value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="ushort" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="ushort" /> value.</returns>
        public static string ToInvariantString( this ushort value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="byte" /> value to a invariant-culture <see cref="string" /> value.</summary>
        /// <param name="value">The value.</param>
        /// <returns>A <see cref="string" /> representation of the <see cref="byte" /> value.</returns>
        public static string ToInvariantString( this byte value )
        {
            return value.ToString( CultureInfo.InvariantCulture );
        }

        /// <summary>Converts the <see cref="IEnumerable{T}" /> of type <see cref="long" /> to a sorted comma-delimited list.</summary>
        /// <param name="values">The values.</param>
        /// <param name="spaceAfterComma">A value indicating whether to put a space after the comma.</param>
        /// <returns>A comma-delimited list.</returns>
        /// <remarks>
        /// Currently always returns sorted in ascending order.
        /// </remarks>
        public static string ToCsv( this IEnumerable<long> values, bool spaceAfterComma = false )
        {
            // always sort ascending
            return string.Join( spaceAfterComma ? ", " : ",",
                                values.EmptyIfNull()
                                      .OrderBy( y => y )
                                      .Select( x => x.ToString( CultureInfo.InvariantCulture ) ) );
        }
    }
}
