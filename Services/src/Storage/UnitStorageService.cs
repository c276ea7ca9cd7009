/*
 * Queues data units as files while the server is unreachable and replays them later. Each
 * registered storage pairs a per-directory, per-user folder with a handler. StoreUnitData writes a
 * unit into that folder, and Process passes each file's path to its storage's handler, which
 * decides whether to delete it. For decrypt confirmations, the AddRecord method posts at once and
 * stores the unit only if the post fails while offline; the service function re-posts stored units
 * once the connection is back.
 */
using API.Endpoints;
using API.Responses;

using Newtonsoft.Json;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Services.Storage
{
    public static class UnitStorageService
    {
        /// <summary>
        /// Receives the full path of one stored unit file; Process waits for the task but does not
        /// read its result.
        /// </summary>
        public delegate Task<bool> UnitStorageFunction(string data);

        private static List<Tuple<string, UnitStorageFunction>> RegisteredUnitStorages { get; set; } = new List<Tuple<string, UnitStorageFunction>>();

        public static string ApplicationVersion { get; set; }

        public static string CurrentUserAuthToken { get; set; }

        public static bool RegisterUnitStorage(string directory_path, string user_id, UnitStorageFunction function)
        {
            var unit_storage_path = Constants.UNIT_STORAGE_SERVICE_LOCATION + directory_path + '/' + user_id + '/';

            // Storages are keyed by path only, so registering the same directory and user again
            // returns false and keeps the first handler.
            if (RegisteredUnitStorages.Exists(x => x.Item1 == unit_storage_path))
            {
                return false;
            }

            if (!Directory.Exists(unit_storage_path))
            {
                Directory.CreateDirectory(unit_storage_path);
            }

            RegisteredUnitStorages.Add(new Tuple<string, UnitStorageFunction>(unit_storage_path, function));

            return true;
        }

        public static void StoreUnitData(string directory_path, string user_id, string data)
        {
            var unit_storage_path = Constants.UNIT_STORAGE_SERVICE_LOCATION + directory_path + '/' + user_id + '/';

            if (RegisteredUnitStorages.Exists(x => x.Item1 == unit_storage_path))
            {
                // The file name is the local time to the millisecond and a new GUID, so units written
                // in the same millisecond are kept apart.
                try { File.WriteAllText(unit_storage_path + DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss-fff") + "_" + Guid.NewGuid().ToString("N"), data); }
                catch (Exception) { }
            }
        }

        public static void Process()
        {
            // Each handler is waited for, so Process returns once every file has been handled.
            RegisteredUnitStorages.AsParallel().ForAll(x =>
            {
                // Storages run in parallel, and each one's files run in turn; the list is taken
                // before any handler runs, so handlers can delete files while the loop goes on.
                foreach (var file_path in Directory.EnumerateFiles(x.Item1).ToList())
                {
                    // An exception only skips that file, which stays on disk for the next Process
                    // call.
                    try { x.Item2(file_path).Wait(); }
                    catch (Exception) { }
                }
            });
        }

        public static async Task DecryptConfirmServiceAddRecordAsync(string directory_path, string user_id, string fileID)
        {
            var unit = new DecryptConfirmDataUnit() { FileGUID = fileID };

            var response = await DecryptConfirmEndpoint.PostAsync(unit.FileGUID, unit.CreatedAt);
            if (!response.Success && API.Connection.ConnectionStatus.Offline)
            {
                StoreUnitData(directory_path, user_id, JsonConvert.SerializeObject(unit));
            }
        }

        public static async Task<bool> DecryptConfirmServiceFunctionAsync(string file_path)
        {
            if (!API.Connection.ConnectionStatus.Offline)
            {
                var unit = JsonConvert.DeserializeObject<DecryptConfirmDataUnit>(File.ReadAllText(file_path));

                var response = await DecryptConfirmEndpoint.PostAsync(unit.FileGUID, unit.CreatedAt);
                // Once online, the file is kept only when the post fails and the status reads
                // offline afterwards; the handler reports true either way.
                if (response.Success || (!response.Success && !API.Connection.ConnectionStatus.Offline))
                {
                    File.Delete(file_path);
                }
            }

            return true;
        }

        public class DecryptConfirmDataUnit
        {
            public string FileGUID { get; set; } = string.Empty;
            /// <summary>
            /// Set when a unit is created; deserializing a stored unit overwrites it, so a replay
            /// sends the original time.
            /// </summary>
            public string CreatedAt { get; set; } = DateTimeOffset.Now.ToString("yyyy-MM-ddTHH:mm:ss.ffffffzzz");
        }
    }
}
