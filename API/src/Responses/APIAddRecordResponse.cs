/*
 * Add-record reply holding only the base success, error and re-authentication fields.
 */
namespace API.Responses
{
    public class APIAddRecordResponse : APIBaseResponse { }
}
