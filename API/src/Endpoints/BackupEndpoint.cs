/*
 * Uploads and queries a configuration backup on one resource, keyed by email instead of the
 * session token. The post sends the data and email as form fields; the get sends the email in a
 * custom header.
 */
using System.Threading.Tasks;
using API.Responses;

namespace API.Endpoints
{
    public static class BackupEndpoint
    {
        public class APIRecoveryGetResponse : APIBaseResponse
        {
            /// <summary>
            /// False when the JSON omits it.
            /// </summary>
            public bool NeedBackup { get; set; }
        }

        /// <summary>
        /// Holds only the base success, error and re-authentication fields.
        /// </summary>
        public class APIRecoveryPostResponse : APIBaseResponse
        {
        }

        public static async Task<APIRecoveryPostResponse> PostAsync(string recoveryFileData, string email)
        {
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new()
            {
                {
                    "backup", recoveryFileData
                },
                {"email", email}
            });

            return await DaltariaClient.PostAsync<APIRecoveryPostResponse>(content, "/api/config-backup");
        }

        public static async Task<APIRecoveryGetResponse> GetAsync(string emailAddress)
        {
            return await DaltariaClient.GetAsync<APIRecoveryGetResponse>(new() { { "X-DALTARIA-EMAIL", emailAddress } }, "/api/config-backup");
        }
    }
}
