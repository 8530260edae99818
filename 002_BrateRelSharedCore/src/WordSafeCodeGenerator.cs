/*
 * Builds a random code from the 32 characters of ALLOWED_CHARACTERS, drawing each index through
 * NextInt and rejecting any character already used as often as a limit derived from the code
 * length allows.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;

namespace BrateRel.Shared.Core
{
    public static class WordSafeCodeGenerator
    {
        public const string ALLOWED_CHARACTERS = "23456789CFGHJMPQRVWXcfghjmpqrvwx";

        /// <summary>
        /// Gets a random code that does not spell any words (given the allowed characters are those provided
        /// in the constant ALLOWED_CHARACTERS) up to 64 characters in length.
        /// </summary>
        /// <param name="size">The size.</param>
        /// <returns>A random code of the requested size.</returns>
        public static string GetRandomCode( int size = 8 )
        {
            // Zero or negative sizes become 1, so the result is never empty.
            if ( size < 1 )
            {
                size = 1;
            }

            // Sizes above 64 keep this value, so their limit equals the size and no draw is
            // rejected.
            var maxOccurrence = size;

            if ( size <= 12 )
            {
                maxOccurrence = 2;
            }
            else if ( size <= 32 )
            {
                maxOccurrence = 3;
            }

            // With 32 distinct characters, limits of 2, 3 and 4 permit up to 64, 96 and 128
            // characters, so the loop can always reach sizes up to 64.
            if ( 32 < size && size <= 64 )
            {
                maxOccurrence = 4;
            }

            IDictionary<char, int> occurrences = new Dictionary<char, int>( 64 );

            var sb = new StringBuilder( size );

            using ( var provider = new RNGCryptoServiceProvider() )
            {
                while ( sb.Length < size )
                {
                    var nextValue = provider.NextInt( 0, ALLOWED_CHARACTERS.Length );
                    var character = ALLOWED_CHARACTERS[ nextValue ];
                    var occurrence = occurrences.TryGetValueOrDefault( character );

                    // A rejected draw appends nothing and the loop draws again.
                    if ( occurrence >= maxOccurrence )
                    {
                        Debug.WriteLine( "Threw out a code " + character + " occurred " + occurrence + " times already." );
                        continue;
                    }

                    occurrence++;
                    occurrences[ character ] = occurrence;

                    sb.Append( character );
                }
            }

            return sb.ToString();
        }
    }
}
