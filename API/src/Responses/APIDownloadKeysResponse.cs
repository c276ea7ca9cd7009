/*
 * Key-download reply: the key list, user and company details, and a tracking flag, all filled from
 * JSON.
 */
using System.Collections.Generic;
using Shared.DataTypes;
using API.Responses.SubResponses;

namespace API.Responses
{
    public class APIDownloadKeysResponse : APIBaseResponse
    {
        public List<KeyInstance> Keys { get; set; }

        public APISubUserResponse User { get; set; }

        public CompanyData Company { get; set; }

        public bool Tracking { get; set; }
    }
}
