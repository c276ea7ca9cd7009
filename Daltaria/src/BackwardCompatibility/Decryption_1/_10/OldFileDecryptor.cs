/*
 * Static entry point that runs DaltariaFileDecryptor, turns any failure into
 * OldFileDecryptException, and, for files whose plain metadata sets the tracking flag, queues at
 * most one decryption record keyed by the document ID. It returns the extension from the plain
 * metadata, which may be null or empty, as it must be for a directory.
 */
using Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions;
using Daltaria.Service.Tracking;
using System;
using System.Collections.Generic;
using System.IO;

namespace Daltaria.BackwardCompatibility.Decryption_1._10
{
    static class OldFileDecryptor
    {
        public static string DecryptFile(string input_path, string output_path, List<string> private_keys)
        {
            DaltariaFileDecryptor daltariaFileDecryptor = new DaltariaFileDecryptor(input_path, output_path, private_keys);
            try
            {
                if (!daltariaFileDecryptor.DecryptFile())
                {
                    // A false return carries its reason only in ErrorMessage, so it is rethrown
                    // here to share the wrapping path below.
                    throw new Exception(daltariaFileDecryptor.ErrorMessage);
                }
            }
            catch (Exception e)
            {
                Log.File(e.StackTrace);
                // The new exception keeps only the message and not the original as inner
                // exception, which is why the stack trace is logged first.
                throw new OldFileDecryptException(e.Message);
            }

            // Reached only after success, so GetDaltariaPlainMetadata is non-null here. Version 1
            // files with tracking and a document ID are recorded and return early, so the switch
            // below never adds a second record.
            if (daltariaFileDecryptor.fileVersion.Equals(FileVersion.version_1) &&
                daltariaFileDecryptor.GetDaltariaPlainMetadata().IsTracking &&
                !String.IsNullOrEmpty(daltariaFileDecryptor.EncryptedMetadata_1?.DocumentID))
            {
                RecordQueueHelper.AddDecryptionRecord(daltariaFileDecryptor.EncryptedMetadata_1.DocumentID, output_path);
                return daltariaFileDecryptor.GetDaltariaPlainMetadata().Extension;
            }

            // A record is added only when decrypted metadata exists with a non-empty DocumentID;
            // otherwise tracking is skipped without error.
            if (daltariaFileDecryptor.GetDaltariaPlainMetadata().IsTracking)
            {
                switch (daltariaFileDecryptor.fileVersion)
                {
                    case FileVersion.version_1:
                        if (daltariaFileDecryptor.EncryptedMetadata_1 == null ||
                            (String.IsNullOrEmpty(daltariaFileDecryptor.EncryptedMetadata_1.DocumentID)))
                        {
                            break;
                        };
                        RecordQueueHelper.AddDecryptionRecord(daltariaFileDecryptor.EncryptedMetadata_1.DocumentID, output_path);
                        break;
                    case FileVersion.version_1_1:
                        if (daltariaFileDecryptor.EncryptedMetadata_1_1 == null ||
                            (String.IsNullOrEmpty(daltariaFileDecryptor.EncryptedMetadata_1_1.DocumentID)))
                        {
                            break;
                        }
                        RecordQueueHelper.AddDecryptionRecord(daltariaFileDecryptor.EncryptedMetadata_1_1.DocumentID, output_path);
                        break;
                    default:
                        break;
                }
            }

            return daltariaFileDecryptor.GetDaltariaPlainMetadata().Extension;
        }
    }
}
