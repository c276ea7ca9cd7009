/*
 * User details: id, company id, admin flag, and first and last name.
 */
namespace API.Responses.SubResponses
{
    public class APISubUserResponse
    {
        public string Id { get; set; }

        public string CompanyId { get; set; }

        public bool IsAdmin { get; set; }

        public string First { get; set; }

        public string Last { get; set; }
    }
}
