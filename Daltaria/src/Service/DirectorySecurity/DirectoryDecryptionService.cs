/*
 * Decrypts every file carrying the program's encrypted extension under an input directory tree
 * into a mirrored output tree. Decrypt builds an instance whose constructor snapshots the file and
 * subdirectory lists. DecryptDirectory then recreates the folders, reports the file count and each
 * file's outcome to ProgressStatus, and handles the files one at a time. Each file is decrypted
 * into a hidden temporary file beside its target, using the decryptor its header selects. The
 * temporary file is then moved to a final name and unhidden. An exception on one file deletes that
 * file's temporary file and lets the loop continue.
 */
namespace Daltaria.Service.DirectorySecurity
{
    using Exceptions;
    using FileHeaderChecker;
    using PostDecrypt;
    using Daltaria.BackwardCompatibility.Decryption_1._10;
    using NortaRia;
    using NortaRia.FileMetadata;
    using Daltaria.Utilities;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class DirectoryDecryptionService
    {
        /// <summary>
        /// Full paths of the encrypted files found at construction; files added to the directory
        /// later are not seen by this instance.
        /// </summary>
        private readonly List<string> filesToDecrypt;

        private readonly List<string> directoriesInSourceDirectory;

        /// <summary>
        /// Passed through unchanged: the old-format decryptor gets only the string half of each
        /// pair, the current decryptor gets the full tuples.
        /// </summary>
        private readonly List<Tuple<byte[], string>> privateKeys;

        private readonly string inputDirectory;

        private readonly string outputDirectory;

        private readonly bool deleteOnDecrypt;

        private DirectoryDecryptionService(string input_directory, string output_directory, List<Tuple<byte[], string>> private_keys, bool delete)
        {
            inputDirectory = input_directory;
            outputDirectory = output_directory;
            deleteOnDecrypt = delete;
            // Both lists are taken here, once, which is why Decrypt builds a fresh instance for
            // each run.
            filesToDecrypt = FilesystemUtilities.AllFilesInDirectory(input_directory, "*" + Constants.FileExtension);
            directoriesInSourceDirectory = FilesystemUtilities.AllDirectoriesInDirectory(input_directory, "*");
            privateKeys = private_keys;
        }

        private void DecryptDirectory()
        {
            // Checked before any output folder is created, so an input with no encrypted files
            // leaves the output tree untouched.
            if (!filesToDecrypt.Any())
            {
                throw new NoDirectoryContentException();
            }
            directoriesInSourceDirectory.ForEach(delegate (string directory)
            {
                // Maps a source folder into the output tree by replacing every occurrence of the
                // input path text with the output path.
                Directory.CreateDirectory(directory.Replace(inputDirectory, outputDirectory));
            });
            ProgressStatus.SetStepsToComplete((uint)filesToDecrypt.Count);
            foreach (string item in filesToDecrypt)
            {
                // Starts empty so the catch block can run even when the failure happens before a
                // temporary path exists; File.Delete then throws on the empty path and that error
                // is swallowed.
                string temporalPathToSameDirectory = "";
                try
                {
                    // Writing to a temporary file first means a half-decrypted result never
                    // appears under the final name.
                    temporalPathToSameDirectory = FilesystemUtilities.GenerateUniqueTemporalPathToSameDirectory(item.Replace(inputDirectory, outputDirectory));
                    FilesystemUtilities.CreateFile(temporalPathToSameDirectory);
                    FilesystemUtilities.HideFile(temporalPathToSameDirectory);
                    // HeaderChecker throws HeaderCheckException when the file cannot be read,
                    // which lands in the catch below like any other per-file failure.
                    switch (HeaderChecker.CheckFileHeader(item))
                    {
                        case HeaderVersion.SPCF:
                            {
                                string originalExtensionSPCF = OldFileDecryptor.DecryptFile(item, temporalPathToSameDirectory, privateKeys.Select(key => key.Item2).ToList());
                                string outputPath = FilesystemUtilities.PrepareUniqueFilenameRegex(FilesystemUtilities.GetOriginalFilename(temporalPathToSameDirectory, Path.GetFileNameWithoutExtension(item)));
                                // Example: if outputPath ends in ".pdf" and the decryptor returns
                                // ".PDF", the case-insensitive match keeps the name as is. If it
                                // returns ".docx" instead, the file is moved to outputPath +
                                // ".docx". An empty extension also keeps the name.
                                if (string.IsNullOrEmpty(originalExtensionSPCF) || Path.GetExtension(outputPath).Equals(originalExtensionSPCF, StringComparison.OrdinalIgnoreCase))
                                {
                                    File.Move(temporalPathToSameDirectory, outputPath);
                                    FilesystemUtilities.ShowFile(outputPath);
                                }
                                else
                                {
                                    File.Move(temporalPathToSameDirectory, outputPath + originalExtensionSPCF);
                                    FilesystemUtilities.ShowFile(outputPath + originalExtensionSPCF);
                                }
                                break;
                            }
                        case HeaderVersion.SPCX:
                            {
                                Metadata metadata = FileDecryptor.DecryptFile(item, temporalPathToSameDirectory, privateKeys);
                                // The final name comes from the metadata stored inside the file
                                // rather than from the encrypted file's own name.
                                string outputPath = FilesystemUtilities.PrepareUniqueFilenameRegex(FilesystemUtilities.GetOriginalFilename(temporalPathToSameDirectory, metadata.FileName));
                                File.Move(temporalPathToSameDirectory, outputPath);
                                FilesystemUtilities.ShowFile(outputPath);
                                // Runs after the move so metadata handling works on the file at
                                // its final path.
                                ProcessMetadata.ProcessMetadataDecryptFile(metadata, outputPath);
                                break;
                            }
                    }
                    // Reached only when nothing above threw. TrueStepsCompleted counts those
                    // files, while MakeStep in finally counts every file, so the difference is the
                    // number that threw.
                    ProgressStatus.MakeTrueStep();
                    if (deleteOnDecrypt)
                    {
                        try
                        {
                            // The source is deleted only after the result is in place; a failed
                            // delete is ignored and leaves the encrypted file.
                            File.Delete(item);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
                catch
                {
                    try
                    {
                        File.Delete(temporalPathToSameDirectory);
                    }
                    catch (Exception)
                    {
                    }
                }
                finally
                {
                    ProgressStatus.MakeStep();
                }
            }
        }

        /// <summary>
        /// Each call constructs a new instance so the file lists reflect the directory at call
        /// time. NoDirectoryContentException reaches the caller, but per-file errors do not.
        /// </summary>
        public static void Decrypt(string input_directory, string output_directory, List<Tuple<byte[], string>> private_keys, bool delete)
        {
            DirectoryDecryptionService directoryDecryptionService = new DirectoryDecryptionService(input_directory, output_directory, private_keys, delete);
            directoryDecryptionService.DecryptDirectory();
        }
    }
}
