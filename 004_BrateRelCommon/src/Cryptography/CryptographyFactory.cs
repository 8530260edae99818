/*
 * Produces random secrets: a GUID from the shared generator, and HMAC keys built from the
 * platform's cryptographic random number generator and returned as Base64. The two key methods
 * differ only in buffer length.
 */
using System;
using System.Security.Cryptography;
using BrateRel.Shared.Core;
using BrateRel.Shared.Core.Attributes;

namespace BrateRel.Common.Cryptography
{
    public static class CryptographyFactory
    {
        public static Guid CreateCryptographicallySecureGuid()
        {
            // Hands the work to GuidGenerator, and this class keeps no state.
            return GuidGenerator.GetCryptographicallySecureGuid();
        }

        //https://security.stackexchange.com/questions/120494/what-size-shared-key-should-i-use-for-symmetric-key-hmac-authentication
        public static string CreateHmac256Key()
        {
            // Use (32 byte) 256 bit key to match SHA-256 hashing key size i.e. https://security.stackexchange.com/a/180173
            var hmacKey = new byte[32];
            // A generator is created for each call and disposed when the block ends, after the key
            // bytes have been filled.
            using(var csRng = RandomNumberGenerator.Create())
            {
                csRng.GetBytes(hmacKey);
            }

            // 32 bytes encode to a 44-character string with one '=' pad.
            return Convert.ToBase64String(hmacKey);
        }

        //https://security.stackexchange.com/questions/120494/what-size-shared-key-should-i-use-for-symmetric-key-hmac-authentication
        public static string CreateHmac512Key()
        {
            // Use (64 byte) 512 bit key to match SHA-512 hashing key size i.e. https://security.stackexchange.com/a/180173
            var hmacKey = new byte[64];
            using(var csRng = RandomNumberGenerator.Create())
            {
                csRng.GetBytes(hmacKey);
            }

            // 64 bytes encode to 88 characters with two '=' pads.
            return Convert.ToBase64String(hmacKey);
        }

    }
}
