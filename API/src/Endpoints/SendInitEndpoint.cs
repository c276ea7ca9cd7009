/*
 * Starts a send by posting the recipients, expiry, file identity, opening price and account choice
 * as form fields, with the stored session token. The reply carries a confirmation token, which
 * defaults to empty.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using API.Responses;

namespace API.Endpoints
{
    public class SendInitEndpoint
    {
        public static string URI => "/api/send-init";

        public static async Task<APISendInitResponse> PostAsync(
            bool use_company,
            List<string> recipients,
            int expire_after,
            string file_id,
            string file_name,
            int receiver_reward
        )
        {
            // bool.ToString gives True or False, so the company flag is sent capitalized.
            // receiver_reward goes under the openingPrice name, and integers go as plain decimal
            // text, e.g. 7 becomes 7.
            var content = DaltariaClient.DictionaryToMultipartFormDataContent(new() {
                {
                    "isCompanyAccount",
                    use_company.ToString()
                },
                {
                    "recipients",
                    string.Join(",", recipients)
                },
                {
                    "expireAfter",
                    expire_after.ToString()
                },
                {
                    "fileId",
                    file_id
                },
                {
                    "fileName",
                    file_name
                },
                {
                    "openingPrice",
                    receiver_reward.ToString()
                }
            });

            DaltariaClient.InjectAuthenticationToken(content);
            return await DaltariaClient.PostAsync<APISendInitResponse>(content, URI);
        }
    }
}
