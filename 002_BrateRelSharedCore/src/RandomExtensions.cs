/*
 * Extends a cryptographic random number provider to draw bounded integers and random Guids from
 * its raw bytes.
 */
using System;
using System.Security.Cryptography;

namespace BrateRel.Shared.Core
{
    public static class RandomExtensions
    {
        public static int NextInt( this RNGCryptoServiceProvider rngProvider, int start = 0, int end = int.MaxValue )
        {
            Guard.IsWithinInclusiveRange( end, start, int.MaxValue, "end" );

            if ( start == end )
            {
                return start;
            }

            var randomNumber = new byte[ 4 ];
            rngProvider.GetBytes( randomNumber );

            var value = BitConverter.ToUInt32( randomNumber, 0 );
            var differential = ( uint )( end - start );

            // The remainder by end minus start is added to start, so results run from start up to
            // but not including end; start 0 and end 32 give 0 to 31.
            return ( int )( value % differential ) + start;
        }

        public static Guid GenerateGuid( this RNGCryptoServiceProvider rngProvider )
        {
            var data = new byte[16];
            rngProvider.GetBytes( data );
            return new Guid( data );
        }
    }
}
