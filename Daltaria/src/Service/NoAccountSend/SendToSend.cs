/*
 * Records the result of sending to several recipients. The status decides which recipient lists
 * are kept, so readers can check the status first and then read only the lists that are set.
 */
using System.Collections.Generic;

namespace Daltaria.Service.NoAccountSend {
    public class SendToSend {
        public readonly SendToSendStatus JobStatus;

        public readonly List<string> SendToSuccess;

        public readonly List<string> SendToFail;

        public SendToSend(SendToSendStatus job_status, List<string> send_to_success, List<string> send_to_fail) {
            JobStatus = job_status;
            // Success keeps only the success list. PartialSuccess keeps both lists. Fail keeps
            // only the fail list. For example, Fail with send_to_success ["a"] and send_to_fail
            // ["b"] stores SendToSuccess as null and SendToFail as ["b"]. Any other status value
            // matches no case, so both lists stay null.
            switch (JobStatus) {
                case SendToSendStatus.Success: {
                        SendToSuccess = send_to_success;
                        SendToFail = null;
                        break;
                    }
                case SendToSendStatus.PartialSuccess: {
                        SendToSuccess = send_to_success;
                        SendToFail = send_to_fail;
                        break;
                    }
                case SendToSendStatus.Fail: {
                        SendToSuccess = null;
                        SendToFail = send_to_fail;
                        break;
                    }
            }
        }
    }
}
