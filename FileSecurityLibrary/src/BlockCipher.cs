using System;
using System.IO;
using System.Runtime.InteropServices;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Parameters;

namespace FileSecurityLibrary
{
    /// <summary>
    /// Results of the backend; the failures are negative.
    /// </summary>
    public enum STATUS_CODES
    {
        SUCCESS = 0,
        OPERATION_TERMINATED_DUE_TO_INVALID_AAD = -1,
        AAD_IN_INVALID_MEMORY_SPACE = -2,
        OPERATION_TERMINATED_DUE_TO_INVALID_TAG = -3,
        NONCE_IN_INVALID_MEMORY_SPACE = -4,
        KEY_IN_INVALID_MEMORY_SPACE = -5,
        IO_PROCESSOR_IN_INVALID_MEMORY_SPACE = -6,
        OUTPUT_FILE_CORRUPTED = -7,
        FILE_BLOCKED = -8
    }

    /// <summary>
    /// AES-256-GCM over the encrypted file's layout: the head as given, an int length with the
    /// sealed metadata, then every block of the input sealed with its tag. Section n (0 is the
    /// metadata) uses the file nonce with n xored into its last 8 bytes, and the head is bound
    /// into every section as associated data.
    /// </summary>
    internal static class BlockCipher
    {
        public const int KEY_SIZE = 32;
        public const int NONCE_SIZE = 12;
        public const int TAG_SIZE = 16;

        public static unsafe byte[] Copy(byte* pointer, int length)
        {
            var bytes = new byte[length];
            Marshal.Copy((IntPtr)pointer, bytes, 0, length);
            return bytes;
        }

        /// <summary>
        /// Throws InvalidCipherTextException when a decrypted section's tag does not match.
        /// </summary>
        public static byte[] Seal(bool encrypt, byte[] key, byte[] nonce, ulong section, byte[] head, byte[] input, int length)
        {
            var sectionNonce = (byte[])nonce.Clone();
            for (int i = 0; i < 8; i++)
                sectionNonce[NONCE_SIZE - 1 - i] ^= (byte)(section >> (8 * i));

            var gcm = new GcmBlockCipher(new AesEngine());
            gcm.Init(encrypt, new AeadParameters(new KeyParameter(key), TAG_SIZE * 8, sectionNonce, head));
            var output = new byte[gcm.GetOutputSize(length)];
            int written = gcm.ProcessBytes(input, 0, length, output, 0);
            gcm.DoFinal(output, written);
            return output;
        }

        public static byte[] ReadExactly(BinaryReader reader, int length)
        {
            var bytes = reader.ReadBytes(length);
            if (bytes.Length != length)
                throw new EndOfStreamException();
            return bytes;
        }
    }
}
