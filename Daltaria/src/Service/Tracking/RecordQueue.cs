using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using API.Endpoints;
using Daltaria.User.Account;
using Newtonsoft.Json;

namespace Daltaria.Service.Tracking
{
    public class Record
    {
        public RecordActionType Action { get; set; }
        public string FileName { get; set; }
        public string FileGUID { get; set; }
        public List<string> Recipients { get; set; }
        public string UserId { get; set; } = CurrentUser.Id;
        public DateTimeOffset CreatedAt { get; set; } = DateTimeOffset.Now;
    }

    /// <summary>
    /// Records of what the user does with files, kept only while the company records them and
    /// posted to the server at exit.
    /// </summary>
    public static class RecordQueue
    {
        private static readonly List<Record> Records = new List<Record>();

        internal static void Add(Record record)
        {
            if (CurrentUser.IsRecording)
                lock (Records) Records.Add(record);
        }

        /// <summary>
        /// Posts every queued record; those the server does not take stay queued.
        /// </summary>
        public static async Task ProcessRecordQueueAsync()
        {
            List<Record> records;
            lock (Records)
            {
                records = Records.ToList();
                Records.Clear();
            }
            foreach (var record in records)
            {
                if (!(await RecordEndpoint.PostAsync(JsonConvert.SerializeObject(record))).Success)
                    lock (Records) Records.Add(record);
            }
        }
    }

    /// <summary>
    /// Encryption records; Sync adds the sending of the files encrypted since the last one.
    /// </summary>
    public static class SendRecordQueue
    {
        private static readonly List<Record> Unsent = new List<Record>();

        public static void AddRecord(string fileName, string fileGuid)
        {
            var record = new Record { Action = RecordActionType.Encryption, FileName = fileName, FileGUID = fileGuid };
            RecordQueue.Add(record);
            Unsent.Add(record);
        }

        public static void Sync(List<string> recipients)
        {
            foreach (var record in Unsent)
                RecordQueue.Add(new Record { Action = RecordActionType.Sending, FileName = record.FileName, FileGUID = record.FileGUID, Recipients = recipients });
            Unsent.Clear();
        }
    }

    public static class RecordQueueHelper
    {
        public static void AddDecryptionRecord(string documentId, string path) =>
            RecordQueue.Add(new Record { Action = RecordActionType.Decryption, FileName = Path.GetFileName(path), FileGUID = documentId });
    }
}
