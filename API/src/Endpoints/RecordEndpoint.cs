/*
 * Posts the record text as a single form field, followed by the stored session token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class RecordEndpoint
    {
        public static string URI => "/api/add-record";

        public static async Task<APIAddRecordResponse> PostAsync(string record_data)
        {
            // A null record is still sent, as an empty field.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { { "record", record_data }, });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIAddRecordResponse>(content, URI);
        }
    }
}
