/*
 * One public and private key pair; HasKeys is true only when both are non-empty, the same rule
 * UploadEndpoint applies.
 */
namespace API.Responses.SubResponses
{
    public class APISubKeysPairResponse
    {
        public string Public { get; set; } = null;

        public string Private { get; set; } = null;

        public bool HasKeys
        {
            get => !string.IsNullOrEmpty(Public) && !string.IsNullOrEmpty(Private);
        }
    }
}
