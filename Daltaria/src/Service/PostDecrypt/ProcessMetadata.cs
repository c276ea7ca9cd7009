using System.Threading.Tasks;
using Daltaria.Service.Tracking;
using Daltaria.User.Account;
using NortaRia.FileMetadata;
using Services.Storage;

namespace Daltaria.Service.PostDecrypt
{
    /// <summary>
    /// What follows a decryption: its record and the decrypt confirmation, which is stored while
    /// offline and replayed at exit.
    /// </summary>
    public static class ProcessMetadata
    {
        public const string DecryptConfirmStorage = "decrypt_confirm_st";

        public static void ProcessMetadataDecryptFile(Metadata metadata, string path)
        {
            RecordQueueHelper.AddDecryptionRecord(metadata.FileGUID.ToString(), path);
            Task.Run(() => UnitStorageService.DecryptConfirmServiceAddRecordAsync(DecryptConfirmStorage, CurrentUser.Id, metadata.FileGUID.ToString())).Wait();
        }
    }
}
