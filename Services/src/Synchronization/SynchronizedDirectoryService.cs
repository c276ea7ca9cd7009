/*
 * Mirrors files into one user-chosen folder in the background. The folder is held in a static
 * context. Initialize restores it from the saved JSON setting, and SetSynchronizedDirectoryPath
 * replaces and saves it; the on/off flag lives in the same settings. SynchronizeFile queues a copy
 * only when a folder is set, the flag is on, account_type_permitted is true and the file is not
 * already in the folder.
 */
using System;
using System.Threading;

namespace Services.Synchronization
{
    public static class SynchronizedDirectoryService
    {
        private static SynchronizedDirectoryContext SynchronizedDirectory { get; set; }

        public static string GetSynchronizedDirectoryPath()
        {
            // Null when no folder is set; otherwise reading the path also creates the folder if
            // missing.
            return SynchronizedDirectory?.TargetDirectoryPath;
        }

        public static void Initialize()
        {
            // An empty setting leaves no context, which turns off SynchronizeFile and
            // IsInSynchronizedDirectory whatever the flag says.
            if (string.IsNullOrEmpty(SynchronizedDirectoryServiceSettings.Default.SynchronizedDirectories))
            {
                SynchronizedDirectory = null;
                return;
            }

            SynchronizedDirectory = Newtonsoft.Json.JsonConvert.DeserializeObject<SynchronizedDirectoryContext>(SynchronizedDirectoryServiceSettings.Default.SynchronizedDirectories);
        }

        public static bool IsSynchronizationEnabled()
        {
            return SynchronizedDirectoryServiceSettings.Default.SynchronizationEnabled;
        }

        public static void EnableSynchronization()
        {
            SynchronizedDirectoryServiceSettings.Default.SynchronizationEnabled = true;
            SynchronizedDirectoryServiceSettings.Default.Save();
        }

        public static void DisableSynchronization()
        {
            SynchronizedDirectoryServiceSettings.Default.SynchronizationEnabled = false;
            SynchronizedDirectoryServiceSettings.Default.Save();
        }

        public static void SetSynchronizedDirectoryPath(string directory_path)
        {
            SynchronizedDirectory = new SynchronizedDirectoryContext(directory_path);

            // Serializing reads TargetDirectoryPath, so the folder is created here as well.
            SynchronizedDirectoryServiceSettings.Default.SynchronizedDirectories = Newtonsoft.Json.JsonConvert.SerializeObject(SynchronizedDirectory);
            SynchronizedDirectoryServiceSettings.Default.Save();
        }

        public static void SynchronizeFile(string file_path, bool account_type_permitted)
        {
            // Files already inside the target folder are skipped so that copies are not copied
            // again; the path must start with the folder and a separator.
            if (SynchronizedDirectory != null && SynchronizedDirectoryServiceSettings.Default.SynchronizationEnabled && account_type_permitted && !IsInTargetDirectory(file_path) && System.IO.Directory.Exists(SynchronizedDirectory.TargetDirectoryPath))
            {
                // The copy runs on a thread pool thread and reads the context only then, so this
                // call returns before the copy is made.
                ThreadPool.QueueUserWorkItem((x) => { SynchronizedDirectory.SynchronizeFile(file_path); });
            }
        }

        public static bool IsInSynchronizedDirectory(string file_path)
        {
            return SynchronizedDirectory != null && SynchronizedDirectoryServiceSettings.Default.SynchronizationEnabled && IsInTargetDirectory(file_path);
        }

        private static bool IsInTargetDirectory(string file_path)
        {
            // Example: target D:\sync\ is trimmed to D:\sync and given a separator, so
            // D:\sync\a.txt matches and D:\sync2\a.txt does not.
            return file_path.StartsWith(SynchronizedDirectory.TargetDirectoryPath.TrimEnd('\\', '/') + System.IO.Path.DirectorySeparatorChar);
        }
    }
}
