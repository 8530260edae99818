using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using BrateRel.Shared.Core.Attributes;
using log4net;

namespace BrateRel.Shared.Core
{
    /// <summary>
    /// A static class used to generate <see cref="Guid"/> instances from various sources.
    /// </summary>
    public static class GuidGenerator
    {
        /// <summary>
        /// The order of this alphabet fixes the text of every identifier already encoded, so
        /// reordering or swapping characters changes all existing outputs. It has 32 entries, one
        /// per 5-bit value.
        /// </summary>
        private const string BASE_32_VALUES = "abcdefgh1jk2mn0pqr5tuvwxyz346789";
        private static readonly ILog s_Log = LogManager.GetLogger( typeof( GuidGenerator ) );

        /// <summary>
        /// Converts the specified string source to a custom version 7 GUID (unix epoch timestamp). Returns the MD5 hash
        /// of the source string.
        /// </summary>
        /// <param name="toHash">The string value to be converted.</param>
        /// <returns>A <see cref="Guid"/> instance of version 7 (unix epoch timestamp) based on the MD5 hash of the source string.</returns>
        /// <remarks>
        /// With this method unix epoch UIUDs can be created from any string value. The same string value will produce the same UIUD.
        /// </remarks>
        public static Guid ToCustomGuid( this string toHash )
        {
            // Version 7 here only marks the identifier as custom: the leading bytes are hash bits,
            // not a timestamp, so no time can be read back from the result.
            return CreateGuidFromMd5Custom( toHash, 7, out _ );
        }

        /// <summary>
        /// Determines whether the provided <see cref="Guid"/> value is a unix epoch timestamp custom version number (7), but does NOT
        /// check UUID variant specifications.
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> value that will be checked.</param>
        /// <returns>True if the specified value is a unix epoch timestamp custom version number (7).</returns>
        public static bool IsCustomGuid( this Guid value )
        {
            return GetVersion( value ) == 7;
        }

        /// <summary>
        /// Gets the version number of the provided <see cref="Guid"/> value so that version based functionality can be used.
        /// </summary>
        /// <param name="value">The <see cref="Guid"/> from which the version number is to be extracted.</param>
        /// <returns>An integer representing the version number of the UUID.</returns>
        /// <remarks>If the variant of the UUID is not set to <see cref="Guid.Empty"/> the value cannot be interpreted.</remarks>
        public static int GetVersion( this Guid value )
        {
            // ToByteArray puts the third GUID field in little-endian order, so byte 7 holds the
            // high byte of that field, and its top nibble is the version digit.
            byte[] uuid = value.ToByteArray();
            // Reading this only makes sense for identifiers whose variant bits were set the way
            // CreateGuidFromMd5Custom sets them; for other values it just returns whatever the top
            // nibble holds.
            return uuid[ 7 ] >> 4;
        }

        /// <summary>Converts the specified string to a new <see cref="Guid" /> instance of the MD5 hash of the string source.</summary>
        /// <param name="toHash">The string value to be converted.</param>
        /// <returns>A <see cref="Guid" /> instance of the MD5 hash of the source string.</returns>
        /// <remarks>
        /// With this method unique <see cref="Guid" /> instances can be created from any string value. The same string value
        /// will produce the same <see cref="Guid" />, so this method cannot be used for generation of unique <see cref="Guid" />
        /// instances.
        /// </remarks>
        public static Guid ToGuid( this string toHash )
        {
            return CreateGuidFromMd5( toHash, out _ );
        }

        /// <summary>Creates a new <see cref="Guid" /> instance from an MD5 hash of a string source.</summary>
        /// <param name="toHash">The string source from which to create a MD5 hash instance.</param>
        /// <returns>A <see cref="Guid" /> instance of the MD5 hash of the source string.</returns>
        /// <exception cref="ArgumentNullException">The method fails because the specified argument is null or empty.</exception>
        /// <remarks>
        /// With this method unique <see cref="Guid" /> instances can be created from any string value. The same string value
        /// will produce the same <see cref="Guid" />, so this method cannot be used for generation of unique <see cref="Guid" />
        /// instances.
        /// </remarks>
        public static Guid CreateGuidFromMd5( string toHash )
        {
            return CreateGuidFromMd5( toHash, out _ );
        }

