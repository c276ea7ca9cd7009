namespace API
{
    /// <summary>
    /// Shared host and version header name for every request.
    /// </summary>
    public class Constants
    {
        public const string AppRemoteHost = "https://app.fileshare.example";
        public const string ApiVersionHeader = "X-DALTARIA";
    }
}
