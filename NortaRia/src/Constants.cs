/*
 * Shared format markers: the two known file versions, the four-character header and the extension.
 */
namespace NortaRia
{
    public static class Constants
    {
        public const ushort FileVersion_001 = 1;
        public const ushort FileVersion_002 = 2;

        public static string FileHeader { get => "SPCO"; }
        public static string FileExtension { get => ".spcf"; }
    }
}
