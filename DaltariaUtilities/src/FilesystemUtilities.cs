/*
 * Wraps System.IO calls for listing, sizing, flagging, copying and zipping files and directories,
 * and builds paths that do not yet exist on disk. The unique-name helpers work in two stages: a
 * regex variant strips any existing " (n)" counter and splits off the extension, then
 * PrepareUniqueFilename or PrepareUniqueDirectoryName tries the bare name, then " (1)", " (2)" and
 * so on until no entry exists. Random and original filenames are swapped by keeping the directory
 * part of a path and replacing only its last component.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Daltaria.Utilities
{
    public static class FilesystemUtilities
    {
        // All files in directory recursively
        public static List<string> AllFilesInDirectory(string directory_path, string search_pattern)
        {
            return new List<string>(Directory.EnumerateFiles(directory_path, search_pattern, SearchOption.AllDirectories));
        }
        public static List<string> AllDirectoriesInDirectory(string directory_path, string search_pattern)
        {
            return new List<string>(Directory.EnumerateDirectories(directory_path, search_pattern, SearchOption.AllDirectories));
        }

        // Generate random filenames
        public static string GetRandomFileName()
        {
            return Path.GetRandomFileName();
        }
        public static string GenerateUniqueTemporalPathToSameDirectory(string path)
        {
            string current_filename = Path.GetFileName(path);
            // Trims the filename's length off the end to keep the directory prefix, e.g.
            // "C:\d\a.txt" becomes "C:\d\" plus a random name.
            return path.Substring(0, path.Length - current_filename.Length) + Path.GetRandomFileName();
        }

        // Get original file name
        public static string GetOriginalFilename(string path, string original_filename)
        {
            string random_filename = Path.GetFileName(path);
            // Same prefix trick in reverse: the random last component is replaced by
            // original_filename.
            return path.Substring(0, path.Length - random_filename.Length) + original_filename;
        }

        // Prepare unique filename given a file path
        public static string PrepareUniqueFilenameRegex(string input)
        {
            // A path that is still free is returned unchanged and no counter is added.
            if (!File.Exists(input)) { return input; }
            // Matches names already ending in " (n).ext", so "report (2).pdf" is split into
            // "report " and ".pdf" and numbering restarts from the base name instead of giving
            // "report (2) (1).pdf".
            if (Regex.IsMatch(input, @"(.+ )(\(\d+\))(\.\w+)$"))
            {
                MatchCollection matches = Regex.Matches(input, @"(.+ )(\(\d+\))(\.\w+)$");
                return PrepareUniqueFilename(matches[0].Groups[1].Value, matches[0].Groups[3].Value);
            }
            // The greedy first group leaves only the last ".word" as the extension, so "a.b.txt"
            // splits into "a.b" and ".txt".
            if (Regex.IsMatch(input, @"(.+)(\.\w+)$"))
            {
                MatchCollection matches = Regex.Matches(input, @"(.+)(\.\w+)$");
                return PrepareUniqueFilename(matches[0].Groups[1].Value, matches[0].Groups[2].Value);
            }
            // Reached only when the path has no "\.\w+" ending; GetExtension then usually gives an
            // empty string.
            return PrepareUniqueFilename(Path.ChangeExtension(input, null), Path.GetExtension(input));
        }
        public static string PrepareUniqueFilenameDoubleExtensionRegex(string input)
        {
            if (!File.Exists(input)) { return input; }
            // Same as PrepareUniqueFilenameRegex, but the extension is two dotted parts, so
            // "backup (1).tar.gz" keeps ".tar.gz" together.
            if (Regex.IsMatch(input, @"(.+ )(\(\d+\))(\.\w+\.\w+)$"))
            {
                MatchCollection matches = Regex.Matches(input, @"(.+ )(\(\d+\))(\.\w+\.\w+)$");
                return PrepareUniqueFilename(matches[0].Groups[1].Value, matches[0].Groups[3].Value);
            }
            if (Regex.IsMatch(input, @"(.+)(\.\w+\.\w+)$"))
            {
                MatchCollection matches = Regex.Matches(input, @"(.+)(\.\w+\.\w+)$");
                return PrepareUniqueFilename(matches[0].Groups[1].Value, matches[0].Groups[2].Value);
            }
            return PrepareUniqueFilename(Path.ChangeExtension(input, null), Path.GetExtension(input));
        }
        public static string PrepareUniqueFilename(string file_path_no_extension, string extension)
        {
            // Removes the one trailing space the regex group keeps before the counter, e.g.
            // "report " becomes "report".
            file_path_no_extension = file_path_no_extension.EndsWith(" ") ? file_path_no_extension.Remove(file_path_no_extension.Length - 1) : file_path_no_extension;
            if (!File.Exists(file_path_no_extension + extension)) { return file_path_no_extension + extension; }
            int number = 1;
            // Counting starts at 1 and increases until a free name is found: with "report.pdf" and
            // "report (1).pdf" present, the result is "report (2).pdf".
            string final_filename = file_path_no_extension + " (" + number.ToString() + ")" + extension;
            while (File.Exists(final_filename))
            {
                ++number;
                final_filename = file_path_no_extension + " (" + number.ToString() + ")" + extension;
            }
            return final_filename;
        }

        // Prepare unique directory name given a file path
        public static string PrepareUniqueDirectoryNameRegex(string input)
        {
            if (!Directory.Exists(input)) { return input; }
            // Strips a trailing " (n)" so "dir (3)" goes back to "dir " and is numbered again from
            // " (1)".
            if (Regex.IsMatch(input, @"(.+ )(\(\d+\)$)"))
            {
                MatchCollection matches = Regex.Matches(input, @"(.+ )(\(\d+\)$)");
                return PrepareUniqueDirectoryName(matches[0].Groups[1].Value);
            }
            return PrepareUniqueDirectoryName(input);
        }
        public static string PrepareUniqueDirectoryName(string directory_path)
        {
            // Drops the single trailing space left by the regex group so the counter gets exactly
            // one separating space.
            directory_path = directory_path.EndsWith(" ") ? directory_path.Remove(directory_path.Length - 1) : directory_path;
            if (!Directory.Exists(directory_path)) { return directory_path; }
            int number = 1;
            string final_directory_name = directory_path + " (" + number.ToString() + ")";
            while (Directory.Exists(final_directory_name))
            {
                ++number;
                final_directory_name = directory_path + " (" + number.ToString() + ")";
            }
            return final_directory_name;
        }

        public static void CreateFile(string path)
        {
            (new FileStream(path, FileMode.OpenOrCreate)).Close();
        }

        public static void DeleteFile(string path)
        {
            File.Delete(path);
        }

        public static void DisableReadOnlyOnFile(string path)
        {
            var fileInfo = new FileInfo(path);
            // Clearing just this bit keeps every other attribute as it was.
            fileInfo.Attributes &= ~FileAttributes.ReadOnly;
        }

        public static void HideFile(string path)
        {
            var fileInfo = new FileInfo(path);
            fileInfo.Attributes |= FileAttributes.Hidden;
        }

        public static void ShowFile(string path)
        {
            var fileInfo = new FileInfo(path);
            fileInfo.Attributes &= ~FileAttributes.Hidden;
        }

        public static long GetFileSize(string path)
        {
            return new FileInfo(path).Length;
        }

        public static long GetDirectorySize(string path)
        {
            long size = 0;
            // Sums the lengths of files at every depth; directories themselves add nothing.
            foreach (string filepath in AllFilesInDirectory(path, "*"))
            {
                size += new FileInfo(filepath).Length;
            }
            return size;
        }

        public static bool IsDirectoryEmpty(string path)
        {
            // Only files are checked, so a directory holding empty subdirectories counts as empty.
            return !AllFilesInDirectory(path, "*").Any();
        }

        public static bool ZipDirectory(string input_path, string output_path)
        {
            try
            {
                // Passing true puts the entries under the source directory's own name inside the
                // archive.
                ZipFile.CreateFromDirectory(input_path, output_path, CompressionLevel.Fastest, true);
            }
            catch (Exception)
            {
                // Any exception is reported only as false and its detail is dropped.
                return false;
            }
            return true;
        }

        public static bool DoesFileExist(string path)
        {
            return File.Exists(path);
        }

        public static bool DoesDirectoryExist(string path)
        {
            return Directory.Exists(path);
        }

        public static void FastFileCopy(string input_file_path, string output_file_path)
        {
            using (var input_stream = new BinaryReader(File.Open(input_file_path, FileMode.Open, FileAccess.Read, FileShare.Read)))
            {
                using (var output_stream = new BinaryWriter(File.Open(output_file_path, FileMode.Create, FileAccess.Write, FileShare.None)))
                {
                    Int32 bytes_read = 0;
                    byte[] buffer = new byte[1024 * 1024]; // 1MB buffer
                    // Whole 1 MB blocks are written while each read fills the buffer; the first
                    // shorter read ends the loop.
                    while ((bytes_read = input_stream.Read(buffer, 0, 1024 * 1024)) == 1024 * 1024)
                    {
                        output_stream.Write(buffer);
                    }
                    // Writes only the bytes of that last read, which may be zero when the file
                    // size is a multiple of 1 MB.
                    output_stream.Write(buffer, 0, bytes_read);
                }
            }
        }
    }
}