        /// <summary>Creates a new <see cref="Guid" /> instance from an MD5 hash of a string source.</summary>
        /// <param name="toHash">The string source from which to create a MD5 hash instance.</param>
        /// <param name="md5Hash">The <see cref="Guid" /> instance of the MD5 hash of the <paramref name="toHash" /> parameter.</param>
        /// <returns>A <see cref="Guid" /> instance of the MD5 hash of the source string.</returns>
        /// <exception cref="ArgumentNullException">The method fails because the specified argument is null or empty.</exception>
        /// <remarks>
        /// With this method unique <see cref="Guid" /> instances can be created from any string value. The same string value
        /// will produce the same <see cref="Guid" />, so this method cannot be used for generation of unique <see cref="Guid" />
        /// instances.
        /// </remarks>
        public static Guid CreateGuidFromMd5( string toHash, out Guid md5Hash )
        {
            // Version 3 keeps the output apart from version 7 custom identifiers, so IsCustomGuid
            // returns false for anything made here.
            return CreateGuidFromMd5Custom( toHash, 3, out md5Hash );
        }

        /// <summary>
        /// Creates a new <see cref="Guid" /> instance from an MD5 hash of a string source and a version number.
        /// </summary>
        /// <param name="toHash">The string source from which to create a MD5 hash instance.</param>
        /// <param name="version">The version number of the hash.</param>
        /// <param name="md5Hash">The <see cref="Guid" /> instance of the MD5 hash of the <paramref name="toHash" /> parameter.</param>
        /// <returns>A <see cref="Guid" /> instance of the MD5 hash with field values to match the version specification.</returns>
        /// <exception cref="ArgumentNullException">The method fails because the specified argument is null or empty.</exception>
        /// <exception cref="ArgumentOutOfRangeException">The method failed because the specified argument is out of range.</exception>
        /// <remarks>
        /// With this method unique <see cref="Guid" /> instances can be created from any string value. The same string value
        /// will produce the same <see cref="Guid" />, so this method cannot be used for generation of unique <see cref="Guid" />
        /// instances.
        /// </remarks>
        private static Guid CreateGuidFromMd5Custom( string toHash, int version, out Guid md5Hash )
        {
            // The raw input text is written to the debug log, so sensitive strings passed here
            // will show up in the log when debug is enabled.
            s_Log.DebugFormat( "CreateGuidFromMd5(string toHash={0}, int version={1}, out Guid md5Hash) method entry.", toHash, version );
            // Null, empty and whitespace-only input is rejected before hashing, so those values
            // never map to an identifier.
            Guard.IsNotNullOrWhiteSpace( toHash, "toHash" );
            Guard.IsTrue( version == 3 || version == 7, "version is not valid." );

            var result = Guid.Empty;

            // MD5 requires string arguments to be converted to bytes.
            byte[] hash;
            using ( var cryptoProvider = MD5.Create() )
            {
                // The text is hashed as UTF-8, so the same text always gives the same identifier
                // on any machine or culture. Changing the encoding would change every derived
                // identifier.
                hash = cryptoProvider.ComputeHash( Encoding.UTF8.GetBytes( toHash ) );
            }

            // This check guards the fixed indexes 0 to 15 used below.
            Guard.AreEqual( hash.Length, 16, "MD5", "MD5 returned the wrong hash length." );

            // Create byte array to create a new Guid from.
            var bGuid = new byte[ 16 ];

            // First 8-bytes stay the same. These will be the unix epoch time bits that we will given up to add version and variant specification.
            bGuid[ 0 ] = hash[ 0 ];
            bGuid[ 1 ] = hash[ 1 ];
            bGuid[ 2 ] = hash[ 2 ];
            bGuid[ 3 ] = hash[ 3 ];
            bGuid[ 4 ] = hash[ 4 ];
            bGuid[ 5 ] = hash[ 5 ];
            bGuid[ 6 ] = hash[ 6 ];
            bGuid[ 7 ] = hash[ 7 ];

            int v;
            int vMask;

            // Set other fields to properly specify version and variant of RFC 9562 (UUID) implementation.
            switch ( version )
            {
                // MD5 custom GUID version 3. Most other GUID implementation methods use 4.
                case 3:
                    // The version number goes in the top nibble of byte 7, so 3 << 4 gives 0x30.
                    v = 3 << 4;
                    // 63 (0x3F) clears bits 6 and 7, which keeps only the 3 from the version
                    // nibble along with the low hash nibble. Example: hash byte 0xC5 becomes 0xF5
                    // after the OR and 0x35 after the AND, giving version 3.
                    vMask = 63;
                    break;

                // Custom GUID unix epoch timestamp. RFC 9562 Version 7.
                case 7:
                    v = 7 << 4;
                    // 127 (0x7F) clears only bit 7, which leaves 0x7_ after the OR. Example: 0xC5
                    // becomes 0xF5 and then 0x75, giving version 7.
                    vMask = 127;
                    break;

                default:
                    // This cannot be reached after the guard above, but it keeps v and vMask
                    // definitely assigned for the compiler.
                    throw new ArgumentOutOfRangeException( nameof( version ), "Version " + version + " is not supported." );
            }

            // Update and mask version bits of Guid per RFC 9562 version 7: https://www.rfc-editor.org/rfc/rfc9562#name-version-field
            bGuid[ 7 ] = ( byte )( bGuid[ 7 ] | v );
            // The OR must come before the AND. The OR sets the version's one-bits, and the AND
            // then clears any leftover hash bits in the top nibble.
            bGuid[ 7 ] = ( byte )( bGuid[ 7 ] & vMask );

            bGuid[ 8 ] = hash[ 8 ];

            // Update and mask variant bits of Guid per RFC 9562: https://www.rfc-editor.org/rfc/rfc9562#section-5.1-9
            bGuid[ 8 ] = ( byte )( bGuid[ 8 ] | 128 );
            // Setting bit 7 and then clearing bit 6 leaves the top two bits as 10, which is the
            // variant. Example: 0x47 becomes 0xC7 and then 0x87.
            bGuid[ 8 ] = ( byte )( bGuid[ 8 ] & 191 );

            bGuid[ 9 ] = hash[ 9 ];
            bGuid[ 10 ] = hash[ 10 ];
            bGuid[ 11 ] = hash[ 11 ];
            bGuid[ 12 ] = hash[ 12 ];
            bGuid[ 13 ] = hash[ 13 ];
            bGuid[ 14 ] = hash[ 14 ];
            bGuid[ 15 ] = hash[ 15 ];

            // The unmodified hash is returned as well, so callers can compare against a plain MD5
            // without the version and variant bits.
            md5Hash = new Guid( hash );
            result = new Guid( bGuid );
            s_Log.DebugFormat( "CreateGuidFromMd5 method exit. Hash:{0} Result:{1}", md5Hash, result );
            return result;
        }

