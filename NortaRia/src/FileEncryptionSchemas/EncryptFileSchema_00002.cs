using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NortaRia.FileMetadata;
using System.Security.Cryptography;
using static Daltaria.Utilities.CryptoUtilities;

namespace NortaRia.FileEncryptionSchemas
{
    /// <summary>
    /// Current format, version 2. Its head layout matches version 1 except for the version field.
    /// </summary>
    internal class EncryptFileSchema_00002
    {
        private const uint FILE_BLOCK_SIZE = 1048576; // 1MB - 2^20 B

        /// <summary>
        /// Szyfruje plik.
        /// </summary>
        /// <param name="inputFilePath">Ścieżka do pliku, który ma zostać zaszyfrowany.</param>
        /// <param name="outputFilePath">Ścieżka do zaszyfrowanego pliku.</param>
        /// <param name="metadata"><see cref="NortaRia.FileMetadata.Metadata"/> dodawane do pliku.</param>
        /// <param name="public_keys">Lista publicznych kluczy RSA wraz z guid-ami ich właścicieli używanych do szyfrowania.</param>
        /// <exception cref="Exception"/>
        /// <exception cref="FileNotFoundException"/>
        public static void Encrypt(string inputFilePath, string outputFilePath, Metadata metadata, List<Tuple<byte[], string>> public_keys)
        {
            // A fresh random key and nonce are made for every file. Both are wrapped for each
            // recipient and wiped once the backend is done.
            var key = GenerateCryptoSecureRandomBytes(KEY_SIZE);
            var nonce = GenerateCryptoSecureRandomBytes(NONCE_SIZE);

            List<Tuple<byte[], byte[]>> access_list = CreateAccessList(public_keys, key, nonce);

            long length = new FileInfo(inputFilePath).Length;

            // Example: a 2,500,000-byte file gives 2 full 1 MiB blocks and a 402,848-byte tail.
            ulong src_full_blocks = (ulong)length / FILE_BLOCK_SIZE;
            ulong last_block = (ulong)length % FILE_BLOCK_SIZE;
            // Bit 0 marks a partial last block, and the higher bits hold the full-block count. In
            // the example, (2<<1)|1 = 5.
            ulong blocks_info = (src_full_blocks << 1) | ((last_block > 0) ? (ulong)1 : 0);

            using (var ms = new MemoryStream())
            {
                using BinaryWriter writer = new(ms);
                writer.Write(Encoding.UTF8.GetBytes(Constants.FileHeader));
                writer.Write(Constants.FileVersion_002);
                writer.Write(blocks_info);
                // The head continues with an int entry count, then for each entry a short
                // ciphertext length, 8 GUID bytes and the ciphertext. DiscoverKey reads back
                // exactly this layout.
                writer.Write(access_list.Count);

                foreach (var item in access_list)
                {
                    writer.Write((short)item.Item2.Length);
                    writer.Write(item.Item1);
                    writer.Write(item.Item2);
                }

                // The head bytes are passed to the backend, which writes them to the output. The
                // metadata JSON is handed over separately.
                var fileHead = ms.ToArray();
                BackendEncryption.Encrypt(inputFilePath, outputFilePath, FILE_BLOCK_SIZE, src_full_blocks, last_block, fileHead, Encoding.UTF8.GetBytes(metadata.ToJson()), key, nonce);
                ByteArrayCleaner(key);
                ByteArrayCleaner(nonce);
            }
        }

        /// <summary>
        /// Tworzy listę danych dostępu.
        /// </summary>
        /// <param name="publicKeys">Lista publicznych kluczy RSA wraz z guid-ami ich właścicieli używanych do szyfrowania.</param>
        /// <param name="key">Klucz pliku.</param>
        /// <param name="nonce">Nonce pliku.</param>
        /// <returns>Lista składająca się z "guid, klucz pliku zaszyfrowany kluczem publicznym"</returns>
        public static List<Tuple<byte[], byte[]>> CreateAccessList(List<Tuple<byte[], string>> publicKeys, byte[] key, byte[] nonce)
        {
            List<Tuple<byte[], byte[]>> access_list = new();

            using var publicKey = new RSACryptoServiceProvider();

            foreach (var item in publicKeys)
            {
                publicKey.FromXmlString(item.Item2);

                // Only the first 8 bytes of each recipient's identifier are stored. key||nonce is
                // encrypted with RSA-OAEP, so decryption must also use OAEP.
                access_list.Add(new Tuple<byte[], byte[]>(item.Item1.Take(8).ToArray(), publicKey.Encrypt(key.Concat(nonce).ToArray(), true)));
            }

            return access_list;
        }
    }
}
