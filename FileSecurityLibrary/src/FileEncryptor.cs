/*
 * Encrypts a file into the layout FileDecryptor reads: the head as given, a length and the sealed
 * metadata as section 0, then each input block sealed as sections 1 to n. The progress fields are
 * static, shared with every instance, and advance once per block. Unlike FileDecryptor, failures
 * propagate as exceptions, and a partly written output is left in place.
 */
using System;
using System.IO;

namespace FileSecurityLibrary
{
    /// <summary>
    /// Writes the encrypted file; one progress step per block.
    /// </summary>
    public unsafe class FileEncryptor
    {
        private static ulong steps;
        private static ulong stepsDone;
        private static bool canUseFields;

        public static ulong EncryptionSteps() => steps;
        public static ulong EncryptionStepsDone() => stepsDone;
        public static bool CanUseFields() => canUseFields;

        public static void ResetProgressIndicators()
        {
            steps = 0;
            stepsDone = 0;
            canUseFields = false;
        }

        /// <summary>
        /// Throws when the input cannot be read or the output cannot be written.
        /// </summary>
        public void StartEncryption(string inputFilePath, string outputFilePath, uint blockSize, ulong fullBlocks, ulong lastBlock,
            byte* fileHead, uint fileHeadLength, byte* metadata, uint metadataLength, byte* key, byte* nonce)
        {
            var head = BlockCipher.Copy(fileHead, (int)fileHeadLength);
            var fileKey = BlockCipher.Copy(key, BlockCipher.KEY_SIZE);
            var fileNonce = BlockCipher.Copy(nonce, BlockCipher.NONCE_SIZE);
            try
            {
                using var reader = new BinaryReader(File.Open(inputFilePath, FileMode.Open, FileAccess.Read, FileShare.Read));
                using var writer = new BinaryWriter(File.Create(outputFilePath));

                // lastBlock is the partial block's byte count. For example, fullBlocks 3 with
                // lastBlock 100 gives 4 sections, the last one reading 100 bytes; lastBlock 0
                // gives 3.
                ulong blocks = fullBlocks + (lastBlock > 0 ? 1UL : 0UL);
                steps = blocks;
                stepsDone = 0;
                canUseFields = true;

                writer.Write(head);
                var sealedMetadata = BlockCipher.Seal(true, fileKey, fileNonce, 0, head, BlockCipher.Copy(metadata, (int)metadataLength), (int)metadataLength);
                // Written as a 4-byte little-endian int, equal to metadataLength plus the 16-byte
                // tag, which FileDecryptor reads back with ReadInt32.
                writer.Write(sealedMetadata.Length);
                writer.Write(sealedMetadata);

                for (ulong block = 1; block <= blocks; block++)
                {
                    int length = block <= fullBlocks ? (int)blockSize : (int)lastBlock;
                    // ReadExactly throws EndOfStreamException when the input is shorter than the
                    // counts say. Input beyond those counts is never read.
                    writer.Write(BlockCipher.Seal(true, fileKey, fileNonce, block, head, BlockCipher.ReadExactly(reader, length), length));
                    stepsDone++;
                }
            }
            finally
            {
                Array.Clear(fileKey, 0, fileKey.Length);
                Array.Clear(fileNonce, 0, fileNonce.Length);
            }
        }
    }
}
