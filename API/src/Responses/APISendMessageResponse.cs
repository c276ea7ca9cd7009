/*
 * Empty internal class that does not derive from the base response type.
 */
namespace API.Responses
{
    class APISendMessageResponse
    {
    }
}
