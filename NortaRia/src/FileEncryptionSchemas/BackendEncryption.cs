/*
 * Passes a prepared file header and metadata JSON bytes, with their lengths, plus the file key and
 * nonce to the native encryptor, which writes the output file in blocks of the given size.
 */
using FileSecurityLibrary;

namespace NortaRia.FileEncryptionSchemas
{
    internal static class BackendEncryption
    {
        unsafe public static void Encrypt(string inputFilePath, string outputFilePath, uint blockSize, ulong fullBlocks, ulong lastBlock,
            byte[] fileHead, byte[] metadata, byte[] key, byte[] nonce)
        {
            // Pinning keeps the four arrays fixed in memory for the native call.
            fixed (byte* keyPtr = key)
            fixed (byte* noncePtr = nonce)
            fixed (byte* metadataPtr = metadata)
            fixed (byte* fileHeadPtr = fileHead)
            {
                var fileEncryptor = new FileSecurityLibrary.FileEncryptor();
                fileEncryptor.StartEncryption(inputFilePath, outputFilePath, blockSize, fullBlocks, lastBlock,
                    fileHeadPtr, (uint)fileHead.Length, metadataPtr, (uint)metadata.Length, keyPtr, noncePtr);
            }
        }
    }
}