        /// <summary>
        /// Converts a <see cref="Guid" /> to a base64 encoded string.
        /// </summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>A base64 encoded representation of the <see cref="Guid" />.</returns>
        public static string ConvertToBase64( this Guid uniqueId )
        {
            return Convert.ToBase64String( uniqueId.ToByteArray() );
        }

        /// <summary>Converts a <see cref="Guid" /> to a base64 encoded string for url usage.</summary>
        /// <param name="uniqueId">The unique identifier.</param>
        /// <returns>A base64 encoded representation of the <see cref="Guid" /> that is safe to use as an URL parameter.</returns>
        public static string ConvertToBase64UrlString( this Guid uniqueId )
        {
            var sb = new StringBuilder( uniqueId.ConvertToBase64() );
            // Base64 output can contain '/', '+' and '='; these three swaps remove them from URL
            // text. GetGuidFromBase64UrlString reverses exactly this mapping, so the two must stay
            // in step.
            sb.Replace( '/', '_' );
            sb.Replace( '+', '-' );
            sb.Replace( '=', '.' );
            return sb.ToString();
        }

        /// <summary>
        /// Takes a base64 encoded string value and creates a Guid from it.
        /// </summary>
        /// <param name="data">The base64 encoded string.</param>
        /// <returns>The Guid that was embedded in the base64 encoded string.</returns>
        public static Guid GetGuidFromBase64UrlString( [NotNull] string data )
        {
            Guard.IsNotNull( data, nameof( data ) );

            var sb = new StringBuilder( data );
            sb.Replace( '_', '/' );
            sb.Replace( '-', '+' );
            // A 16-byte GUID always encodes to 24 base64 characters ending in "==", which arrive
            // here as "..".
            sb.Replace( '.', '=' );

            return GetGuidFromBase64( sb.ToString() );
        }

