/*
 * Posts the application version with the session token; the reply says whether an update is needed
 * and carries current user and company data.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class UpdateEndpoint
    {
        public static string URI => "/api/update";

        public static async Task<APIUpdateResponse> PostAsync(string app_version)
        {
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "version", app_version }, });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIUpdateResponse>(content, URI);
        }
    }
}
