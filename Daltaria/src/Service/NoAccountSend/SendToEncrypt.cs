/*
 * Records the result of an encryption step: a file path on success, or an error message on
 * failure.
 */
namespace Daltaria.Service.NoAccountSend {
    public class SendToEncrypt {
        public readonly bool JobStatus;

        public readonly string EncryptedFilePath;

        public readonly string EncryptionError;

        public SendToEncrypt(bool job_status, string file_path, string error) {
            JobStatus = job_status;
            // Only one of the path or the error is kept; the other becomes null.
            EncryptedFilePath = job_status ? file_path : null;
            EncryptionError = !job_status ? error : null;

        }
    }
}