        /// <summary>Takes base64 encoded string and constructs a new <see cref="Guid" /> with it.</summary>
        /// <param name="data">The base64 encoded string.</param>
        /// <param name="result">When this method returns, contains the constructed <see cref="Guid" /> , if the conversion succeeded or an empty GUID if it failed.</param>
        /// <returns>Returns true if the parsing succeeded. Otherwise, false.</returns>
        public static bool TryGetGuidFromBase64UrlString( [NotNull] string data, out Guid result )
        {
            try
            {
                result = GetGuidFromBase64UrlString( data );
                return true;
            }
            catch ( Exception e )
            {
                // The rejected input is written to the warning log as it was received.
                s_Log.Warn( "Failed to get Guid from base64 (URL string): " + data, e );
                result = Guid.Empty;
                return false;
            }
        }

        /// <summary>
        /// Takes a base64 encoded string value and creates a Guid from it.
        /// </summary>
        /// <param name="data">The base64 encoded string.</param>
        /// <returns>The Guid that was embedded in the base64 encoded string.</returns>
        public static Guid GetGuidFromBase64( string data )
        {
            // Throws on malformed base64, and Guid also throws unless the decoded length is
            // exactly 16 bytes.
            return new Guid( Convert.FromBase64String( data ) );
        }

        /// <summary>Creates a new <see cref="Guid" /> instance from a base64 encoded string.</summary>
        /// <param name="data">The base64 encoded string.</param>
        /// <param name="result">When this method returns, contains the constructed <see cref="Guid" /> , if the conversion succeeded or an empty GUID if it failed.</param>
        /// <returns>Returns true if the parsing succeeded. Otherwise, false.</returns>
        public static bool TryGetGuidFromBase64( string data, out Guid result )
        {
            try
            {
                result = GetGuidFromBase64( data );
                return true;
            }
            catch ( Exception e )
            {
                s_Log.Warn( "Failed to get Guid from base64: " + data, e );
                result = Guid.Empty;
                return false;
            }
        }

        /// <summary>Gets a cryptographically secure/random <see cref="Guid" /> based the default <see cref="RandomNumberGenerator" /></summary>
        /// <returns>A random <see cref="Guid" />.</returns>
        public static Guid GetCryptographicallySecureGuid()
        {
            var data = new byte[ 16 ];
            using ( var rng = RandomNumberGenerator.Create() )
            {
                rng.GetBytes( data );
            }
            return new Guid( data );
        }

