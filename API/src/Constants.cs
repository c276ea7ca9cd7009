namespace API
{
    /// <summary>
    /// Shared host and version header name for every request; DALTARIA_API_HOST overrides the host.
    /// </summary>
    public class Constants
    {
        public static string AppRemoteHost => System.Environment.GetEnvironmentVariable("DALTARIA_API_HOST") ?? "https://app.fileshare.example";
        public const string ApiVersionHeader = "X-DALTARIA";
    }
}
