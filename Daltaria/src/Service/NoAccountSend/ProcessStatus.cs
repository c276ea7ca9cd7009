/*
 * Bundles the final outcome of one no-account send job: the overall job status, the send result,
 * the record-removal result, and the recipients reached. All fields are set once in the
 * constructor.
 */
using System.Collections.Generic;

namespace Daltaria.Service.NoAccountSend {
    public class ProcessStatus {
        public readonly SendToStatus JobStatus;
        public readonly SendToSendStatus SendStatus;
        public readonly SendToRecordRemoveStatus RemoveStatus;
        /// <summary>
        /// Holds the caller's list itself, not a copy, so later changes to that list show through
        /// here.
        /// </summary>
        public readonly List<string> SentTo;

        public ProcessStatus(SendToStatus status, SendToSendStatus send_status, SendToRecordRemoveStatus remove_status, List<string> sentTo) {
            JobStatus = status;
            SendStatus = send_status;
            RemoveStatus = remove_status;
            SentTo = sentTo;
        }
    }
}
