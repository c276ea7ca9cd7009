/*
 * Entry point for reading encrypted files: each method reads the fixed 14-byte prefix (header,
 * version, block info), closes the file, then hands the path and block info to the schema class
 * matching the version. The schema reopens the file itself and seeks past that prefix to the
 * access list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using NortaRia.Exceptions;
using NortaRia.FileDecryptionSchemas;
using NortaRia.FileMetadata;

namespace NortaRia
{
    public class FileDecryptor
    {
        /// <summary>
        /// Deszyfruje plik.
        /// </summary>
        /// <param name="input_file_path">Ścieżka do zaszyfrowanego pliku.</param>
        /// <param name="output_file_path">Ścieżka docelowa pliku.</param>
        /// <param name="private_keys">Lista prywatnych kluczy RSA wraz z guid-ami.</param>
        /// <returns>Obiekt <see cref="Metadata"/> w którym zawarte są metadane pliku.</returns>
        public static Metadata DecryptFile(string input_file_path, string output_file_path, List<Tuple<byte[], string>> private_keys)
        {
            ushort file_version;
            ulong blocks_info;

            using (BinaryReader reader = new(File.OpenRead(input_file_path)))
            {
                // ReadBytes returns fewer than four bytes on a short file, which also fails this
                // comparison.
                if (!reader.ReadBytes(4).SequenceEqual(Encoding.UTF8.GetBytes(Constants.FileHeader)))
                    throw new ViolatedFileHeaderException();

                file_version = reader.ReadUInt16();
                // Packed by the encryptor as the count of full 1 MiB blocks shifted left one bit,
                // with bit 0 set when a partial block follows; e.g. a 2.5 MiB file stores (2 << 1)
                // | 1 = 5.
                blocks_info = reader.ReadUInt64();
            }

            // Only versions 1 and 2 are readable; any other value stops before any key is tried.
            switch (file_version)
            {
                case Constants.FileVersion_001:
                    return DecryptFileSchema_00001.Decrypt(input_file_path, output_file_path, private_keys, blocks_info);
                    
                case Constants.FileVersion_002:
                    return DecryptFileSchema_00002.Decrypt(input_file_path, output_file_path, private_keys, blocks_info);

                default:
                    throw new InvalidFileVersionException();
            }
        }

        /// <summary>
        /// Same prefix parsing as DecryptFile, but the schema only verifies the file and returns
        /// its metadata without writing output.
        /// </summary>
        public static Metadata CheckFileIntegrity(string input_file_path, List<Tuple<byte[], string>> private_keys)
        {
            ushort file_version;
            ulong blocks_info;
            using (BinaryReader reader = new(File.OpenRead(input_file_path)))
            {
                if (!reader.ReadBytes(4).SequenceEqual(Encoding.UTF8.GetBytes(Constants.FileHeader)))
                    throw new ViolatedFileHeaderException();

                file_version = reader.ReadUInt16();
                blocks_info = reader.ReadUInt64();
            }

            switch (file_version)
            {
                case Constants.FileVersion_001:
                    return DecryptFileSchema_00001.CheckFileIntegrity(input_file_path, private_keys, blocks_info);

                case Constants.FileVersion_002:
                    return DecryptFileSchema_00002.CheckFileIntegrity(input_file_path, private_keys, blocks_info);

                default:
                    throw new InvalidFileVersionException();
            }
        }

    }
}
