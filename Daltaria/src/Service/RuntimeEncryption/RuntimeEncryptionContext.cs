using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Daltaria.Service.RuntimeEncryption.Exceptions;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.Utilities;
using NortaRia;
using NortaRia.FileMetadata;
using Shared.Enums;

namespace Daltaria.Service.RuntimeEncryption
{
    /// <summary>
    /// Opens a decrypted copy in its default program and, once that program closes, encrypts the
    /// copy again for the same people and deletes it.
    /// </summary>
    public class RuntimeEncryptionContext
    {
        public void ProcessFile(string path, Metadata metadata, List<string> emails)
        {
            using (var process = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }))
            {
                if (process == null)
                    throw new DefaultApplicationClosureAwaitException();
                process.WaitForExit();
            }

            // The user removed the copy instead of leaving it to be encrypted again.
            if (!File.Exists(path))
                throw new UserAbortAwaitException();

            try
            {
                var shareHelper = ShareHelper.Initialize(metadata.SharedWith.Union(emails).ToList(), DownloadKeysMode.NO_RESTRICT);
                var newMetadata = (Metadata)metadata.Clone();
                newMetadata.FileSize = new FileInfo(path).Length;
                FileEncryptor.EncryptFile(path, path + Constants.FileExtension, newMetadata, CryptoUtilities.TransformUserIDToHashInKeysList(shareHelper.PublicKeys));
            }
            catch (Exception e)
            {
                throw new FileEncryptException(e.Message);
            }

            try
            {
                File.Delete(path);
            }
            catch (Exception e)
            {
                throw new FileDeleteException(e.Message);
            }
        }

        public void ProcessDirectory(string path)
        {
            Process.Start(new ProcessStartInfo(path) { UseShellExecute = true })?.Dispose();
        }
    }
}
