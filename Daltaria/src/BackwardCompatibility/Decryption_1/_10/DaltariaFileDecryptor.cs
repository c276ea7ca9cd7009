/*
 * Reads a legacy SPCF container and writes its decrypted contents to an output path. DecryptFile
 * drives a fixed sequence over one BinaryReader: header and version, the list of RSA-wrapped file
 * keys, plain and encrypted metadata, the HMAC, then AES-CBC chunks until end of stream. Each step
 * relies on the reader position left by the one before and on shared fields: decryptedFileKey from
 * ReadKeys feeds metadata decryption, chunk decryption and the HMAC, and decryptedBuffer holds the
 * latest chunk. Errors raised as SpcfReaderException end in a false return with ErrorMessage set;
 * other exceptions propagate to the caller.
 */
using Newtonsoft.Json;
using Services.Crypto;
using Daltaria.Service.Tracking;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions;

namespace Daltaria.BackwardCompatibility.Decryption_1._10
{
    public class DaltariaFileDecryptor
    {
        /// <summary>
        /// Set by ReadDaltariaHeader; until then it holds version_1, the enum's default value, and
        /// it decides which encrypted metadata property gets filled.
        /// </summary>
        public FileVersion fileVersion;
        public EncryptedMetadata_1 EncryptedMetadata_1 { get; private set; }
        public EncryptedMetadata_1_1 EncryptedMetadata_1_1 { get; private set; }
        /// <summary>
        /// Null when the plain metadata string was empty or not valid JSON, which makes
        /// VerifyPlainMetadata fail.
        /// </summary>
        private PlainMetadata plain_metadata_1;
        private BinaryReader reader;
        /// <summary>
        /// Null until some private key unwraps a key entry; HasDecryptedFileKey tests exactly this.
        /// </summary>
        private byte[] decryptedFileKey;
        /// <summary>
        /// Plaintext of the most recent chunk, overwritten by each DecryptNextChunk_AES_256_CBC
        /// call.
        /// </summary>
        private byte[] decryptedBuffer;
        private byte[] hmac;
        public string ErrorMessage;

        private List<string> privateKeys;
        private readonly string inputPath;
        private readonly string outputPath;

        /// <summary>
        /// Only stores the paths and keys; no file is opened until DecryptFile.
        /// </summary>
        public DaltariaFileDecryptor(string input_path, string output_path, List<string> private_keys)
        {
            this.inputPath = input_path;
            this.outputPath = output_path;
            this.privateKeys = private_keys;
        }

        public bool DecryptFile()
        {
            Log.File("SpcfFileReader.WriteDecrypted");
            // The reader is kept in a field so every private reader method shares one stream
            // position; it is disposed when DecryptFile returns.
            using (reader = new BinaryReader(File.OpenRead(inputPath)))
            {
                try
                {
                    try
                    {
                        // The call order matches the file layout and each call consumes exactly
                        // its section; ReadMetadata must follow ReadKeys because the encrypted
                        // metadata needs the file key.
                        ReadDaltariaHeader();
                        ReadKeys();
                        ReadMetadata();
                        if (!VerifyPlainMetadata())
                        {
                            ErrorMessage = "Niepoprawny format pliku";
                            return false;
                        }

                        ReadHMAC();

                        // The first chunk is decrypted and checked against the HMAC before the
                        // output file is created, so an HMAC mismatch leaves the output path
                        // untouched.
                        DecryptNextChunk_AES_256_CBC();
                        VerifyHMAC();

                        using (var stream = new BinaryWriter(File.Open(outputPath, FileMode.Create)))
                        {
                            stream.Write(decryptedBuffer);
                            // Remaining chunks are read until the position reaches the stream
                            // length; a chunk cut off inside a length prefix makes ReadInt32 throw
                            // EndOfStreamException, handled below.
                            while (reader.BaseStream.Position != reader.BaseStream.Length)
                            {
                                DecryptNextChunk_AES_256_CBC();
                                stream.Write(decryptedBuffer);
                            }
                        }
                    }
                    catch (EndOfStreamException)
                    {
                        // Running out of data in the middle of a structure is reported as an
                        // invalid format rather than as an I/O error.
                        throw new SpcfInvalidFormatException();
                    }
                }
                catch (SpcfReaderException e)
                {
                    ErrorMessage = e.Message;
                    Log.File("SpcfFileReader.WriteDecrypted done (fail)");
                    return false;
                }
            }
            Log.File("SpcfFileReader.WriteDecrypted done (success)");
            return true;
        }
        private void ReadHMAC()
        {
            hmac = ReadByteArray();
        }

