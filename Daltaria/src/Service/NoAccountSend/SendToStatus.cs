/*
 * Outcomes of a send-to operation, naming the step that failed.
 */
namespace Daltaria.Service.NoAccountSend
{
    public enum SendToStatus
    {
        ValidationFailed,
        CheckEmailsFailed,
        DecryptFailed,
        EncryptFailed,
        Success,
        Fail,
    }
}
