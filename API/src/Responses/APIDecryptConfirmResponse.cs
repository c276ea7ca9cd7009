/*
 * Decrypt-confirm reply with only the base success, error and re-authentication fields.
 */
namespace API.Responses
{
    public class APIDecryptConfirmResponse : APIBaseResponse { }
}
