/*
 * Whether a record refers to a single file or a directory.
 */
namespace Daltaria.Service.NoAccountSend
{
    public enum RecordType
    {
        File,
        Directory
    }
}
