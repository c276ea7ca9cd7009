/*
 * Requests keys for several email addresses under a chosen mode. It sends the addresses
 * comma-joined, the mode as its integer value, and the session token.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using API.Responses;
using Shared.Enums;

namespace API.Endpoints
{
    public static class DownloadKeysEndpoint
    {
        public static string URI => "/api/download-keys";

        public static async Task<APIDownloadKeysResponse> PostAsync(
            List<string> emails,
            DownloadKeysMode download_mode
        )
        {
            // Two emails become one comma-separated field, and a mode with underlying value 2 is
            // sent as the text 2; an empty list sends an empty field.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() {
                {
                    "emails",
                    string.Join(",", emails)
                },
                {
                    "downloadMode",
                    ((int)download_mode).ToString()
                },
            });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIDownloadKeysResponse>(content, URI);
        }
    }
}
