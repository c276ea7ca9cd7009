/*
 * Password-based authenticated encryption that packs to and from JSON. `Encrypt` optionally
 * stretches the key with PBKDF2 (HMAC-SHA512, 64-byte random salt, 32-byte result), encrypts with
 * AES under a random 16-byte IV, and signs the JSON of those parameters with HMAC-SHA512 under the
 * same key. `Decrypt` re-derives the key from the stored salt and iteration count, recomputes the
 * MAC over the re-serialized parameters, and returns null when it does not match.
 */
using Newtonsoft.Json;
using Daltaria.Utilities;
using Services.Crypto;

using System;
using Daltaria;
using System.Text;
using System.Security.Cryptography;
using System.Linq;
using CryptSharp.Utility;

namespace Daltaria
{
    /// <summary>
    /// Outer envelope: `MAC` covers the JSON form of `Data`, not the raw ciphertext bytes.
    /// </summary>
    internal class CryptDataWithMACStruct
    {
        public CryptDataStruct Data { get; set; }
        public byte[] MAC { get; set; }
    }

    internal class CryptData
    {
        private const int SALT_SIZE = 64;
        private const int DEFAULT_ITERATIONS = 10000;

        public byte[] Key;
        public int Iterations;
        /// <summary>
        /// Set to true by the field initializer; only the two-argument boolean constructor can turn
        /// key stretching off.
        /// </summary>
        public bool UseStrongKey = true;

        public CryptData(byte[] key, bool useStrongKey)
        {
            Key = key;
            UseStrongKey = useStrongKey;
            Iterations = DEFAULT_ITERATIONS;
        }

        public CryptData(byte[] key, int iterations = DEFAULT_ITERATIONS)
        {
            Key = key;
            Iterations = iterations;
        }

        private byte[] GetStrongerKey(byte[] salt, int iterations)
        {
            // Uses `Key` as the PBKDF2 password. The 32-byte output suits AES-256; with the
            // default count, 10000 rounds of HMAC-SHA512 run per call.
            return Pbkdf2.ComputeDerivedKey(new HMACSHA512(Key), salt, iterations, 32);
        }

        private byte[] GetHMAC(string cipherText, byte[] key)
        {
            Log.File("CryptData.GetHMAC. cipherText: {0}b, key: {1}b",
                     cipherText.Length,
                     key.Length);

            HMACSHA512 hasher = new HMACSHA512(key);
            byte[] hash = hasher.ComputeHash(Encoding.UTF8.GetBytes(cipherText));

            Log.File("CryptData.GetHMAC done. Result: {0}b", hash.Length);

            return hash;
        }

        /// <summary>
        /// Re-serializes the parsed `Data` and compares MACs, so verification relies on Json.NET
        /// producing the same text that was signed, with the same property order and Base64 byte
        /// arrays.
        /// </summary>
        private bool IsValidMAC(CryptDataWithMACStruct cryptedDataWithMAC, byte[] key)
        {
            string json = JsonConvert.SerializeObject(cryptedDataWithMAC.Data);
            byte[] hash = GetHMAC(json, key);

            return cryptedDataWithMAC.MAC.SequenceEqual(hash);
        }

        public string Encrypt(string plainText)
        {
            // String input is encoded as UTF-16 (`Encoding.Unicode`), so callers must decode the
            // decrypted bytes with the same encoding.
            return Encrypt(Encoding.Unicode.GetBytes(plainText));
        }

        public string Encrypt(byte[] plainText)
        {
            byte[] salt = null;
            int iterations = 0;
            byte[] encryptionKey = Key;

            // Without stretching, `Salt` stays null, `Iterations` stays 0 and `Key` is used as-is
            // for both AES and the MAC.
            if (UseStrongKey)
            {
                salt = CryptoUtilities.GenerateCryptoSecureRandomBytes(SALT_SIZE);
                iterations = Iterations;
                encryptionKey = GetStrongerKey(salt, iterations);
            }

            byte[] iv = CryptoUtilities.GenerateCryptoSecureRandomBytes(16);

            CryptDataStruct cryptedData = new CryptDataStruct
            {
                Strong = UseStrongKey,
                Salt = salt,
                IV = iv,
                Iterations = iterations,
                CipherText = AESEncryptionService.Encrypt(plainText, encryptionKey, iv)
            };

            CryptDataWithMACStruct cryptedDataWithMAC = new CryptDataWithMACStruct
            {
                Data = cryptedData,
                MAC = GetHMAC(JsonConvert.SerializeObject(cryptedData), encryptionKey)
            };

            return JsonConvert.SerializeObject(cryptedDataWithMAC);
        }

        public byte[] Decrypt(string json)
        {
            CryptDataWithMACStruct cryptedDataWithMAC = JsonConvert.DeserializeObject<CryptDataWithMACStruct>(json);

            CryptDataStruct cryptedData = cryptedDataWithMAC.Data;
            // The stored `Strong` flag and iteration count drive derivation, not this instance's
            // settings, so data encrypted with other counts still decrypts.
            byte[] decryptionKey = cryptedData.Strong ? GetStrongerKey(cryptedData.Salt, cryptedData.Iterations) : Key;

            if (!IsValidMAC(cryptedDataWithMAC, decryptionKey))
            {
                // A MAC mismatch, such as a wrong password, yields null rather than an exception;
                // malformed JSON or a null `Data` still throws.
                return null;
            }
            else
            {
                return AESEncryptionService.Decrypt(cryptedData.CipherText, decryptionKey, cryptedData.IV);
            }
        }
    }
}
