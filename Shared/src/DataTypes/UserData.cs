/*
 * Holds a user's id, email, company id, admin flag, first and last name, and auth token string.
 */
namespace Shared.DataTypes
{
    public class UserData
    {
        public string Id { get; set; }
        public string Email { get; set; }
        public string CompanyId { get; set; }
        public bool IsAdmin { get; set; }
        public string First { get; set; }
        public string Last { get; set; }
        public string AuthToken { get; set; }
    }
}
