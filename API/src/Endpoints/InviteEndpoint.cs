/*
 * Sends one invitation message to several email addresses in a single authenticated post, with the
 * addresses joined by commas.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using API.Responses;

namespace API.Endpoints
{
    public static class InviteEndpoint
    {
        public static string URI => "/api/invite";

        public static async Task<APIInviteResponse> PostAsync(
            List<string> emails,
            string message
        )
        {
            // A null message becomes an empty field; the list must be non-null, because
            // string.Join throws on null.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() {
                {
                    "emails",
                    string.Join(",", emails)
                },
                {
                    "message",
                    message
                }
            });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIInviteResponse>(content, URI);
        }
    }
}
