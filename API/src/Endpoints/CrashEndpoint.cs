/*
 * Posts crash data as a single form field and, unlike most endpoints here, adds no session token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class CrashEndpoint
    {
        public static string URI => "/api/crash-report";

        public static async Task<APICrashReportResponse> PostAsync(string crash_data) =>
            await DaltariaClient.PostAsync<APICrashReportResponse>(
                DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "crashData", crash_data }, }),
                URI
            );
    }
}
