/*
 * Finishes a send by posting a confirmation token alongside the stored session token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public class SendConfirmEndpoint
    {
        public static string URI => "/api/send-confirm";

        public static async Task<APIFinalizeResponse> PostAsync(string dispatch_token)
        {
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "confirmationToken", dispatch_token }, });

            // Two tokens go out: the dispatch token as confirmationToken and the session token as
            // token.
            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIFinalizeResponse>(content, URI);
        }
    }
}
