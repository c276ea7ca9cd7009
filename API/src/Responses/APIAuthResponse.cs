/*
 * Login reply with user, company, keys and two tokens; the authentication endpoint stores only
 * UserAuthToken.
 */
using Shared.DataTypes;
using API.Responses.SubResponses;

namespace API.Responses
{
    public class APIAuthResponse : APIBaseResponse
    {
        public APISubUserResponse User { get; set; }

        public CompanyData Company { get; set; }

        public string InstallAuthToken { get; set; }

        public string UserAuthToken { get; set; }

        public APISubKeysResponse Keys { get; set; }
    }
}
