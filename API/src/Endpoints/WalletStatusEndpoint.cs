/*
 * Fetches wallet balances by posting a form whose only part is the stored session token.
 */
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public class WalletStatusEndpoint
    {
        public static string URI => "/api/wallet-status";

        public static async Task<APIWalletStatusResponse> PostAsync()
        {
            // The empty dictionary yields content with no parts until the token is added.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() { });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APIWalletStatusResponse>(content, URI);
        }
    }
}
