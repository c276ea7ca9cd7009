/*
 * Copies files into one target folder, which is created again whenever its path is read and found
 * missing.
 */
using Daltaria.Utilities;

using System.IO;

namespace Services.Synchronization
{
    class SynchronizedDirectoryContext
    {
        private string targetDirectoryPath;
        public string TargetDirectoryPath 
        {
            get 
            {
                // Every read checks the folder, including reads made while this context is
                // serialized.
                if (!Directory.Exists(targetDirectoryPath))
                {
                    Directory.CreateDirectory(targetDirectoryPath);
                }
                return targetDirectoryPath;
            }
            set => targetDirectoryPath = value;
        }

        public SynchronizedDirectoryContext(string target_directory_path)
        {
            this.TargetDirectoryPath = target_directory_path;
        }

        public void SynchronizeFile(string file_path)
        {
            // Example: source C:\docs\report.pdf with target D:\sync gives D:\sync\report and
            // .pdf, which PrepareUniqueFilename turns into the copy's destination.
            FilesystemUtilities.FastFileCopy(file_path, FilesystemUtilities.PrepareUniqueFilename(TargetDirectoryPath + "\\" + Path.GetFileNameWithoutExtension(file_path), Path.GetExtension(file_path)));
        }
    }
}
