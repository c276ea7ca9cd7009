using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NortaRia.Exceptions;
using NortaRia.FileMetadata;
using System.Security.Cryptography;
using static Daltaria.Utilities.CryptoUtilities;

namespace NortaRia.FileDecryptionSchemas
{
    /// <summary>
    /// Reads format version 1: finds the caller's wrapped key, then lets the backend decrypt from
    /// the end of the key table.
    /// </summary>
    internal class DecryptFileSchema_00001
    {
        /// <summary>
        /// 4 header bytes + 2 version bytes + 8 blocks bytes = 14, which is where the entry count
        /// starts.
        /// </summary>
        private const uint KEY_DATA_LOCATION = sizeof(ushort) + sizeof(ulong) + 4; // protocol version + number of blocks in the file + identifier
        private const uint FILE_BLOCK_SIZE = 1048576; // 1MB - 2^20 B

        /// <summary>
        /// Deszyfruje plik.
        /// </summary>
        /// <param name="inputFilePath">Ścieżka do zaszyfrowanego pliku.</param>
        /// <param name="outputFilePath">Ścieżka docelowa pliku.</param>
        /// <param name="privateKeys">Lista prywatnych kluczy RSA wraz z guid-ami.</param>
        /// <param name="blocksInfo">Dane o liczbie bloków.</param>
        /// <returns>Obiekt <see cref="Metadata"/> w którym zawarte są metadane pliku.</returns>
        /// <exception cref="AccessDeniedException">Wywołanie w przypadku nie znalezienia w pliku danych dostępu użytkownika.</exception>
        /// <exception cref="AuthenticationException">Wywołanie w przypadku nie zgodności sum kontrolnych.</exception>
        /// <exception cref="Exception">Wywołanie w przypadku nie znalezienia odpowiedniego klucza prywatnego.</exception>
        public static Metadata Decrypt(string inputFilePath, string outputFilePath, List<Tuple<byte[], string>> privateKeys, ulong blocksInfo)
        {
            var ctx = DiscoverKey(inputFilePath, privateKeys);

            try
            {
                return BackendDecryption.DecryptFile(inputFilePath, outputFilePath, FILE_BLOCK_SIZE, ctx.Item1, blocksInfo, ctx.Item2, ctx.Item3, Constants.FileVersion_001);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                // The key and nonce are wiped whether the backend succeeds or throws.
                ByteArrayCleaner(ctx.Item2);
                ByteArrayCleaner(ctx.Item3);
            }
        }

        public static Metadata CheckFileIntegrity(string inputFilePath, List<Tuple<byte[], string>> privateKeys, ulong blocksInfo)
        {
            var ctx = DiscoverKey(inputFilePath, privateKeys);
            try
            {
                return BackendDecryption.CheckFileIntegrity(inputFilePath, FILE_BLOCK_SIZE, ctx.Item1, blocksInfo, ctx.Item2, ctx.Item3, Constants.FileVersion_001);
            }
            catch (Exception ex)
            {
                throw ex;
            }
            finally
            {
                ByteArrayCleaner(ctx.Item2);
                ByteArrayCleaner(ctx.Item3);
            }
        }

        /// <summary>
        /// Szuka danych dostępu użytkownika do pliku.
        /// </summary>
        /// <param name="inputFilePath">Ścieżka do zaszyfrowanego pliku.</param>
        /// <param name="privateKeys">Lista prywatnych kluczy RSA wraz z guid-ami.</param>
        /// <returns>Krotka <see cref="Tuple"/> zawierająca pozycję w pliku od której zaczynają sie dane oraz klucz i nonce do pliku.</returns>
        /// <exception cref="AccessDeniedException">Wywołanie w przypadku nie znalezienia w pliku danych dostępu użytkownika.</exception>
        /// <exception cref="AuthenticationException">Wywołanie w przypadku nie zgodności sum kontrolnych.</exception>
        /// <exception cref="Exception">Wywołanie w przypadku nie znalezienia odpowiedniego klucza prywatnego.</exception>
        public static Tuple<uint, byte[], byte[]> DiscoverKey(string inputFilePath, List<Tuple<byte[], string>> privateKeys)
        {
            // The whole key table is read even after a match, so the final stream position marks
            // where the encrypted data begins.
            byte[]? key = null, nonce = null;
            uint data_begin_location = 0;
            bool access_granted = false;
            try
            {
                using BinaryReader reader = new(File.OpenRead(inputFilePath));
                reader.BaseStream.Position = KEY_DATA_LOCATION;

                uint items = reader.ReadUInt32();

                // For each entry the layout is a short length, 8 GUID bytes, then the ciphertext,
                // mirroring CreateAccessList.
                for (int it = 0; it < items; it++)
                {
                    short keyLen = reader.ReadInt16();
                    var guid_part = reader.ReadBytes(8);

                    if (!access_granted)
                    {
                        var encryptedKey = reader.ReadBytes(keyLen);

                        foreach (var item in privateKeys)
                        {
                            // Matching uses only the first 8 bytes of the identifier. If a
                            // matching key fails OAEP decryption, the next private key is tried.
                            if (guid_part.SequenceEqual(item.Item1.Take(8)))
                            {
                                try
                                {
                                    using var privateKey = new RSACryptoServiceProvider();
                                    privateKey.FromXmlString(item.Item2);

                                    byte[] multikey = privateKey.Decrypt(encryptedKey, true);

                                    // key||nonce is split using the same KEY_SIZE and NONCE_SIZE
                                    // that the encryptor used.
                                    key = multikey.Take(KEY_SIZE).ToArray();
                                    nonce = multikey.Skip(KEY_SIZE).Take(NONCE_SIZE).ToArray();

                                    access_granted = true;

                                    break;
                                }
                                catch (CryptographicException)
                                {
                                    continue;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Once a match is found, later ciphertexts are skipped rather than read.
                        reader.BaseStream.Position += keyLen;
                    }
                }

                data_begin_location = (uint)reader.BaseStream.Position;
            }
            catch (Exception)
            {
                // Any read or parse failure in the table, including a truncated file, is reported
                // as AuthenticationException.
                throw new AuthenticationException();
            }

            if (!access_granted)
            {
                throw new AccessDeniedException();
            }

            return new Tuple<uint, byte[], byte[]>(data_begin_location, key, nonce);
        }
    }
}
