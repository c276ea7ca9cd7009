/*
 * Records the result of a processing step: the resulting file path on success, or an error text on
 * failure.
 */
namespace Daltaria.Service.NoAccountSend {
    public class SendToProcessStatus {
        public readonly bool JobStatus;

        public readonly string SendToFilePath;

        public readonly string EncryptionError;

        public SendToProcessStatus(bool job_status, string file_path, string error) {
            JobStatus = job_status;
            // A successful job keeps only the path, and a failed job keeps only the error.
            SendToFilePath = job_status ? file_path : null;
            EncryptionError = !job_status ? error : null;
        }

    }
}
