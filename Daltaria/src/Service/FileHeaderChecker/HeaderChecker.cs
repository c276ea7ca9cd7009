/*
 * Identifies which encrypted format a file uses by reading its first bytes: a length-prefixed
 * string marks the old format, a four-byte UTF-8 header the current one, and anything else is
 * INVALID.
 */
namespace Daltaria.Service.FileHeaderChecker
{
    using Exceptions;
    using NortaRia;
    using System;
    using System.IO;
    using System.Text;

    internal static class HeaderChecker
    {
        public static HeaderVersion CheckFileHeader(string path)
        {
            try
            {
                using (BinaryReader binaryReader = new BinaryReader(File.OpenRead(path)))
                {
                    // ReadString reads a 7-bit encoded length and then that many bytes, so a short
                    // or differently shaped file can throw here; such exceptions end up in the
                    // catch below.
                    if (binaryReader.ReadString().Equals("DALTARIA.SPCF"))
                    {
                        return HeaderVersion.SPCF;
                    }
                    // Rewinds because ReadString consumed an unknown number of bytes.
                    binaryReader.BaseStream.Position = 0L;
                    if (Constants.FileHeader.Equals(Encoding.UTF8.GetString(binaryReader.ReadBytes(4))))
                    {
                        return HeaderVersion.SPCX;
                    }
                    return HeaderVersion.INVALID;
                }
            }
            catch (Exception)
            {
                // Any exception, including a missing file or an end of stream, is replaced by
                // HeaderCheckException without the original exception attached.
                throw new HeaderCheckException();
            }
        }
    }
}
