using System.ComponentModel;

namespace Enums
{
    /// <summary>
    /// What the decrypt window does once a file is decrypted.
    /// </summary>
    public enum PostDecryptionActionEnum
    {
        [Description("Utwórz kopię")] CreateCopy,
        [Description("Otwórz kopię")] OpenCopy,
        [Description("Zamknij")] Close
    }
}
