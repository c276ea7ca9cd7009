/*
 * Encrypts every file under a directory that does not already have the encrypted extension. The
 * output is either a mirrored output tree or, when both paths are equal, files written next to the
 * originals, which are then deleted. One cloned metadata object is refilled per file with a new
 * GUID, name, size and timestamp before FileEncryptor writes it into the output. Per-file failures
 * are swallowed, and progress is reported through ProgressStatus as in the decryption service.
 */
namespace Daltaria.Service.DirectorySecurity
{
    using Exceptions;
    using NortaRia;
    using NortaRia.FileMetadata;
    using Daltaria.Utilities;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;

    public class DirectoryEncryptionService
    {
        public static void Encrypt(string inputDirectoryPath, string outputDirectoryPath, Metadata basicMetadata, List<Tuple<byte[], string>> publicKeys)
        {
            // SequenceEqual compares the two strings character by character, so paths differing
            // only in case or a trailing separator count as different directories.
            bool isOverwrite = inputDirectoryPath.SequenceEqual(outputDirectoryPath);
            // Already encrypted files are excluded so a second run does not encrypt them again;
            // Except also drops duplicate paths.
            IEnumerable<string> allContentFiles = FilesystemUtilities.AllFilesInDirectory(inputDirectoryPath, "*").Except(FilesystemUtilities.AllFilesInDirectory(inputDirectoryPath, "*" + Constants.FileExtension));
            if (!allContentFiles.Any())
            {
                throw new NoDirectoryContentException();
            }
            if (!isOverwrite)
            {
                // Folders are mirrored only when writing elsewhere, since in place the tree
                // already exists.
                List<string> directoriesInSourceDirectory = FilesystemUtilities.AllDirectoriesInDirectory(inputDirectoryPath, "*");
                directoriesInSourceDirectory.ForEach(delegate(string directory)
                {
                    Directory.CreateDirectory(directory.Replace(inputDirectoryPath, outputDirectoryPath));
                });
            }
            ProgressStatus.SetStepsToComplete((uint)allContentFiles.Count());
            // Cloned once so the caller's metadata is left alone; the same clone is then
            // overwritten for each file.
            Metadata tempMetadata = basicMetadata.Clone() as Metadata;
            foreach (string filePath in allContentFiles)
            {
                try
                {
                    FileInfo fileInfo = new FileInfo(filePath);
                    // Every output file gets its own GUID even though the metadata object is
                    // shared across iterations.
                    tempMetadata.FileGUID = Guid.NewGuid();
                    tempMetadata.FileName = fileInfo.Name;
                    tempMetadata.FileSize = fileInfo.Length;
                    tempMetadata.CreatedAt = DateTimeOffset.Now;
                    // In place, "a.txt" becomes "a.txt" plus the encrypted extension in the same
                    // folder; otherwise the same name goes under the output tree. Both go through
                    // the unique-name helper.
                    string target = isOverwrite ? FilesystemUtilities.PrepareUniqueFilenameDoubleExtensionRegex(filePath + Constants.FileExtension) : FilesystemUtilities.PrepareUniqueFilenameDoubleExtensionRegex(filePath.Replace(inputDirectoryPath, outputDirectoryPath) + Constants.FileExtension);
                    FileEncryptor.EncryptFile(filePath, target, tempMetadata, publicKeys);
                    if (isOverwrite)
                    {
                        // The plaintext is removed only in place and only after EncryptFile
                        // returned without an exception.
                        File.Delete(filePath);
                    }
                    // Skipped when an exception occurs, so TrueStepsCompleted counts files that
                    // got this far while MakeStep counts every attempt.
                    ProgressStatus.MakeTrueStep();
                }
                catch (Exception)
                {
                }
                finally
                {
                    ProgressStatus.MakeStep();
                }
            }
        }
    }
}
