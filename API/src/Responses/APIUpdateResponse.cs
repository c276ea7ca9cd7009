/*
 * Update-check reply: whether an update is needed, the current version, and user and company
 * details.
 */
using API.Responses.SubResponses;
using Shared.DataTypes;

namespace API.Responses
{
    public class APIUpdateResponse : APIBaseResponse
    {
        public bool NeedUpdate { get; set; }

        public string CurrentVersion { get; set; }

        public APISubUserResponse User { get; set; }

        public CompanyData Company { get; set; }
    }
}
