/*
 * Bridges the managed decryption schemas to the native FileSecurityLibrary decryptor. Both public
 * methods pin the key and nonce and run one native operation with the data offset and block info
 * found earlier. They then turn a failing status code into a managed exception and parse the
 * metadata JSON the native side returns.
 */
using System;
using System.IO;
using FileSecurityLibrary;
using NortaRia.FileMetadata;

namespace NortaRia.FileDecryptionSchemas
{
    internal static class BackendDecryption
    {
        unsafe public static Metadata? DecryptFile(string inputFilePath, string outputFilePath, uint blockSize,
            uint dataBeginLocation, ulong blocksInfo, byte[] key, byte[] nonce, int backendVersion)
        {
            // The arrays are pinned so the raw pointers handed to native code stay valid until the
            // call returns; the caller wipes them afterwards.
            fixed (byte* keyPtr = key)
            fixed (byte* noncePtr = nonce)
            {
                var fileDecryptor = new FileSecurityLibrary.FileDecryptor();
                var result = fileDecryptor.StartDecryption(inputFilePath, outputFilePath, blockSize, dataBeginLocation, blocksInfo, keyPtr, noncePtr, backendVersion);
                EnsureSuccess(result, fileDecryptor.GetStatusCode());
                return Metadata.FromJson(fileDecryptor.GetMetadata());
            }
        }

        unsafe public static Metadata CheckFileIntegrity(string inputFilePath, uint blockSize,
            uint dataBeginLocation, ulong blocksInfo, byte[] key, byte[] nonce, int backendVersion)
        {
            fixed (byte* keyPtr = key)
            fixed (byte* noncePtr = nonce)
            {
                var fileDecryptor = new FileSecurityLibrary.FileDecryptor();
                // Same as decryption but without an output path, so the file is only verified and
                // its metadata read.
                var result = fileDecryptor.CheckFileIntegrity(inputFilePath, blockSize, dataBeginLocation, blocksInfo, keyPtr, noncePtr, backendVersion);
                EnsureSuccess(result, fileDecryptor.GetStatusCode());
                return Metadata.FromJson(fileDecryptor.GetMetadata());
            }
        }

        private static void EnsureSuccess(bool result, int statusCode)
        {
            // Only a false result with a negative status code is treated as an error; codes
            // matched by no case below return without throwing.
            if(!result&&statusCode<0)
            {
                var statusEnum = (STATUS_CODES)statusCode;
                switch(statusEnum)
                {
                    // Tag or additional-data failures mean the content or key do not verify,
                    // surfaced as AuthenticationException.
                    case STATUS_CODES.OPERATION_TERMINATED_DUE_TO_INVALID_AAD:
                    case STATUS_CODES.AAD_IN_INVALID_MEMORY_SPACE:
                    case STATUS_CODES.OPERATION_TERMINATED_DUE_TO_INVALID_TAG:
                        throw new Exceptions.AuthenticationException();
                    case STATUS_CODES.NONCE_IN_INVALID_MEMORY_SPACE:
                    case STATUS_CODES.KEY_IN_INVALID_MEMORY_SPACE:
                    case STATUS_CODES.IO_PROCESSOR_IN_INVALID_MEMORY_SPACE:
                        throw new Exception("Krytyczny błąd deszyfrowania.");
                    case STATUS_CODES.OUTPUT_FILE_CORRUPTED:
                        throw new IOException("Nie powiodło sie utworzenie rozszyfrowanego pliku.");
                    case STATUS_CODES.FILE_BLOCKED:
                        throw new IOException("Aplikacja nie może uzyskać dostępu do wybranego pliku.");
                }
            }
        }
    }
}
