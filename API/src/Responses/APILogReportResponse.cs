/*
 * Log-report reply carrying only the base success, error and re-authentication fields.
 */
namespace API.Responses
{
    public class APILogReportResponse : APIBaseResponse { }
}
