namespace Shared.Enums
{
    /// <summary>
    /// Whether key downloads are restricted or not.
    /// </summary>
    public enum DownloadKeysMode
    {
        RESTRICT,
        NO_RESTRICT
    }
}
