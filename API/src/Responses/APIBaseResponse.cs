/*
 * Common reply fields; a fresh instance means failure with no error text.
 */
namespace API.Responses
{
    public class APIBaseResponse
    {
        public bool Success { get; set; } = false;

        public string Error { get; set; } = null;

        public bool ReAuth { get; set; } = false;
    }
}
