/*
 * Drives the desktop app's jobs through their non-UI classes: sign-in and install, sharing, folder
 * encryption, sending, remembered passwords, old-format decryption, the dispatch diary and folder
 * synchronization. The constructor signs Anna in again before each test through AppSession.AsAnna.
 * Inputs go into a fresh random temp folder that Dispose deletes. The ServerFixture shared by the
 * "server" collection supplies the API host and the server's captured output, and tests confirm
 * side effects by searching that output with Printed. Encrypt and AnnasPrivateKeys convert user-id
 * and key pairs into the byte[]-keyed lists that FileEncryptor and the decryptors take.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using API.Endpoints;
using Daltaria;
using Daltaria.BackwardCompatibility.Decryption_1._10;
using Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions;
using Daltaria.Service.DirectorySecurity;
using Daltaria.Service.DirectorySecurity.Exceptions;
using Daltaria.Service.FileHeaderChecker;
using Daltaria.Service.NoAccountSend;
using Daltaria.Service.PostDecrypt;
using Daltaria.Service.Tracking;
using Daltaria.User.Account;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.UserInterface.FileDiaryWindow;
using Daltaria.Utilities;
using Newtonsoft.Json;
using NortaRia;
using NortaRia.FileMetadata;
using Services.Crypto;
using Services.Password;
using Services.Storage;
using Services.Synchronization;
using Shared.Enums;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The desktop app's jobs through its non-UI classes, signed in as Anna against the server
    /// stand-in.
    /// </summary>
    [Collection("server")]
    public class AppTests : IDisposable
    {
        /// <summary>
        /// One fixture serves the whole collection and its Lines are never cleared, so output from
        /// earlier tests stays; Printed checks are made specific by including a guid.
        /// </summary>
        private readonly ServerFixture server;
        /// <summary>
        /// xUnit builds one class instance per test, so each test gets its own random folder and
        /// file names never collide between tests.
        /// </summary>
        private readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

        public AppTests(ServerFixture server)
        {
            this.server = server;
            // AsAnna installs only once per process and signs Anna in every time, so a test that
            // switches to Jan does not carry over into the next test.
            AppSession.AsAnna();
        }

        /// <summary>
        /// The recursive delete also removes encrypted outputs and nested subfolders.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        private static SecureString Secure(string password) => CryptoUtilities.SecureStringFromString(password);

        /// <summary>
        /// The private keys are unlocked with Anna's password and converted to the byte[]-keyed
        /// form that FileDecryptor and DirectoryDecryptionService take.
        /// </summary>
        private static List<Tuple<byte[], string>> AnnasPrivateKeys() =>
            CryptoUtilities.TransformUserIDToHashInKeysList(UserKeys.PrivateKeys(Secure(AppSession.AnnaPassword)));

        /// <summary>
        /// Parent folders are created first, so nested names such as "akta/wewn/b.txt" work; the
        /// method returns the full path.
        /// </summary>
        private string Write(string name, string text)
        {
            var path = Path.Combine(dir, name);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// As ShareModel.EncryptFileAsync: the file beside its source, for the helper's keys.
        /// </summary>
        private static Metadata Encrypt(string input, ShareHelper helper)
        {
            // SharedWith takes the helper's recipients, while the key list passed next may hold
            // extra keys, such as the local key added in the free-dispatch test.
            var metadata = new Metadata { FileName = Path.GetFileName(input), FileSize = new FileInfo(input).Length, SharedWith = helper.CanEncryptFor };
            // The encrypted copy goes beside the input, named as the input plus
            // Constants.FileExtension.
            FileEncryptor.EncryptFile(input, input + Constants.FileExtension, metadata, CryptoUtilities.TransformUserIDToHashInKeysList(helper.PublicKeys));
            // The decryption test later finds an Encryption record with this output name and guid
            // in the server output.
            SendRecordQueue.AddRecord(Path.GetFileName(input + Constants.FileExtension), metadata.FileGUID.ToString());
            return metadata;
        }

        [Fact]
        public void SignInAndInstallKeepUserAndKeysAndWrongPasswordChangesNothing()
        {
            // These values come from the seeded account: name, company, admin flag and recording
            // flag.
            Assert.Equal(("Anna Nowak", "Firma", true, true), (CurrentUser.Name, CurrentUser.CompanyName, CurrentUser.IsAdmin, CurrentUser.IsRecording));
            var privateKeys = UserKeys.PrivateKeys(Secure(AppSession.AnnaPassword));
            // Two keys: Anna is an admin, so Install generated a company key alongside her
            // personal one.
            Assert.Equal(2, privateKeys.Count);
            using (var rsa = new RSACryptoServiceProvider())
            {
                rsa.FromXmlString(Config.Property.UserPublicKey);
                // An OAEP round trip (true argument) with the stored public key and the first
                // private key shows the two form one pair.
                var sealedBytes = rsa.Encrypt(new byte[] { 1, 2, 3 }, true);
                rsa.FromXmlString(privateKeys[0].Item2);
                Assert.Equal(new byte[] { 1, 2, 3 }, rsa.Decrypt(sealedBytes, true));
            }
            // LocalStorage's company key list holds Anna's own entry, carrying the company public
            // key saved by this install.
            Assert.Equal(Config.Property.CompanyPublicKey, LocalStorage.CompanyKeys.Single(key => key.Email == "anna@firma.pl").Key);
            // A new sign-in returns the same personal private key that is stored locally.
            Assert.Equal(Config.Property.UserPrivateKey, AppSession.SignIn("anna@firma.pl", AppSession.AnnaPassword).Keys.Personal.Private);

            // SignIn returns before touching CurrentUser or any keys when sign-in fails, so Anna's
            // data must still be in place.
            Assert.False(AppSession.SignIn("anna@firma.pl", "Zle-haslo").Success);
            Assert.Equal("anna@firma.pl", CurrentUser.Email);
            // SetHashForLocalPassword runs only after a successful sign-in, so the wrong password
            // is still rejected locally.
            Assert.False(PasswordService.ValidateLocalPassword("Zle-haslo"));
            // The stored private keys are protected by Anna's password, and a wrong password
            // throws instead of returning keys.
            Assert.ThrowsAny<Exception>(() => UserKeys.PrivateKeys(Secure("Zle-haslo")));
        }

        [Fact]
        public void FileIsEncryptedForChosenPeopleAndProblemRecipientsAreReported()
        {
            var input = Write("raport.txt", "Raport kwartalny");
            // Both people have keys, so in RESTRICT mode neither ends up in CanNotEncryptFor.
            var helper = ShareHelper.Initialize(new List<string> { "jan@poczta.pl", "piotr@firma.pl" }, DownloadKeysMode.RESTRICT);
            Assert.Empty(helper.CanNotEncryptFor);
            var metadata = Encrypt(input, helper);

            // Piotr, Anna's colleague but not an admin, opens it with his own key.
            var piotrKeys = CryptoUtilities.TransformUserIDToHashInKeysList(new List<Tuple<string, string>> { AppSession.OthersPrivateKeys["piotr@firma.pl"] });
            // Piotr's own private key opens the file and yields the same guid.
            Assert.Equal(metadata.FileGUID, FileDecryptor.DecryptFile(input + Constants.FileExtension, Path.Combine(dir, "piotr.txt"), piotrKeys).FileGUID);
            // Anna was not named as a recipient, yet her keys open the file; the folder and
            // decryption tests, which pass an empty list, depend on the same behaviour.
            FileDecryptor.DecryptFile(input + Constants.FileExtension, Path.Combine(dir, "anna.txt"), AnnasPrivateKeys());
            Assert.Equal("Raport kwartalny", File.ReadAllText(Path.Combine(dir, "anna.txt")));

            // An address without an account is reported in ShareProblems and a malformed one in
            // EmailProblems, each as Item1 of its tuple.
            var blocked = ShareHelper.Initialize(new List<string> { "nikt@poczta.pl", "zly-adres" }, DownloadKeysMode.RESTRICT);
            Assert.Equal("nikt@poczta.pl", blocked.ShareProblems.Single().Item1);
            Assert.Equal("zly-adres", blocked.EmailProblems.Single().Item1);

            // Once signed in as Jan, an address without keys is reported in UpgradeProblems
            // instead; the next test's constructor signs Anna in again.
            AppSession.SignIn("jan@poczta.pl", "Jan-haslo-1");
            Assert.Equal("ewa@poczta.pl", ShareHelper.Initialize(new List<string> { "ewa@poczta.pl" }, DownloadKeysMode.RESTRICT).UpgradeProblems.Single().Item1);
        }

        [Fact]
        public void FolderIsEncryptedFileByFileAndDecryptedBack()
        {
            var source = Path.Combine(dir, "akta");
            Write("akta/a.txt", "pierwszy");
            Write("akta/wewn/b.txt", "drugi");
            var encrypted = Path.Combine(dir, "zaszyfrowane");
            var decrypted = Path.Combine(dir, "odszyfrowane");
            // Only the output root is created, yet the encrypted wewn subfolder exists afterwards.
            Directory.CreateDirectory(encrypted);

            var helper = ShareHelper.Initialize(new List<string>(), DownloadKeysMode.RESTRICT);
            DirectoryEncryptionService.Encrypt(source, encrypted, new Metadata { SharedWith = helper.CanEncryptFor }, CryptoUtilities.TransformUserIDToHashInKeysList(helper.PublicKeys));
            // The counter shows one completed step per file: a.txt and wewn/b.txt.
            Assert.Equal(2u, ProgressStatus.TrueStepsCompleted);
            Assert.True(File.Exists(Path.Combine(encrypted, "wewn", "b.txt" + Constants.FileExtension)));

            DirectoryDecryptionService.Decrypt(encrypted, decrypted, AnnasPrivateKeys(), false);
            // The counter reads 2 again rather than 4, so it starts afresh on each run.
            Assert.Equal(2u, ProgressStatus.TrueStepsCompleted);
            Assert.Equal("pierwszy", File.ReadAllText(Path.Combine(decrypted, "a.txt")));
            Assert.Equal("drugi", File.ReadAllText(Path.Combine(decrypted, "wewn", "b.txt")));

            // The plain source folder contains no encrypted files, so decrypting it throws
            // NoDirectoryContentException.
            Assert.Throws<NoDirectoryContentException>(() => DirectoryDecryptionService.Decrypt(source, decrypted, AnnasPrivateKeys(), false));
        }

        [Fact]
        public void FreeDispatchReachesAccountsAndANewcomerOnceTheyHaveKeys()
        {
            // ShareModel.PreEncryption in send mode: Ewa has no keys, and Anna's plan lets the
            // file wait for her under the local key.
            var input = Write("umowa.txt", "Umowa");
            var helper = ShareHelper.Initialize(new List<string> { "piotr@firma.pl", "ewa@poczta.pl" }, DownloadKeysMode.RESTRICT);
            // Ewa has no keys, so she appears in ShareProblems.
            Assert.Equal("ewa@poczta.pl", helper.ShareProblems.Single().Item1);
            // The local key is added only after the helper's checks, so the file is also sealed
            // under the key that holds it for Ewa.
            helper.PublicKeys.Add(new Tuple<string, string>(LocalKeyController.LocalKeyInstance.UserID, LocalKeyController.LocalKeyInstance.PublicKey));
            // This guid ties together the message, the invite, the queued unit, the diary entry
            // and the server's printed lines.
            var guid = Encrypt(input, helper).FileGUID.ToString();
            var output = input + Constants.FileExtension;

            // SendModel.SendAsync and SendButtonAsync.
            Assert.True(SendMessageEndpoint.PostAsync(helper.CanEncryptFor, "Do podpisu", guid, "umowa.txt.spcf", File.ReadAllBytes(output)).Result.Success);
            Assert.True(InviteEndpoint.PostAsync(new List<string> { "ewa@poczta.pl" }, "Do podpisu").Result.Success);
            // Queues the file for Ewa in unit storage; the last assertion expects that queue
            // folder to be empty once it has been processed.
            SendController.AddFileAsync(output, new List<string> { "ewa@poczta.pl" }, RecordType.File, guid, "Do podpisu").Wait();
            SendRecordQueue.Sync(helper.CanEncryptFor);
            // Ewa starts as not delivered (false), and the test later expects her receiver entry
            // to show Check.
            DispatchItemCollectionManager.AddDispatch(new DispatchItem("umowa.txt", guid, DateTime.Now, DateTime.Now.AddDays(7),
                new List<Tuple<string, bool>> { Tuple.Create("piotr@firma.pl", true), Tuple.Create("ewa@poczta.pl", false) }, DispatchEnum.Free, DispatchPaymentEnum.Personal, 0, 0));
            Assert.True(server.Printed($"sent {guid} umowa.txt.spcf"));

            // UploadKeys authenticates as Ewa and uploads her public key, and then Anna is signed
            // in again before the queue runs.
            AppSession.UploadKeys("ewa@poczta.pl", "Ewa-haslo-1");
            AppSession.SignIn("anna@firma.pl", AppSession.AnnaPassword);
            // After processing, the server prints a line addressed to Ewa, the diary marks her as
            // delivered and Anna's queue folder is empty.
            UnitStorageService.Process();

            Assert.True(server.Printed($"to ewa@poczta.pl"));
            var ewa = DispatchItemCollectionManager.Load().Single(item => item.FileGUID == guid).Receivers.Single(receiver => receiver.Person.Email == "ewa@poczta.pl");
            Assert.Equal(IconEnum.Check, ewa.DispatchStatus.Icon);
            // This is the unit-storage folder under local app data for SendController.UnitStorage
            // and Anna's user id.
            Assert.Empty(Directory.GetFiles(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daltaria/services/unit_st", SendController.UnitStorage, CurrentUser.Id)));
        }

        [Fact]
        public void FileDecryptsWithTheUsersKeysAndIsConfirmedAndRecorded()
        {
            var input = Write("wyniki.txt", "Wyniki");
            var guid = Encrypt(input, ShareHelper.Initialize(new List<string>(), DownloadKeysMode.RESTRICT)).FileGUID.ToString();
            // A file made by FileEncryptor reports the SPCX header version.
            Assert.Equal(HeaderVersion.SPCX, HeaderChecker.CheckFileHeader(input + Constants.FileExtension));
            Assert.True(PasswordService.ValidateLocalPassword(AppSession.AnnaPassword));

            try
            {
                // The API client points away from the fixture while decrypting, so the check that
                // no line holds the guid shows nothing reached the server then; finally restores
                // the host even if decryption throws.
                ServerFixture.Connect("http://127.0.0.1:9");
                var metadata = FileDecryptor.DecryptFile(input + Constants.FileExtension, Path.Combine(dir, "kopia.txt"), AnnasPrivateKeys());
                ProcessMetadata.ProcessMetadataDecryptFile(metadata, Path.Combine(dir, "kopia.txt"));
            }
            finally
            {
                ServerFixture.Connect(server.Host);
            }
            Assert.Equal("Wyniki", File.ReadAllText(Path.Combine(dir, "kopia.txt")));
            Assert.False(server.Printed(guid));

            // After reconnecting, the wallet call, unit storage and the record queue run, and only
            // then do the confirmation and both records for this guid appear.
            WalletStatusEndpoint.PostAsync().Wait();
            UnitStorageService.Process();
            RecordQueue.ProcessRecordQueueAsync().Wait();
            Assert.True(server.Printed("confirmed " + guid));
            // Records are matched as raw JSON fragments, so the property order Action, FileName,
            // FileGUID and the numeric enum values must stay as serialized.
            Assert.True(server.Printed($"\"Action\":{(int)RecordActionType.Encryption},\"FileName\":\"wyniki.txt.spcf\",\"FileGUID\":\"{guid}\""));
            // The Decryption record names the output kopia.txt, not the encrypted file.
            Assert.True(server.Printed($"\"Action\":{(int)RecordActionType.Decryption},\"FileName\":\"kopia.txt\",\"FileGUID\":\"{guid}\""));
        }

        [Fact]
        public void RememberedPasswordLastsItsTimeAndCanBeForgotten()
        {
            LocalPassword.Save(Secure(AppSession.AnnaPassword), PasswordRememberOptions.Min15);
            Assert.Equal(AppSession.AnnaPassword, LocalPassword.Load());
            Assert.Equal(PasswordRememberOptions.Min15, LocalPassword.LoadPasswordRememberOption());
            // The user id, which the settings file also holds, does not open it.
            var pwd = JsonConvert.DeserializeObject<LocalPasswordStruct>(Config.Property.Password).Pwd;
            string opened = null;
            try { opened = Encoding.UTF8.GetString(AESEncryptionService.DecryptFromJson(pwd, Encoding.UTF8.GetBytes(CurrentUser.Id))); }
            catch (Exception) { }
            Assert.NotEqual(AppSession.AnnaPassword, opened);
            LocalPassword.Forget();
            Assert.Null(LocalPassword.Load());
            // Reload rereads the saved settings, so Has returning false shows the forgetting was
            // persisted and not only cleared in memory.
            Daltaria.Properties.Settings.Default.Reload();
            Assert.False(LocalPassword.Has());

            LocalPassword.Save(Secure(AppSession.AnnaPassword), PasswordRememberOptions.Hour1);
            var stored = JsonConvert.DeserializeObject<LocalPasswordStruct>(Config.Property.Password);
            // The expiry is moved a minute into the past by rewriting the stored JSON directly.
            stored.ExpireDate = DateTime.Now.AddMinutes(-1);
            Config.Property.Password = JsonConvert.SerializeObject(stored);
            // Has finds the entry expired, returns false and clears it, which leaves
            // Config.Property.Password null.
            Assert.False(LocalPassword.Has());
            Assert.Null(Config.Property.Password);
        }

        [Fact]
        public void OldFormatFileDecryptsForItsKeyOnly()
        {
            // Builds a file in the SPCF layout by hand, using a random 32-byte file key and a
            // 16-byte IV.
            var fileKey = CryptoUtilities.GenerateCryptoSecureRandomBytes(32);
            var plain = Encoding.UTF8.GetBytes("Stary dokument");
            var iv = CryptoUtilities.GenerateCryptoSecureRandomBytes(16);
            var path = Path.Combine(dir, "stary.spcf");
            using (var rsa = new RSACryptoServiceProvider())
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                // The file key is sealed with Anna's personal public key, so only her private key
                // can unseal it.
                rsa.FromXmlString(Config.Property.UserPublicKey);
                // A length-prefixed block: an int count and then the bytes.
                void Bytes(byte[] bytes) { writer.Write(bytes.Length); writer.Write(bytes); }
                // Strings use BinaryWriter's own length-prefixed string form, unlike the Bytes
                // blocks.
                writer.Write("DALTARIA.SPCF");
                writer.Write("1.1");
                writer.Write(1);
                Bytes(rsa.Encrypt(fileKey, true));
                // The metadata JSON carries ".txt", the value DecryptFile returns.
                writer.Write("{\"d\":false,\"e\":\".txt\",\"t\":true}");
                // CryptData's output is written raw, with no count before it.
                writer.Write(new CryptData(fileKey, true).Encrypt(Encoding.UTF8.GetBytes("{\"DocumentID\":\"stary-1\"}")));
                // An HMAC-SHA256 over the plaintext, keyed with the file key.
                Bytes(new HMACSHA256(fileKey).ComputeHash(plain));
                Bytes(AESEncryptionService.Encrypt(plain, fileKey, iv));
                Bytes(iv);
            }

            Assert.Equal(HeaderVersion.SPCF, HeaderChecker.CheckFileHeader(path));
            // The output already holds longer text, so the exact byte comparison shows the old
            // content is fully replaced.
            var output = Write("stary", "Dłuższa treść, która była tu wcześniej");
            // OldFileDecryptor takes plain XML private key strings, not the byte[]-keyed list.
            Assert.Equal(".txt", OldFileDecryptor.DecryptFile(path, output, UserKeys.PrivateKeys(Secure(AppSession.AnnaPassword)).Select(key => key.Item2).ToList()));
            Assert.Equal(plain, File.ReadAllBytes(output));

            // Jan's key cannot unseal the file key, so the call throws OldFileDecryptException.
            Assert.Throws<OldFileDecryptException>(() => OldFileDecryptor.DecryptFile(path, output + "2", new List<string> { AppSession.OthersPrivateKeys["jan@poczta.pl"].Item2 }));
        }

        [Fact]
        public void DiaryKeepsSendsNewestFirstExpiresThemAndMarksDeliveries()
        {
            string expired = Guid.NewGuid().ToString(), current = Guid.NewGuid().ToString();
            var receivers = new List<Tuple<string, bool>> { Tuple.Create("ewa@poczta.pl", false) };
            // One entry expired a day ago and one is valid for seven days; they are added oldest
            // first.
            DispatchItemCollectionManager.AddDispatch(new DispatchItem("stary.txt", expired, DateTime.Now.AddDays(-8), DateTime.Now.AddDays(-1), receivers, DispatchEnum.Free, DispatchPaymentEnum.Personal, 0, 0));
            DispatchItemCollectionManager.AddDispatch(new DispatchItem("nowy.txt", current, DateTime.Now, DateTime.Now.AddDays(7), receivers, DispatchEnum.Paid, DispatchPaymentEnum.Company, 0.5, 2.5));

            var diary = DispatchItemCollectionManager.Load();
            // Load lists the newest entries first.
            Assert.Equal(new[] { current, expired }, diary.Take(2).Select(item => item.FileGUID));
            Assert.False(diary[1].IsValid);
            // An undelivered receiver on an expired entry shows Close.
            Assert.Equal(IconEnum.Close, diary[1].Receivers[0].DispatchStatus.Icon);

            DispatchItemCollectionManager.UpdateDispatch(current, new List<string> { "ewa@poczta.pl" });
            // UpdateDispatch marks Ewa on both entries, but only the current one changes to Check.
            DispatchItemCollectionManager.UpdateDispatch(expired, new List<string> { "ewa@poczta.pl" });
            diary = DispatchItemCollectionManager.Load();
            Assert.Equal(IconEnum.Check, diary[0].Receivers[0].DispatchStatus.Icon);
            Assert.Equal(IconEnum.Close, diary[1].Receivers[0].DispatchStatus.Icon);

            // A diary that can't be parsed, say one read while it was being written, is not
            // overwritten by the next send.
            var diaryFile = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "daltaria/services/item_st/dispatch_diary_st", CurrentUser.Id, "item_data");
            var stored = File.ReadAllText(diaryFile);
            // Cutting the stored diary in half makes it unreadable, and AddDispatch must leave
            // that text untouched; finally restores it so later tests load a valid diary.
            File.WriteAllText(diaryFile, stored.Substring(0, stored.Length / 2));
            try
            {
                DispatchItemCollectionManager.AddDispatch(new DispatchItem("trzeci.txt", Guid.NewGuid().ToString(), DateTime.Now, DateTime.Now.AddDays(7), receivers, DispatchEnum.Free, DispatchPaymentEnum.Personal, 0, 0));
                Assert.Equal(stored.Substring(0, stored.Length / 2), File.ReadAllText(diaryFile));
            }
            finally
            {
                File.WriteAllText(diaryFile, stored);
            }
        }

        [Fact]
        public void SynchronizedFolderGetsACopyOfEachNewFile()
        {
            var target = Path.Combine(dir, "kopie");
            var file = Write("plan.txt", "Plan");
            SynchronizedDirectoryService.SetSynchronizedDirectoryPath(target);
            SynchronizedDirectoryService.EnableSynchronization();
            try
            {
                SynchronizedDirectoryService.Initialize();
                SynchronizedDirectoryService.SynchronizeFile(file, CurrentUser.AccountTypePermited);
                // The copy appears asynchronously, so the loop polls up to 50 times at 100 ms
                // intervals, about five seconds, before reading.
                for (int i = 0; i < 50 && !File.Exists(Path.Combine(target, "plan.txt")); i++)
                    Thread.Sleep(100);
                Assert.Equal("Plan", File.ReadAllText(Path.Combine(target, "plan.txt")));
                // The copied file is recognized as lying inside the synchronized folder.
                Assert.True(SynchronizedDirectoryService.IsInSynchronizedDirectory(Path.Combine(target, "plan.txt")));
            }
            finally
            {
                // Synchronization is switched off in finally so it stays off for later tests even
                // if an assertion fails.
                SynchronizedDirectoryService.DisableSynchronization();
            }
        }
    }
}
