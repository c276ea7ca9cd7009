using System;
using System.Collections.Generic;
using NortaRia.FileEncryptionSchemas;
using NortaRia.FileMetadata;

namespace NortaRia
{
    /// <summary>
    /// Public encryption entry point. New files are always written in format version 2.
    /// </summary>
    public static class FileEncryptor
    {
        /// <summary>
        /// Szyfruje plik.
        /// </summary>
        /// <param name="input_file_path">Ścieżka do pliku wejściowego.</param>
        /// <param name="output_file_path">Ścieżka do pliku wyjściowego.</param>
        /// <param name="metadata"><see cref="Metadata"/> dodawane do pliku.</param>
        /// <param name="public_keys">Lista publicznych kluczy RSA wraz z guid-ami ich właścicieli używana do szyfrowania.</param>
        public static void EncryptFile(string input_file_path, string output_file_path, Metadata metadata, List<Tuple<byte[], string>> public_keys)
        {
            EncryptFileSchema_00002.Encrypt(input_file_path, output_file_path, metadata, public_keys);
        }
    }
}
