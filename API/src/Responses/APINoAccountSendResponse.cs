/*
 * Reply type of the reminder endpoint, holding only the base fields.
 */
namespace API.Responses
{
    public class APINoAccountSendResponse : APIBaseResponse { }
}
