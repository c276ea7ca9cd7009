/*
 * AddFileAsync copies the file into local application data and stores a SendUnit as JSON under the
 * current user. ProcessUnitAsync later reads a unit back and passes it to ProcessAsync.
 * ProcessAsync validates the unit, looks up keys through ShareHelper, decrypts the copy with the
 * local key, encrypts it again for the recipients who have keys, posts it and updates the dispatch
 * record. ProcessUnitAsync then either deletes the unit and its copy or rewrites the unit with the
 * addresses still pending. Each temporary plain or encrypted file is deleted before the next step
 * returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using API.Endpoints;
using Daltaria.User.Account;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.UserInterface.FileDiaryWindow;
using Daltaria.Utilities;
using Newtonsoft.Json;
using NortaRia;
using NortaRia.FileMetadata;
using Services.Storage;
using Shared.Enums;

namespace Daltaria.Service.NoAccountSend
{
    /// <summary>
    /// Files sent to people without an account or keys: a copy encrypted to the local key waits in
    /// unit storage, and each run of UnitStorageService.Process sends it, encrypted for them, to
    /// those who have keys by then.
    /// </summary>
    public static class SendController
    {
        /// <summary>
        /// StartupModel.RegisterStorages registers this name with ProcessUnitAsync as its handler,
        /// so AddFileAsync and that handler must use the same name.
        /// </summary>
        public const string UnitStorage = "no_account_send_st";

        /// <summary>
        /// Paths are built by plain concatenation, so this value must end in a slash.
        /// </summary>
        private static string CopiesDirectory => Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + "/daltaria/no_account_send/";

        public class SendUnit
        {
            public string FilePath { get; set; }
            public List<string> Emails { get; set; }
            public RecordType Type { get; set; }
            public string FileGUID { get; set; }
            public string Message { get; set; }
            /// <summary>
            /// Newtonsoft sets a stored CreatedAt after construction, so a reloaded unit keeps its
            /// original time. The expiry check in ProcessAsync counts from this value.
            /// </summary>
            public DateTime CreatedAt { get; set; } = DateTime.Now;
        }

        public static async Task AddFileAsync(string path, List<string> emails, RecordType type, string fileGuid, string message)
        {
            Directory.CreateDirectory(CopiesDirectory);
            // The random name gives each unit its own copy, so later changes to the source file do
            // not affect it.
            var copy = CopiesDirectory + Guid.NewGuid().ToString("N") + Constants.FileExtension;
            await Task.Run(() => FilesystemUtilities.FastFileCopy(path, copy));
            var unit = new SendUnit { FilePath = copy, Emails = emails, Type = type, FileGUID = fileGuid, Message = message };
            UnitStorageService.StoreUnitData(UnitStorage, CurrentUser.Id, JsonConvert.SerializeObject(unit));
        }

        /// <summary>
        /// The unit storage handler: one stored unit.
        /// </summary>
        public static async Task<bool> ProcessUnitAsync(string unitPath)
        {
            var unit = JsonConvert.DeserializeObject<SendUnit>(File.ReadAllText(unitPath));
            var status = await ProcessAsync(unit);
            // Any removal status other than None deletes the unit and its copy: error, expired,
            // wrong checksum, or every address served.
            if (status.RemoveStatus != SendToRecordRemoveStatus.None)
            {
                File.Delete(unitPath);
                File.Delete(unit.FilePath);
            }
            else if (status.SentTo.Any())
            {
                // Partial progress is kept. For example, a unit for a, b and c that is sent to a
                // is rewritten with only b and c.
                unit.Emails = unit.Emails.Except(status.SentTo).ToList();
                File.WriteAllText(unitPath, JsonConvert.SerializeObject(unit));
            }
            // SendToEmpty also reports Success, so an emptied unit counts as done.
            return status.JobStatus == SendToStatus.Success;
        }

        private static async Task<ProcessStatus> ProcessAsync(SendUnit unit)
        {
            var none = new List<string>();
            // A missing copy or a null address list ends with Error, which deletes the unit.
            if (!File.Exists(unit.FilePath) || unit.Emails == null)
                return new ProcessStatus(SendToStatus.ValidationFailed, SendToSendStatus.None, SendToRecordRemoveStatus.Error, none);
            // For example, with SendNoUserDays at 7, a unit created on day 1 at 10:00 expires
            // after day 8 at 10:00.
            if (DateTime.Now > unit.CreatedAt.AddDays(Config.Property.SendNoUserDays))
                return new ProcessStatus(SendToStatus.ValidationFailed, SendToSendStatus.None, SendToRecordRemoveStatus.RecordExpired, none);
            if (!unit.Emails.Any())
                return new ProcessStatus(SendToStatus.Success, SendToSendStatus.None, SendToRecordRemoveStatus.SendToEmpty, none);

            ShareHelper shareHelper;
            try
            {
                // Addresses on the skip list are left out of the key lookup. If the lookup throws,
                // the removal status is None, so the unit stays for the next run.
                shareHelper = ShareHelper.Initialize(unit.Emails.Except(SkipCheckList.GetSkipList()).ToList(), DownloadKeysMode.NO_RESTRICT);
            }
            catch (Exception)
            {
                return new ProcessStatus(SendToStatus.CheckEmailsFailed, SendToSendStatus.None, SendToRecordRemoveStatus.None, none);
            }
            var recipients = shareHelper.CanEncryptForWithoutCurrentUser;
            // Addresses without keys join SkipCheckList, whose entries the lookup above excludes.
            SkipCheckList.AddUsers(shareHelper.CanNotEncryptFor);
            // If no one has keys yet, the unit is kept unchanged.
            if (!recipients.Any())
                return new ProcessStatus(SendToStatus.CheckEmailsFailed, SendToSendStatus.None, SendToRecordRemoveStatus.None, none);

            // If decryption with the local key fails, the result is WrongChecksum, so the unit and
            // its copy are removed.
            var decrypted = Decrypt(unit.FilePath, out var metadata);
            if (!decrypted.JobStatus)
                return new ProcessStatus(SendToStatus.DecryptFailed, SendToSendStatus.None, SendToRecordRemoveStatus.WrongChecksum, none);
            var encrypted = Encrypt(decrypted.SendToFilePath, metadata, recipients, shareHelper.PublicKeys);
            // The plaintext temporary file is deleted before the encryption result is checked, so
            // it is removed either way.
            File.Delete(decrypted.SendToFilePath);
            if (!encrypted.JobStatus)
                return new ProcessStatus(SendToStatus.EncryptFailed, SendToSendStatus.None, SendToRecordRemoveStatus.None, none);

            var sent = await SendAsync(encrypted.EncryptedFilePath, metadata.FileName + Constants.FileExtension, unit, recipients);
            // The encrypted temporary file is deleted whether or not the post succeeded.
            File.Delete(encrypted.EncryptedFilePath);
            if (sent.JobStatus != SendToSendStatus.Success)
                return new ProcessStatus(SendToStatus.Fail, sent.JobStatus, SendToRecordRemoveStatus.None, none);

            DispatchItemCollectionManager.UpdateDispatch(unit.FileGUID, recipients);
            // The unit is removed only when no address is left unserved. For example, with emails
            // a and b and recipients a, the status is None with SentTo a, so the unit is rewritten
            // holding only b. Skip-listed addresses also keep the unit alive until it expires.
            var removeStatus = unit.Emails.Except(recipients).Any() ? SendToRecordRemoveStatus.None : SendToRecordRemoveStatus.SendToEmpty;
            return new ProcessStatus(SendToStatus.Success, sent.JobStatus, removeStatus, recipients);
        }

        private static SendToProcessStatus Decrypt(string path, out Metadata metadata)
        {
            var output = FilesystemUtilities.GenerateUniqueTemporalPathToSameDirectory(path);
            var localKey = LocalKeyController.LocalKeyInstance;
            try
            {
                // The local key pair is passed as the only key entry, with its user id transformed
                // by CryptoUtilities.
                metadata = FileDecryptor.DecryptFile(path, output, CryptoUtilities.TransformUserIDToHashInKeysList(new List<Tuple<string, string>> { new Tuple<string, string>(localKey.UserID, localKey.PrivateKey) }));
                return new SendToProcessStatus(true, output, null);
            }
            catch (Exception e)
            {
                metadata = null;
                return new SendToProcessStatus(false, null, e.Message);
            }
        }

        private static SendToEncrypt Encrypt(string path, Metadata metadata, List<string> recipients, List<Tuple<string, string>> publicKeys)
        {
            var output = FilesystemUtilities.GenerateUniqueTemporalPathToSameDirectory(path);
            try
            {
                // The clone keeps the caller's metadata unchanged. Union adds the recipients to
                // SharedWith without duplicates.
                var sharedMetadata = (Metadata)metadata.Clone();
                sharedMetadata.SharedWith = sharedMetadata.SharedWith.Union(recipients).ToList();
                FileEncryptor.EncryptFile(path, output, sharedMetadata, CryptoUtilities.TransformUserIDToHashInKeysList(publicKeys));
                return new SendToEncrypt(true, output, null);
            }
            catch (Exception e)
            {
                // A partly written output file is removed on failure.
                File.Delete(output);
                return new SendToEncrypt(false, null, e.Message);
            }
        }

        private static async Task<SendToSend> SendAsync(string path, string fileName, SendUnit unit, List<string> recipients)
        {
            // A null message is sent as empty, and the whole encrypted file is read into memory.
            var response = await SendMessageEndpoint.PostAsync(recipients, unit.Message ?? string.Empty, unit.FileGUID, fileName, File.ReadAllBytes(path));
            // On failure, every recipient of this send is reported as not served.
            return response.Success
                ? new SendToSend(SendToSendStatus.Success, recipients, null)
                : new SendToSend(SendToSendStatus.Fail, null, recipients);
        }
    }
}
