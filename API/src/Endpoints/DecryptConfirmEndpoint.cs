/*
 * Confirms a decryption by posting the file id and creation time together with the stored session
 * token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public class DecryptConfirmEndpoint
    {
        public static string URI => "/api/decrypt-confirm";

        public static async Task<APIDecryptConfirmResponse> PostAsync(string file_id, string created_at)
        {
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "fileId", file_id }, { "createdAt", created_at }, });

            // The token is appended after the fields as a separate part named token.
            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIDecryptConfirmResponse>(content, URI);
        }
    }
}
