/*
 * Upload reply carrying key pairs in addition to the base fields.
 */
using API.Responses.SubResponses;

namespace API.Responses
{
    public class APIUploadResponse : APIBaseResponse
    {
        public APISubKeysResponse Keys { get; set; }
    }
}