        private void VerifyHMAC()
        {
            Log.File("SpcfFileReader.VerifyHMAC");
            // The HMAC key is the unwrapped file key itself, and the input is whatever
            // decryptedBuffer holds, which at the single call site is the first chunk.
            var result = new HMACSHA256(decryptedFileKey).ComputeHash(decryptedBuffer);
            if (!hmac.SequenceEqual(result))
            {
                throw new SpcfInvalidFormatException();
            }
        }


        /// <summary>
        /// Reads an Int32 length prefix and then that many bytes, e.g. prefix 16 followed by 16
        /// bytes; a zero or negative prefix yields null and consumes nothing more. ReadBytes
        /// returns fewer bytes instead of throwing if the stream ends early.
        /// </summary>
        private byte[] ReadByteArray()
        {
            int size = reader.ReadInt32();
            if (size <= 0)
            {
                return null;
            }
            return reader.ReadBytes(size);
        }

        /// <summary>
        /// Each chunk is stored as ciphertext then IV, both length-prefixed, and is decrypted with
        /// the file key; a null result from the AES service is treated as a corrupt file.
        /// </summary>
        private void DecryptNextChunk_AES_256_CBC()
        {
            var encryptedBuffer = ReadByteArray();
            var iv = ReadByteArray();

            decryptedBuffer = AESEncryptionService.Decrypt(encryptedBuffer, decryptedFileKey, iv);
            if (decryptedBuffer == null)
            {
                throw new SpcfInvalidFormatException();
            }
        }

        /// <summary>
        /// Both metadata blocks are BinaryReader length-prefixed strings, plain first; reading both
        /// in this order keeps the stream aligned even when parsing fails.
        /// </summary>
        private void ReadMetadata()
        {
            ReadPlainMetadata(reader.ReadString());
            ReadEncryptedMetadata(reader.ReadString());
        }

        /// <summary>
        /// Decrypts with the file key and deserializes into the type matching fileVersion. Any
        /// failure, including a null decryption, leaves both properties null without stopping
        /// DecryptFile, and OldFileDecryptor then adds no tracking record.
        /// </summary>
        private void ReadEncryptedMetadata(string encrypted_metadata_json)
        {
            Log.File("Encrypted meta size: " + encrypted_metadata_json.Length);

            try
            {
                CryptData cipher = new CryptData(decryptedFileKey);
                byte[] decryptedData = cipher.Decrypt(encrypted_metadata_json);

                if (decryptedData == null)
                {
                    Log.File("ProcessEncryptedMeta json decrypt failed");
                    return;
                }
                string data_string = Encoding.UTF8.GetString(decryptedData);

                Log.File("Decrypted meta size: " + data_string.Length);

                if (fileVersion == FileVersion.version_1)
                {
                    EncryptedMetadata_1 = JsonConvert.DeserializeObject<EncryptedMetadata_1>(data_string);
                }
                else if (fileVersion == FileVersion.version_1_1)
                {
                    EncryptedMetadata_1_1 = JsonConvert.DeserializeObject<EncryptedMetadata_1_1>(data_string);
                }
            }
            catch (Exception e) { }
        }

        private void ReadPlainMetadata(string plain_metadata_json)
        {
            // An empty string leaves the field unchanged, normally null, so verification later
            // fails.
            if (string.IsNullOrEmpty(plain_metadata_json))
            {
                return;
            }
            try
            {
                this.plain_metadata_1 = JsonConvert.DeserializeObject<PlainMetadata>(plain_metadata_json);
            }
            catch (Exception e)
            {
                this.plain_metadata_1 = null;
            }
        }


