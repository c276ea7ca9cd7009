using System.Collections.Generic;
using System.Threading.Tasks;
using API.Responses;

namespace API.Endpoints
{
    public static class UploadEndpoint
    {
        public static string URI => "/api/upload";

        /// <summary>
        /// Authorized by upload_token instead of the stored session token. Each key pair is sent
        /// only when both halves are non-empty, so a single half is silently dropped.
        /// </summary>
        public static async Task<APIUploadResponse> PostAsync(
            string upload_token,
            string personal_public,
            string personal_private,
            string company_public,
            string company_private
        )
        {
            var fields = new Dictionary<string, string>() { { "token", upload_token }, };

            if (!string.IsNullOrEmpty(personal_public) && !string.IsNullOrEmpty(personal_private))
            {
                fields.Add("keys[personal][public]", personal_public);
                fields.Add("keys[personal][private]", personal_private);
            }

            if (!string.IsNullOrEmpty(company_public) && !string.IsNullOrEmpty(company_private))
            {
                fields.Add("keys[company][public]", company_public);
                fields.Add("keys[company][private]", company_private);
            }

            var content = DaltariaClient.DictionaryToMultipartFormDataContent(fields);
            return await DaltariaClient.PostAsync<APIUploadResponse>(content, URI);
        }
    }
}
