/*
 * Send-confirmation reply holding only the base fields.
 */
namespace API.Responses
{
    public class APIFinalizeResponse : APIBaseResponse { }
}
