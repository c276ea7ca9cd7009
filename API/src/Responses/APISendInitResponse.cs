/*
 * Send-init reply; ConfirmationToken stays empty rather than null when the JSON omits it.
 */
namespace API.Responses
{
    public class APISendInitResponse : APIBaseResponse
    {
        public string ConfirmationToken { get; set; } = string.Empty;
    }
}
