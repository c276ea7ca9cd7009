/*
 * Opens, or only verifies, a file in the layout BlockCipher describes. It copies the key and nonce
 * out of unmanaged memory, unseals the metadata as section 0 and then each block as sections 1 to
 * n, and writes plaintext only when an output path is given. The static progress fields are shared
 * by every instance and advance once per block. statusCode is set ahead of each stage, so a caught
 * exception leaves the code of the stage that failed.
 */
using System;
using System.IO;
using System.Text;
using Org.BouncyCastle.Crypto;

namespace FileSecurityLibrary
{
    /// <summary>
    /// Reads what FileEncryptor wrote. A failure returns false and leaves its code in
    /// GetStatusCode; no partly decrypted output is left behind.
    /// </summary>
    public unsafe class FileDecryptor
    {
        /// <summary>
        /// steps is the section count of the latest run and stepsDone the sections finished;
        /// canUseFields turns true only once both are set for that run.
        /// </summary>
        private static ulong steps;
        private static ulong stepsDone;
        private static bool canUseFields;

        public static ulong DecryptionSteps() => steps;
        public static ulong DecryptionStepsDone() => stepsDone;
        public static bool CanUseFields() => canUseFields;

        public static void ResetProgressIndicators()
        {
            steps = 0;
            stepsDone = 0;
            canUseFields = false;
        }

        private int statusCode;
        private string metadata;

        public int GetStatusCode() => statusCode;
        public string GetMetadata() => metadata;

        public bool StartDecryption(string inputFilePath, string outputFilePath, uint blockSize, uint dataBeginLocation, ulong blocksInfo,
            byte* key, byte* nonce, int backendVersion)
        {
            return Decrypt(inputFilePath, outputFilePath, blockSize, dataBeginLocation, blocksInfo, key, nonce);
        }

        /// <summary>
        /// Checks every tag as StartDecryption does, without writing any output.
        /// </summary>
        public bool CheckFileIntegrity(string inputFilePath, uint blockSize, uint dataBeginLocation, ulong blocksInfo,
            byte* key, byte* nonce, int backendVersion)
        {
            return Decrypt(inputFilePath, null, blockSize, dataBeginLocation, blocksInfo, key, nonce);
        }

        private bool Decrypt(string inputFilePath, string? outputFilePath, uint blockSize, uint dataBeginLocation, ulong blocksInfo, byte* key, byte* nonce)
        {
            var fileKey = BlockCipher.Copy(key, BlockCipher.KEY_SIZE);
            var fileNonce = BlockCipher.Copy(nonce, BlockCipher.NONCE_SIZE);
            FileStream? output = null;
            // Kept while the input is opened, so a locked or unreadable file reports FILE_BLOCKED.
            statusCode = (int)STATUS_CODES.FILE_BLOCKED;
            try
            {
                using var reader = new BinaryReader(File.Open(inputFilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                statusCode = (int)STATUS_CODES.OPERATION_TERMINATED_DUE_TO_INVALID_TAG;

                var head = BlockCipher.ReadExactly(reader, (int)dataBeginLocation);
                // Length of the sealed metadata, tag included. A negative value makes ReadBytes
                // throw an ArgumentException subclass, which the catch turns into false.
                int sealedLength = reader.ReadInt32();
                var metadataBytes = BlockCipher.Seal(false, fileKey, fileNonce, 0, head, BlockCipher.ReadExactly(reader, sealedLength), sealedLength);

                // The low bit flags a trailing partial block and the rest counts full ones:
                // blocksInfo 7 gives 3 full blocks plus 1 partial, so 4 sections, while 6 gives 3.
                ulong fullBlocks = blocksInfo >> 1;
                ulong blocks = fullBlocks + (blocksInfo & 1);
                steps = blocks;
                stepsDone = 0;
                canUseFields = true;

                if (outputFilePath != null)
                {
                    statusCode = (int)STATUS_CODES.OUTPUT_FILE_CORRUPTED;
                    output = File.Create(outputFilePath);
                    statusCode = (int)STATUS_CODES.OPERATION_TERMINATED_DUE_TO_INVALID_TAG;
                }

                // Each full section is blockSize plus the 16-byte tag, so blockSize 4096 reads
                // 4112 bytes per section.
                for (ulong block = 1; block <= blocks; block++)
                {
                    // The last partial block is all that is left of the file.
                    int length = block <= fullBlocks ? (int)blockSize + BlockCipher.TAG_SIZE : (int)(reader.BaseStream.Length - reader.BaseStream.Position);
                    var plain = BlockCipher.Seal(false, fileKey, fileNonce, block, head, BlockCipher.ReadExactly(reader, length), length);
                    output?.Write(plain, 0, plain.Length);
                    stepsDone++;
                }

                // Bytes left after the last section fail the run. This can only happen when there
                // is no partial block, because a partial block would have taken them.
                if (reader.BaseStream.Position != reader.BaseStream.Length)
                    return false;

                metadata = Encoding.UTF8.GetString(metadataBytes);
                statusCode = (int)STATUS_CODES.SUCCESS;
                return true;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is InvalidCipherTextException || e is ArgumentException)
            {
                return false;
            }
            finally
            {
                output?.Dispose();
                // Any run that does not end in SUCCESS loses its output file, including a run that
                // fails the trailing-bytes check.
                if (output != null && statusCode != (int)STATUS_CODES.SUCCESS)
                    File.Delete(outputFilePath);
                Array.Clear(fileKey, 0, fileKey.Length);
                Array.Clear(fileNonce, 0, fileNonce.Length);
            }
        }
    }
}
