/*
 * Logs in with email, password hash and machine name, and on success stores the returned user
 * token for later authenticated calls.
 */
using API.Connection;
using API.Responses;
using System.Threading.Tasks;

namespace API.Endpoints
{
    public static class AuthenticationEndpoint
    {
        public static string URI => "/api/auth";

        public static async Task<APIAuthResponse> PostAsync(
            string email,
            string password_hash,
            string machine_name
        )
        {
            // No stored token is injected here, unlike the authenticated endpoints.
            var response = await DaltariaClient.PostAsync<APIAuthResponse>(
                DaltariaClient.DictionaryToMultipartFormDataContent(
                    new() {
                    { "email", email },
                    { "password", password_hash },
                    { "computer", machine_name },
                }
                ),
                URI
            );

            // A failed login leaves the previously stored token untouched.
            if (response.Success)
                ConnectionStatus.AuthenticationToken = response.UserAuthToken;

            return response;
        }
    }
}
