/*
 * Supported file versions; version_1 is zero, hence the default value.
 */
namespace Daltaria.BackwardCompatibility.Decryption_1._10
{
    public enum FileVersion
    {
        version_1,
        version_1_1
    }
}