        /// <summary>Takes a <see cref="Guid" /> and converts it to a Base32 encoded string value.</summary>
        /// <param name="value">The <see cref="Guid" />.</param>
        /// <returns>A Base32 encoded string representation of the <see cref="Guid" />.</returns>
        public static string ConvertToBase32( this Guid value )
        {
            var bytes = value.ToByteArray();
            // 26 characters: 16 carry the low 5 bits of each byte and 10 carry the 48 collected
            // high bits, 5 at a time.
            var chars = new char[ 26 ];
            long k = 0;

            for ( var i = 0; i < 16; i++ )
            {
                var b = ( long ) bytes[ i ];
                // 224 (0xE0) keeps the top 3 bits of each byte. They gather in k while the low 5
                // bits index the alphabet directly.
                var b0 = b & 224;
                k = k | b0;
                // After 16 bytes k has been shifted left 48 times in total, so the top bits of the
                // first bytes fall out of the 64-bit value and do not reach the output. The
                // encoding therefore cannot be decoded back into the same GUID.
                k = k << 3;
                chars[ i ] = BASE_32_VALUES[ ( int ) b & 31 ];
            }

            // This undoes the extra shift from the last loop pass. Each later step shifts right by
            // 5 before reading, so the lowest 5 bits are never used.
            k = k >> 3;

            for ( var i = 16; i < 26; i++ )
            {
                k = k >> 5;
                long n = k & 31;
                chars[ i ] = BASE_32_VALUES[ ( int ) n ];
            }

            return new string( chars );
        }

        /// <summary>Converts the specified <see cref="uint" /> value into a (corruptable) <see cref="Guid" />.</summary>
        /// <param name="value">The <see cref="uint" /> to be used to create the <see cref="Guid" />.</param>
        /// <returns>A <see cref="Guid" /> constructed from the <see cref="uint" /> value.</returns>
        public static Guid ConvertToGuid( this uint value )
        {
            var fourBytes = BitConverter.GetBytes( value );
            var byte0 = fourBytes[ 0 ];
            var byte1 = fourBytes[ 1 ];
            var byte2 = fourBytes[ 2 ];
            var byte3 = fourBytes[ 3 ];
            // This makes the byte order independent of the platform, so a value gives the same
            // GUID on big-endian and little-endian machines.
            if ( !BitConverter.IsLittleEndian )
            {
                byte0 = fourBytes[ 3 ];
                byte1 = fourBytes[ 2 ];
                byte2 = fourBytes[ 1 ];
                byte3 = fourBytes[ 0 ];
            }

            // The four value bytes are repeated four times, so the result has no version or
            // variant bits of its own. Different uint values always give different GUIDs.
            var bytes = new[]
                        {
                            byte0, byte1, byte2, byte3, byte0, byte1, byte2, byte3, byte0, byte1, byte2, byte3, byte0, byte1, byte2, byte3
                        };

            return new Guid( bytes );
        }

        /// <summary>Computees a MD5 hash value from the provided seekable <see cref="Stream" /> and returns it as a <see cref="Guid" />.</summary>
        /// <param name="stream">The stream.</param>
        /// <returns>A <see cref="Guid" /> representing the MD5 hash of the provided stream content, else <see cref="Guid.Empty" />.</returns>
        public static Guid ComputeMd5HashFromSeekableStream( this Stream stream )
        {
            // For a null, unreadable or unseekable stream this returns Guid.Empty instead of
            // throwing, so callers cannot tell that case apart from a real result by exception.
            if ( stream == null || !stream.CanRead || !stream.CanSeek )
            {
                return Guid.Empty;
            }

            Guid result;
            // Hashing reads from the current position to the end, not from the start of the
            // stream.
            var priorPosition = stream.Position;
            using ( var md5 = MD5.Create() )
            {
                var hash = md5.ComputeHash( stream );
                result = new Guid( hash );
            }

            // The position is restored so the caller can read the same data again. If ComputeHash
            // throws, this line is skipped and the position is left wherever the read stopped.
            stream.Seek( priorPosition, SeekOrigin.Begin );
            return result;
        }
    }
}
