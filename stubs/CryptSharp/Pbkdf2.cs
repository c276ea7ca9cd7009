// Stand-in for the CryptSharp library (not served by the package registries here): only the
// PBKDF2 call that PasswordService makes, written from that caller. Real PBKDF2 (RFC 2898).
using System;
using System.Security.Cryptography;

namespace CryptSharp.Utility
{
    public static class Pbkdf2
    {
        /// <summary>
        /// Derives derivedKeyLength bytes from the HMAC's key (the password) and the salt.
        /// </summary>
        public static byte[] ComputeDerivedKey(KeyedHashAlgorithm hmac, byte[] salt, int iterations, int derivedKeyLength)
        {
            // RFC 2898 takes a positive iteration count.
            if (iterations < 1)
                throw new ArgumentOutOfRangeException(nameof(iterations));
            var derivedKey = new byte[derivedKeyLength];
            int hashLength = hmac.HashSize / 8;
            for (int block = 1, offset = 0; offset < derivedKeyLength; block++, offset += hashLength)
            {
                var blockIndex = new byte[] { (byte)(block >> 24), (byte)(block >> 16), (byte)(block >> 8), (byte)block };
                hmac.TransformBlock(salt, 0, salt.Length, null, 0);
                hmac.TransformFinalBlock(blockIndex, 0, 4);
                var u = hmac.Hash;
                var t = (byte[])u.Clone();
                for (int i = 1; i < iterations; i++)
                {
                    u = hmac.ComputeHash(u);
                    for (int j = 0; j < t.Length; j++)
                        t[j] ^= u[j];
                }
                Array.Copy(t, 0, derivedKey, offset, Math.Min(hashLength, derivedKeyLength - offset));
            }
            return derivedKey;
        }
    }
}