        /// <summary>
        /// Every entry is read even after a key is found, because the entries precede the metadata
        /// and must all be consumed to keep the reader aligned. With two entries where only the
        /// second opens, the first attempt yields null and the second sets decryptedFileKey.
        /// </summary>
        private void ReadKeys()
        {
            Log.File("SpcfFileReader.ReadKeys");    
            int n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                Log.File("SpcfFileReader.ReadKeys. Key: {0}", i);    
                byte[] encryptedFileKey = ReadByteArray();
                if (!HasDecryptedFileKey())
                {
                    DecryptFileKey(encryptedFileKey);
                }


            }
            // Zero entries, or no entry that any private key opens, ends decryption with a
            // permission error.
            if (!HasDecryptedFileKey())
            {
                throw new SpcfReaderException("Brak uprawnienia do odszyfrowania tego pliku.");
            }
        }

        /// <summary>
        /// The magic string and the version string are BinaryReader length-prefixed strings; only
        /// "1" and "1.1" are accepted as versions.
        /// </summary>
        private void ReadDaltariaHeader()
        {
            string headerString = reader.ReadString();
            if (headerString != "DALTARIA.SPCF")
            {
                throw new SpcfReaderException("Plik nie jest poprawnym plikiem spcf.");
            }

            string versionString = reader.ReadString();
            if (versionString == "1")
            {
                this.fileVersion = FileVersion.version_1;
            }
            else if (versionString == "1.1")
            {
                this.fileVersion = FileVersion.version_1_1;
            }
            else
            {
                throw new SpcfReaderException("Plik nie jest poprawnym plikiem .spcf");
            }
        }

        /// <summary>
        /// Loads the XML-serialized RSA key and decrypts with OAEP padding; a wrong key surfaces as
        /// CryptographicException, mapped to null so the caller can try the next key.
        /// </summary>
        private byte[] DecryptRSA(byte[] data, string plainPrivateKey)
        {
            Log.File("SpcfFileReader.DecryptRSA. plainPrivateKey: {0}b", plainPrivateKey.Length);
            var csp = new RSACryptoServiceProvider();

            if (string.IsNullOrEmpty(plainPrivateKey))
            {
                Log.File("SpcfFileReader.DecryptRSA: PlainPrivateKey is null");
                return null;
            }
            csp.FromXmlString(plainPrivateKey);
            try
            {
                return csp.Decrypt(data, true);
            }
            catch (CryptographicException e)
            {
                return null;
            }
        }

        /// <summary>
        /// Tries the private keys in list order and stops at the first that yields a key; once
        /// decryptedFileKey is set, later entries in ReadKeys no longer call this method.
        /// </summary>
        private void DecryptFileKey(byte[] encryptedFileKey)
        {
            foreach(var privateKey in privateKeys)
            {
                if (HasDecryptedFileKey())
                {
                    break;
                }
                decryptedFileKey = DecryptRSA(encryptedFileKey, privateKey);
            }
        }

        /// <summary>
        /// Consumes a key list without decrypting it: the count, then each length-prefixed entry.
        /// </summary>
        private void SkipKeys()
        {
            Log.File("SpcfFileReader.SkipKeys");    
            int n = reader.ReadInt32();
            for (int i = 0; i < n; ++i)
            {
                // do odrzucenia
                ReadByteArray();
            }
        }

        private bool HasDecryptedFileKey()
        {
            return decryptedFileKey != null;
        }

        /// <summary>
        /// Returns null until valid plain metadata JSON is parsed; after DecryptFile returns true
        /// it is never null, since VerifyPlainMetadata rejects null.
        /// </summary>
        public PlainMetadata GetDaltariaPlainMetadata()
        {
            return plain_metadata_1;
        }

        /// <summary>
        /// Directories must have no extension. Files may have none, or a dot followed only by word
        /// characters: ".pdf" passes, while "pdf", ".tar.gz" and ". txt" fail.
        /// </summary>
        private bool VerifyPlainMetadata()
        {
            if (this.plain_metadata_1 == null)
            {
                return false;
            }
            if (this.plain_metadata_1.IsDirectory)
            {
                return string.IsNullOrEmpty(this.plain_metadata_1.Extension);
            }
            else
            {
                if (string.IsNullOrEmpty(this.plain_metadata_1.Extension))
                {
                    return true;
                }
                return Regex.IsMatch(this.plain_metadata_1.Extension, @"^\.[\w]+$");
            }
        }
    }
}
