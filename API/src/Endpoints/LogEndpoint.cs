/*
 * Uploads a log file's name and text as form fields, authenticated with the stored session token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class LogEndpoint
    {
        public static string URI => "/api/log-report";

        public static async Task<APILogReportResponse> PostAsync(string fileName, string log_content)
        {
            // A null name or content is sent as an empty field rather than left out.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "fileName", fileName }, { "logContent", log_content }, });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APILogReportResponse>(content, URI);
        }
    }
}
