/*
 * Sends a reminder request for one email address with a numeric type and a message, authenticated
 * by the stored token. It returns the no-account response type.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class RemindEndpoint
    {
        public static string URI => "/api/remind";

        public static async Task<APINoAccountSendResponse> PostAsync(
            string email,
            int type,
            string message
        )
        {
            // The type goes as decimal text, so 3 becomes the field value 3; a null message
            // becomes an empty field.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() {
                {
                    "email",
                    email
                },
                {
                    "type",
                    type.ToString()
                },
                {
                    "message",
                    message
                },
            });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APINoAccountSendResponse>(content, URI);
        }
    }
}
