/*
 * Static helpers for secret material: filling arrays from a cryptographic random source, zeroing
 * arrays, MD5-hashing the first string of each key pair, and converting between string and
 * SecureString.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace Daltaria.Utilities
{
    public static class CryptoUtilities
    {
        public const int KEY_SIZE = 32;
        public const int NONCE_SIZE = 12;

        public static byte[] GenerateCryptoSecureRandomBytes(int size)
        {
            // A provider is created and disposed on each call, and the returned array is exactly
            // size bytes long.
            using (var rng = new RNGCryptoServiceProvider())
            {
                var random_bytes = new byte[size];
                rng.GetBytes(random_bytes);
                return random_bytes;
            }
        }

        public static void ByteArrayCleaner(byte[] input)
        {
            // Overwrites in place, so the caller's array keeps its length but holds only zeros
            // afterwards.
            for (int i = 0; i < input.Length; ++i) { input[i] = 0; }
        }

        public static List<Tuple<byte[], string>> TransformUserIDToHashInKeysList(List<Tuple<string, string>> keys)
        {
            using (var hasher = MD5.Create())
            {
                // Each pair's first string is UTF-8 encoded and replaced by its 16-byte MD5 hash,
                // and the second string is kept as is; ToList runs inside the using block so the
                // hasher is still alive while hashing.
                return keys.Select(element => new Tuple<byte[], string>(hasher.ComputeHash(Encoding.UTF8.GetBytes(element.Item1)), element.Item2)).ToList();
            }
        }

        public static SecureString SecureStringFromString(string input)
        {
            SecureString output = new SecureString();
            foreach (char c in input)
            {
                output.AppendChar(c);
            }
            return output;
        }

        public static string StringFromSecureString(SecureString input)
        {
            IntPtr ptr = IntPtr.Zero;
            try
            {
                ptr = System.Runtime.InteropServices.Marshal.SecureStringToGlobalAllocUnicode(input);
                return System.Runtime.InteropServices.Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // Zeroes the unmanaged copy before freeing it, even when marshalling throws.
                System.Runtime.InteropServices.Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }
    }
}
