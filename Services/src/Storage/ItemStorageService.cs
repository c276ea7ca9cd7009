/*
 * Keeps one text file per directory and user under the item storage folder. Paths must be
 * registered in this process before writes or reads take effect. The registry lives only in
 * memory, so after a restart ReadItemData returns null until RegisterItemStorage runs again, even
 * if the file is still on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Services.Storage
{
    public static class ItemStorageService
    {
        private static List<string> RegisteredItemStorages { get; set; } = new List<string>();

        public static bool RegisterItemStorage(string directory_path, string user_id)
        {
            // Example: directory "notes" and user "42" give the item storage folder plus
            // notes/42/, and the data file there is item_data.
            var item_storage_path = Constants.ITEM_STORAGE_SERVICE_LOCATION + directory_path + '/' + user_id + '/';

            // Registering the same path twice returns false.
            if (RegisteredItemStorages.Exists(x => x == item_storage_path))
            {
                return false;
            }

            if (!Directory.Exists(item_storage_path)) 
            {
                Directory.CreateDirectory(item_storage_path);
            }

            RegisteredItemStorages.Add(item_storage_path);

            return true;
        }

        public static void WriteItemData(string directory_path, string user_id, string data)
        {
            var item_storage_path = Constants.ITEM_STORAGE_SERVICE_LOCATION + directory_path + '/' + user_id + '/';

            if (RegisteredItemStorages.Exists(x => x == item_storage_path))
            {
                // Each write replaces the whole file; unregistered paths and write errors are
                // dropped without notice.
                try { File.WriteAllText(item_storage_path + "item_data", data); }
                catch (Exception) { }
            }
        }

        public static string ReadItemData(string directory_path, string user_id)
        {
            var item_storage_path = Constants.ITEM_STORAGE_SERVICE_LOCATION + directory_path + '/' + user_id + '/';

            if (RegisteredItemStorages.Exists(x => x == item_storage_path))
            {
                // Returns null when the path is unregistered or holds no file yet; a file that
                // cannot be read throws.
                try { return File.ReadAllText(item_storage_path + "item_data"); }
                catch (FileNotFoundException) { }
            }

            return null;
        }
    }
}
