/*
 * Copies exactly a given number of bytes from the current position of one stream into another, in
 * synchronous and asynchronous forms. Neither stream is rewound or closed: the input is left just
 * past the copied bytes. If the input ends early, the method throws after writing what it had
 * already read.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Shared.Core.IO
{
   public static class StreamExtensions
   {
      /// <summary>
      /// length must be above zero and bufferSize at least 1024 bytes; the default buffer is 16384
      /// bytes.
      /// </summary>
      public static void CopyToPartial( [NotNull] this Stream inStream, [NotNull] Stream outStream, long length, int bufferSize = 16 * 1024 )
      {
         Guard.IsNotNullOrClosed( inStream, nameof( inStream ) );
         Guard.IsNotNullOrClosed( outStream, nameof( outStream ) );
         Guard.IsTrue( inStream.CanRead, "inStream.CanRead" );
         Guard.IsTrue( outStream.CanWrite, "outStream.CanWrite" );
         Guard.IsGreaterThan( length, 0, nameof( length ) );
         Guard.IsGreaterThanOrEqualTo( bufferSize, 1024, nameof( bufferSize ) );

         byte[] buffer;
         // The buffer is never larger than the requested length, so a 500-byte copy allocates only
         // 500 bytes.
         if ( length < bufferSize )
         {
            buffer = new byte[length];
         }
         else
         {
            buffer = new byte[bufferSize];
         }

         long totalReadLength = 0;

         while ( totalReadLength < length )
         {
            // The remaining count is clamped to the buffer size before the cast to int, so lengths
            // beyond int range are handled correctly.
            var remainingLength = (int)Math.Min( length - totalReadLength, bufferSize );

            // A read may return fewer bytes than asked for; the loop simply continues until the
            // full length is reached.
            var readCount = inStream.Read( buffer, 0, remainingLength );

            // Zero means the input ended early. The exception reports the requested length and the
            // number of bytes already copied, which have also been written to the output.
            if ( readCount <= 0 )
            {
               throw new ArgumentOutOfRangeException( nameof( length ), "Unable to read:" + length.ToInvariantString() + " bytes from the source stream. Read Count:" + totalReadLength.ToInvariantString() );
            }

            outStream.Write( buffer, 0, readCount );

            totalReadLength += readCount;
         }
      }

      /// <summary>
      /// Behaves like CopyToPartial but awaits each read and write. With length 40000 and
      /// bufferSize 16384, it reads 16384, 16384 and then 7232 bytes.
      /// </summary>
      public static async Task CopyToPartialAsync( [NotNull] this Stream inStream, [NotNull] Stream outStream, long length, int bufferSize = 16 * 1024 )
      {
         Guard.IsNotNullOrClosed( inStream, nameof( inStream ) );
         Guard.IsNotNullOrClosed( outStream, nameof( outStream ) );
         Guard.IsTrue( inStream.CanRead, "inStream.CanRead" );
         Guard.IsTrue( outStream.CanWrite, "outStream.CanWrite" );
         Guard.IsGreaterThan( length, 0, nameof( length ) );
         Guard.IsGreaterThanOrEqualTo( bufferSize, 1024, nameof( bufferSize ) );

         byte[] buffer;
         if ( length < bufferSize )
         {
            buffer = new byte[length];
         }
         else
         {
            buffer = new byte[bufferSize];
         }

         long totalReadLength = 0;

         while ( totalReadLength < length )
         {
            // Each request is capped by both the bytes still missing and the buffer size, so it
            // always fits in the buffer.
            var remainingLength = (int)Math.Min( length - totalReadLength, bufferSize );

            var readCount = await inStream.ReadAsync( buffer, 0, remainingLength );

            if ( readCount <= 0 )
            {
               throw new ArgumentOutOfRangeException( nameof( length ), "Unable to read:" + length.ToInvariantString() + " bytes from the source stream. Read Count:" + totalReadLength.ToInvariantString() );
            }

            await outStream.WriteAsync( buffer, 0, readCount );

            totalReadLength += readCount;
         }
      }
   }
}
