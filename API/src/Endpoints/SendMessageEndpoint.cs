/*
 * Posts a message with an attached file to several recipients. It builds the multipart content
 * directly, so the file bytes travel as a binary part with a file name.
 */
using API.Responses;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class SendMessageEndpoint
    {
        public static string URI => "/api/send-message";

        public static async Task<APIBaseResponse> PostAsync(
            List<string> recipients,
            string message,
            string fileId,
            string fileName,
            byte[] fileContent
        )
        {
            // These text parts lack the empty-string fallback that the dictionary helper applies,
            // and the byte part carries fileName as its attachment file name.
            var content = new MultipartFormDataContent
            {
                { new StringContent(string.Join(",", recipients)), "recipients" },
                { new StringContent(message), "message" },
                { new StringContent(fileName), "fileName" },
                { new StringContent(fileId), "fileId" },
                { new ByteArrayContent(fileContent), "fileContent", fileName },
            };

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIBaseResponse>(content, URI);
        }
    }
}
