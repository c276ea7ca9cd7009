/*
 * Groups the personal and company key pairs; either stays null when absent.
 */
namespace API.Responses.SubResponses
{
    public class APISubKeysResponse
    {
        public APISubKeysPairResponse Personal { get; set; }

        public APISubKeysPairResponse Company { get; set; }
    }
}
