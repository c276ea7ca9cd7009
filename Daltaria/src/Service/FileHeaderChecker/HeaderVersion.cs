/*
 * File header kinds; INVALID comes first, so it is the default value.
 */
namespace Daltaria.Service.FileHeaderChecker
{
    enum HeaderVersion
    {
        INVALID,
        SPCF,
        SPCX
    }
}
