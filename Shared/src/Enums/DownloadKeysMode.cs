namespace Shared.Enums
{
    /// <summary>
    /// Whether key downloads are restricted or not, or only the company's keys are asked for.
    /// </summary>
    public enum DownloadKeysMode
    {
        RESTRICT,
        NO_RESTRICT,
        CompanyKeys
    }
}
