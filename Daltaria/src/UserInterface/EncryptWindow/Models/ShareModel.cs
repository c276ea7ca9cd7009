/*
 * View model for the sharing page of the encryption window. It keeps a list of recipient e-mail
 * addresses, which can be saved as or loaded from a default list. Four async command handlers
 * follow one sequence: flag progress, clear the shared error, reset per-item problems, and check
 * for an admin update, shutting the app down if that check fails. They then offer to add any
 * address still typed in the box, check size and permissions, and call PreEncryption, which builds
 * ShareHelper. EncryptFileAsync or EncryptDirectoryAsync reads ShareHelper afterwards, so
 * PreEncryption must run first. A separate thread polls static progress counters while encryption
 * runs on the thread pool.
 */
using Daltaria.Common;
using NortaRia;
using NortaRia.FileMetadata;
using Daltaria.Service.DirectorySecurity;
using Daltaria.Service.DirectorySecurity.Exceptions;
using Daltaria.Service.NoAccountSend;
using Daltaria.Service.Tracking;
using Daltaria.UserInterface.EncryptWindow.DataTypes;
using Daltaria.User.Account;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.Utilities;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Windows.Threading;
using System.Windows.Forms;

namespace Daltaria.UserInterface.EncryptWindow.Models
{
    public class ShareModel : CryptPageModel
    {
        private bool isEncryptionInProgress;
        private bool isDefaultList;
        private string itemToShare;
        private bool encryptionBarVisible;
        /// <summary>
        /// The bar starts with 1 total step and 0 steps done; the updater threads overwrite both
        /// before they start polling.
        /// </summary>
        private long encryptionBarSteps = 1;
        private long encryptionBarStepsDone = 0;

        /// <summary>
        /// Null until PreEncryption assigns it. The encrypt methods read its CanEncryptFor and
        /// PublicKeys, so it holds the recipients from the latest PreEncryption call.
        /// </summary>
        private ShareHelper ShareHelper;

        public bool IsEncryptionInProgress
        {
            get => isEncryptionInProgress;
            set { isEncryptionInProgress = value; OnPropertyChanged(nameof(IsEncryptionInProgress)); }
        }

        public bool IsDefaultList
        {
            get => isDefaultList;
            set { isDefaultList = value; OnPropertyChanged(nameof(IsDefaultList)); }
        }

        public string ItemToShare
        {
            get => itemToShare;
            set { itemToShare = value; OnPropertyChanged(nameof(ItemToShare)); }
        }

        public bool EncryptionBarVisible
        {
            get => encryptionBarVisible;
            set { encryptionBarVisible = value; OnPropertyChanged(nameof(EncryptionBarVisible)); }
        }

        public long EncryptionBarSteps
        {
            get => encryptionBarSteps;
            set { encryptionBarSteps = value; OnPropertyChanged(nameof(EncryptionBarSteps)); }
        }

        public long EncryptionBarStepsDone
        {
            get => encryptionBarStepsDone;
            set { encryptionBarStepsDone = value; OnPropertyChanged(nameof(EncryptionBarStepsDone)); }
        }

        /// <summary>
        /// Stored in the window's settings object, which PreEncryption saves. When false,
        /// EncryptFileAsync deletes its input file, and EncryptDirectoryAsync encrypts in place
        /// instead of into a new directory.
        /// </summary>
        public bool KeepAfterCrypt
        {
            get => EncryptWindow.Default.KeepSourceAfterDecrypt;
            set { EncryptWindow.Default.KeepSourceAfterDecrypt = value; OnPropertyChanged(nameof(KeepAfterCrypt)); }
        }

        /// <summary>
        /// When false, PreEncryption passes an empty recipient list whatever SharedItemsList holds,
        /// and ChooseDispatch refuses paid dispatch.
        /// </summary>
        public bool CreateSharedDocument
        {
            get => EncryptWindow.Default.CreateSharedDocument;
            set { EncryptWindow.Default.CreateSharedDocument = value; OnPropertyChanged(nameof(CreateSharedDocument)); }
        }

        public ObservableCollection<SharableItem> SharedItemsList { get; private set; }

        public ICommand AddButtonCommand { get; set; }

        public ICommand DelButtonCommand { get; set; }

        public ICommand SaveDefaultListButtonCommand { get; set; }

        public ICommand ClearDefaultListButtonCommand { get; set; }

        public ICommand EncryptFileCommandAsync { get; set; }

        public ICommand EncryptFileForDispatchCommandAsync { get; set; }

        public ICommand EncryptDirectoryForDispatchCommandAsync { get; set; }

        public ICommand EncryptAllFilesInDirectoryCommandAsync { get; set; }

        /// <summary>
        /// Filled by PreEncryption: the first tuple element of each share problem when problems are
        /// tolerated in send mode, or an empty list when there are none.
        /// </summary>
        public List<string> ShareProblemList { get; set; }

        /// <summary>
        /// Set by PreEncryption to ShareHelper.CanEncryptFor.
        /// </summary>
        public List<string> NoShareProblemList { get; set; }

        public string LastEncryptedFileName { get; set; }

        public string LastEncryptedFileGUID { get; set; }

        /// <summary>
        /// Set to true by PreEncryption when send mode proceeds despite recipients with share
        /// problems.
        /// </summary>
        public bool SendFileToNoUser { get; set; }

        public ShareModel(CryptPagesModel parent) : base(parent)
        {
            SharedItemsList = new ObservableCollection<SharableItem>();
            // Any add or remove marks the list as no longer matching the saved default. This is
            // why LoadDefaultList sets IsDefaultList back to true only after all its additions.
            SharedItemsList.CollectionChanged += (d, e) => IsDefaultList = false;

            // Parent is already assigned by the base constructor, so AddItem can set ErrorMessage
            // while the default list loads.
            LoadDefaultList();

            // The add button is enabled only while the input box holds text.
            AddButtonCommand = new RelayCommand(AddSharedUser, param => !string.IsNullOrEmpty(ItemToShare));
            DelButtonCommand = new RelayCommand(DelSharedUser);
            SaveDefaultListButtonCommand = new RelayCommand(SaveDefaultSharedWithList);
            ClearDefaultListButtonCommand = new RelayCommand(ClearDefaultSharedWithList);
            EncryptFileCommandAsync = new RelayCommandAsync(EncryptFileAndQuitButton);
            EncryptFileForDispatchCommandAsync = new RelayCommandAsync(EncryptFileForDispatchButton);
            EncryptDirectoryForDispatchCommandAsync = new RelayCommandAsync(EncryptDirectoryForDispatchButton);
            EncryptAllFilesInDirectoryCommandAsync = new RelayCommandAsync(EncryptAllFilesInDirectoryAndQuitButton);
        }

        /// <summary>
        /// If text is still in the input box when encryption starts, a Yes/No box offers to add it.
        /// Yes runs the normal validation in AddSharedUser. Any error this sets is cleared again
        /// when PreEncryption starts, and encryption continues either way.
        /// </summary>
        private void AddNotAdded()
        {
            if (!string.IsNullOrEmpty(ItemToShare))
            {
                string dialogString = $"Adres \"{ItemToShare}\" nie został dodany do udostępnienia. Czy chcesz udostępnić także tej osobie?";
                DialogResult result = MessageBox.Show(dialogString, "Dodać?", MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                if (result == DialogResult.Yes)
                    AddSharedUser(null);
            }
        }

        /// <summary>
        /// Encrypts one file for the listed recipients and moves to ShareSuccess. Every early
        /// return and every exception still reaches the finally block, which clears
        /// IsEncryptionInProgress. Exception messages are shown through ErrorMessage.
        /// </summary>
        public async Task EncryptFileAndQuitButton(object parameter)
        {
            try
            {
                IsEncryptionInProgress = true;
                ErrorMessage = null;
                SharableItem.ResetProblemsStatic(SharedItemsList);

                // A false result from the admin update check shuts the application down before
                // anything is encrypted.
                bool result = await CurrentUser.CheckForAdminUpdate();
                if (!result)
                {
                    StartupModel.ShutdownApplication();
                    return;
                }

                AddNotAdded();

                if (!Permissions.CheckPermission())
                    return;

                // Passing false skips the dispatch dialog and requests RESTRICT download keys.
                if (!PreEncryption(false))
                    return;
                result = await EncryptFileAsync();
                if (!result)
                    return;

                // Only reached after a successful encryption, so a failed run never synchronizes
                // an output file.
                Services.Synchronization.SynchronizedDirectoryService.SynchronizeFile(Parent.OutputPath, User.Account.CurrentUser.AccountTypePermited);

                Parent.CurrentPage = CryptPages.ShareSuccess;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsEncryptionInProgress = false;
            }
        }

        public async Task EncryptFileForDispatchButton(object parameter)
        {
            try
            {
                IsEncryptionInProgress = true;
                ErrorMessage = null;
                SharableItem.ResetProblemsStatic(SharedItemsList);
                bool result = await CurrentUser.CheckForAdminUpdate();
                if (!result)
                {
                    StartupModel.ShutdownApplication();
                    return;
                }

                AddNotAdded();

                // The file plus 64 KiB must fit in 7 MiB (7,340,032 bytes). Example: 7,300,000 +
                // 65,536 = 7,365,536, which is too large and is rejected before the permission
                // check or the dispatch dialog.
                if (FilesystemUtilities.GetFileSize(Parent.InputPath) + 64 * 1024 > 7 * 1048576)
                {
                    ErrorMessage = "Plik przekracza dopuszczalny rozmiar załącznika";
                    return;
                }

                if (!Permissions.CheckPermission())
                    return;

                // Passing true shows the dispatch choice dialog, and a paid choice can switch the
                // key mode to NO_RESTRICT.
                if (!PreEncryption(true))
                    return;
                result = await EncryptFileAsync();
                if (!result)
                    return;

                Services.Synchronization.SynchronizedDirectoryService.SynchronizeFile(Parent.OutputPath, User.Account.CurrentUser.AccountTypePermited);

                // Goes to the Send page instead of ShareSuccess.
                Parent.CurrentPage = CryptPages.Send;

            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsEncryptionInProgress = false;
            }
        }

        public async Task EncryptDirectoryForDispatchButton(object parameter)
        {
            try
            {
                IsEncryptionInProgress = true;
                ErrorMessage = null;
                SharableItem.ResetProblemsStatic(SharedItemsList);

                bool result = await CurrentUser.CheckForAdminUpdate();
                if (!result)
                {
                    StartupModel.ShutdownApplication();
                    return;
                }

                AddNotAdded();

                // An empty directory is rejected before its size is measured.
                if (FilesystemUtilities.IsDirectoryEmpty(Parent.InputPath))
                {
                    ErrorMessage = "Katalog jest pusty";
                    return;
                }

                // The same bound as for files, written as a maximum of 7,340,032 − 65,536 =
                // 7,274,496 bytes. It applies to the uncompressed directory size.
                if (FilesystemUtilities.GetDirectorySize(Parent.InputPath) > 7 * 1048576 - 64 * 1024)
                {
                    ErrorMessage = "Katalog przekracza dopuszczalny rozmiar załącznika, który wynosi 7MB";
                    return;
                }

                if (!Permissions.CheckPermission())
                    return;

                if (!PreEncryption(true))
                    return;
                // The directory is zipped to a unique name derived from its path. Parent.InputPath
                // is then replaced so that EncryptFileAsync encrypts the archive. As a result,
                // when KeepAfterCrypt is false the archive is deleted, not the original directory.
                string tmpZipDirectoryPath = FilesystemUtilities.PrepareUniqueFilenameRegex(Parent.InputPath + ".zip");
                FilesystemUtilities.ZipDirectory(Parent.InputPath, tmpZipDirectoryPath);
                // The archive is queued for deletion before encryption, so it is queued even if
                // encryption fails.
                Services.FileRemovalService.QueueFileForDeletion(tmpZipDirectoryPath);
                Parent.InputPath = tmpZipDirectoryPath;
                result = await EncryptFileAsync();
                if (!result)
                    return;

                Services.Synchronization.SynchronizedDirectoryService.SynchronizeFile(Parent.OutputPath, User.Account.CurrentUser.AccountTypePermited);

                Parent.CurrentPage = CryptPages.Send;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsEncryptionInProgress = false;
            }
        }

        /// <summary>
        /// Encrypts the directory's files for the listed recipients and goes to ShareSuccess; this
        /// path makes no synchronization call.
        /// </summary>
        public async Task EncryptAllFilesInDirectoryAndQuitButton(object parameter)
        {
            try
            {
                IsEncryptionInProgress = true;
                ErrorMessage = null;
                SharableItem.ResetProblemsStatic(SharedItemsList);

                bool result = await CurrentUser.CheckForAdminUpdate();
                if (!result)
                {
                    StartupModel.ShutdownApplication();
                    return;
                }

                AddNotAdded();

                if (!Permissions.CheckPermission())
                    return;

                if (!PreEncryption(false))
                    return;

                // Encryption runs only when the parent has directory encryption set.
                if (Parent.DirectoryEncryption)
                {
                    result = await EncryptDirectoryAsync();
                    if (result == false)
                        return;
                }

                Parent.CurrentPage = CryptPages.ShareSuccess;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                IsEncryptionInProgress = false;
            }
        }

        /// <summary>
        /// Returns true when encryption may proceed. On false, ErrorMessage explains why and, where
        /// it applies, the offending list items are marked. Checks run in this order: account
        /// upgrade problems, invalid e-mails, then recipients without an account or keys.
        /// </summary>
        private bool PreEncryption(bool sendMode)
        {
            ErrorMessage = null;

            // Settings are saved outside the try block, so they persist even when a later check
            // fails. An exception thrown here reaches the caller's catch instead of the network
            // message below.
            EncryptWindow.Default.Save();

            try
            {
                if (sendMode)
                    if (!ChooseDispatch()) return false;

                // NO_RESTRICT applies only when sendMode is true and paid dispatch is checked. A
                // PaidDispatchChecked value left over from an earlier send has no effect in
                // non-send mode.
                ShareHelper = ShareHelper.Initialize(CreateSharedDocument ? SharedItemsList.Select(item => item.Email).ToList() : new List<string>(), Parent.Sender.PaidDispatchChecked && sendMode ? Shared.Enums.DownloadKeysMode.NO_RESTRICT : Shared.Enums.DownloadKeysMode.RESTRICT);
                if (ShareHelper.UpgradeProblems.Any())
                {
                    ErrorMessage = @"Posiadasz konto START, z którego nie można nadać wysyłki zwykłej do drugiej osoby z kontem START";

                    SharableItem.AssignProblemsStatic(SharedItemsList, ShareHelper.UpgradeProblems);
                    return false;
                }
                if (ShareHelper.EmailProblems.Any())
                {
                    ErrorMessage = @"Na liście znajdują się nie poprawne adresy E-mail.";

                    SharableItem.AssignProblemsStatic(SharedItemsList, ShareHelper.EmailProblems);
                    return false;
                }

                NoShareProblemList = ShareHelper.CanEncryptFor;

                if (ShareHelper.ShareProblems.Any())
                {
                    // Share problems are tolerated only in send mode, and only for Pro or Trial
                    // company subscriptions or a paid dispatch. Example: a Trial account in send
                    // mode with one recipient lacking keys records that address in
                    // ShareProblemList, adds the local user's ID and public key to the encryption
                    // keys, and returns true.
                    if (CurrentUser.CompanySubscriptionType == Shared.Enums.Subscription.Pro || CurrentUser.CompanySubscriptionType == Shared.Enums.Subscription.Trial || Parent.Sender.PaidDispatchChecked)
                    {
                        if (sendMode)
                        {
                            ShareProblemList = ShareHelper.ShareProblems.Select(user => user.Item1).ToList();
                            ShareHelper.PublicKeys.Add(new Tuple<string, string>(LocalKeyController.LocalKeyInstance.UserID, LocalKeyController.LocalKeyInstance.PublicKey));
                            SendFileToNoUser = true;
                        }
                        else
                        {
                            SharableItem.AssignProblemsStatic(SharedItemsList, ShareHelper.ShareProblems);
                            ErrorMessage = "Nie można utworzyć współdzielenia pliku z osobą bez konta lub bez kluczy.";
                            return false;
                        }

                    }
                    else
                    {
                        SharableItem.AssignProblemsStatic(SharedItemsList, ShareHelper.ShareProblems);
                        ErrorMessage = "Posiadasz konto START, z którego nie można wysłać wysyłki zwykłej do osób bez konta lub bez kluczy.";
                        return false;
                    }
                }
                else
                {
                    ShareProblemList = new List<string>();
                }

            }
            catch (System.Exception)
            {
                ErrorMessage = @"Wystąpił problem z szyfrowaniem. Sprawdź połączenie z siecią.";
                return false;
            }

            return true;
        }

        /// <summary>
        /// Encrypts file and sets output path. Error message is set in case of failure.
        /// </summary>
        private async Task<bool> EncryptFileAsync()
        {
            ErrorMessage = null;

            // The output name is the input path plus Constants.FileExtension, adjusted to be
            // unique.
            Parent.OutputPath = FilesystemUtilities.PrepareUniqueFilenameDoubleExtensionRegex(Parent.InputPath + Constants.FileExtension);

            FileInfo sourceFileInfo = new FileInfo(Parent.InputPath);

            // CurrentUser.Name must contain a space; only its first two space-separated words are
            // used. For "A B C" the creator gets "A" and "B". A name with no space throws here,
            // outside the try block, and the caller's catch shows the message.
            Metadata metadata = new Metadata
            {
                FileName = sourceFileInfo.Name,
                FileSize = sourceFileInfo.Length,
                SharedWith = ShareHelper.CanEncryptFor,
                CreatorInformations = new CreatorInformations(CurrentUser.Name.Split(' ')[0], CurrentUser.Name.Split(' ')[1], CurrentUser.Email, CurrentUser.Id)
            };

            // Set before encryption, so these values stay set even when encryption fails.
            LastEncryptedFileGUID = metadata.FileGUID.ToString();
            LastEncryptedFileName = metadata.FileName;

            // Started before the work so that it can wait for EncryptionProgressStatus to become
            // usable.
            Thread progress = new Thread(UpdateProgressBarFile);
            progress.Start();

            try
            {
                // Runs on the thread pool so the awaiting UI handler is not blocked. Recipient
                // keys pass through TransformUserIDToHashInKeysList first.
                await Task.Run(
                    () => FileEncryptor.EncryptFile(Parent.InputPath,
                    Parent.OutputPath,
                    metadata,
                    CryptoUtilities.TransformUserIDToHashInKeysList(ShareHelper.PublicKeys))
                    );
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                // Deletes the partial output before reporting failure.
                File.Delete(Parent.OutputPath);
                return false;
            }
            finally
            {
                // Runs on success and failure alike. It stops the poller if it is still looping,
                // then hides the bar and resets both status objects.
                if (progress.IsAlive) progress.Abort();
                ResetProgressBar();
            }
            // Only successful encryptions are recorded, using the output file name and the
            // metadata GUID.
            SendRecordQueue.AddRecord(Path.GetFileName(Parent.OutputPath), metadata.FileGUID.ToString());
            if (!KeepAfterCrypt)
            {
                // In the directory-dispatch flow this deletes the temporary archive.
                File.Delete(Parent.InputPath);
            }

            return true;
        }

        /// <summary>
        /// Unlike EncryptFileAsync, this leaves no output cleanup on failure, adds no
        /// SendRecordQueue entry, and puts no file name or size in the metadata.
        /// </summary>
        private async Task<bool> EncryptDirectoryAsync()
        {
            ErrorMessage = null;

            if (KeepAfterCrypt)
            {
                // Keeping the source writes into a newly created, uniquely named sibling
                // directory. Otherwise the output path equals the input path.
                Parent.OutputPath = FilesystemUtilities.PrepareUniqueDirectoryNameRegex(Parent.InputPath);
                Directory.CreateDirectory(Parent.OutputPath);
            }
            else
            {
                Parent.OutputPath = Parent.InputPath;
            }

            Metadata directoryMetadata = new Metadata
            {
                SharedWith = ShareHelper.CanEncryptFor,
                CreatorInformations = new CreatorInformations(CurrentUser.Name.Split(' ')[0], CurrentUser.Name.Split(' ')[1], CurrentUser.Email, CurrentUser.Id)
            };

            Thread progress = new Thread(UpdateProgressBarDirectory);
            progress.Start();
            try
            {
                await Task.Run(
                    () =>
                    DirectoryEncryptionService.Encrypt(Parent.InputPath,
                    Parent.OutputPath,
                    directoryMetadata,
                    CryptoUtilities.TransformUserIDToHashInKeysList(ShareHelper.PublicKeys))
                    );
            }
            catch (NoDirectoryContentException)
            {
                ErrorMessage = "W katalogu nie ma plikow ktore mozna zaszyfrowac.";
                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
            finally
            {
                if (progress.IsAlive) progress.Abort();
                ResetProgressBar();
            }

            return true;
        }

        /// <summary>
        /// Resets both the file and the directory progress objects, whichever one was used.
        /// </summary>
        private void ResetProgressBar()
        {
            EncryptionBarVisible = false;
            EncryptionProgressStatus.Reset();
            ProgressStatus.Reset();
        }

        /// <summary>
        /// A null stored list leaves IsDefaultList false. Each entry goes through AddItem, so
        /// entries that fail validation are dropped and only the last error message remains
        /// visible.
        /// </summary>
        private void LoadDefaultList()
        {
            List<string> defaultList = DefaultShareObjectList.Get();
            if (defaultList == null)
                return;
            defaultList.ForEach(x => AddItem(x));

            IsDefaultList = true;
        }

        private void AddSharedUser(object parameter)
        {
            ErrorMessage = null;

            // A string command parameter takes precedence; a null parameter, as passed by
            // AddNotAdded, falls back to the input box.
            var item = parameter as string ?? ItemToShare;

            // The box is cleared only on success, so rejected text stays there to be corrected.
            if (AddItem(item))
                ItemToShare = null;
        }

        private void DelSharedUser(object parameter)
        {
            // Parameters of any other type are ignored.
            if (parameter is SharableItem)
                SharedItemsList.Remove((SharableItem)parameter);
        }

        private void SaveDefaultSharedWithList(object parameter)
        {
            // Stores a snapshot of the current list as the default.
            DefaultShareObjectList.Set(SharedItemsList.ToList());
            IsDefaultList = true;
        }

        private void ClearDefaultSharedWithList(object parameter)
        {
            DefaultShareObjectList.Clear();
            IsDefaultList = false;
        }

        /// <summary>
        /// The address must be non-null, since Trim is called first. Checks run in order: parse,
        /// duplicate, own address, then the 30-entry cap. The first failure sets ErrorMessage and
        /// returns false.
        /// </summary>
        private bool AddItem(string email)
        {
            email = email.Trim();

            Log.File("ShareFileModel.AddItem: {0}", email);
            try
            {
                // This only tests whether the text parses. The stored value is the trimmed input
                // as typed, not the parsed Address.
                var _ = new MailAddress(email).Address;
            }
            catch
            {
                ErrorMessage = "Niepoprawny format adresu e-mail.";
                return false;
            }

            // The comparison is exact and case-sensitive, so addresses differing only in letter
            // case are both accepted.
            if (SharedItemsList.Any(x => x.Email == email))
            {
                ErrorMessage = "Adres e-mail jest już na liście.";
                return false;
            }

            if (email == CurrentUser.Email)
            {
                ErrorMessage = "Nie musisz podawać swojego adresu e-mail. Każdy plik udostępniany jest również Tobie.";
                return false;
            }

            // The cap allows at most 30 items. With 30 already listed, a 31st valid address is
            // rejected.
            if (SharedItemsList.Count >= 30)
            {
                ErrorMessage = "Maksymalna ilość adresów e-mail dodanych ręcznie to 30.";
                return false;
            }

            SharedItemsList.Add(new SharableItem(email));

            return true;
        }

        /// <summary>
        /// Runs on its own thread. It waits in 100 ms steps until the progress object is usable,
        /// then copies StepsCompleted into the bar every 200 ms until the done count reaches the
        /// total or the thread is aborted.
        /// </summary>
        private void UpdateProgressBarFile()
        {
            while (!EncryptionProgressStatus.CanUseFields) { Thread.Sleep(100); }
            (Dispatcher.CurrentDispatcher).Invoke(new Action(() =>
            {
                EncryptionBarSteps = EncryptionProgressStatus.StepsToComplete;
                // Writing the backing field raises no change notification for the reset to zero.
                encryptionBarStepsDone = 0;
                EncryptionBarVisible = true;
            }), DispatcherPriority.Background);

            while (EncryptionBarStepsDone < EncryptionBarSteps)
            {
                // Compares the backing field, so an update is pushed only when the completed count
                // has changed.
                if (encryptionBarStepsDone != EncryptionProgressStatus.StepsCompleted)
                {
                    (Dispatcher.CurrentDispatcher).Invoke(new Action(() =>
                    {
                        EncryptionBarStepsDone = EncryptionProgressStatus.StepsCompleted;
                    }), DispatcherPriority.Background);
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Same loop as UpdateProgressBarFile, reading ProgressStatus, which directory encryption
        /// updates.
        /// </summary>
        private void UpdateProgressBarDirectory()
        {
            while (!ProgressStatus.CanUseFields) { Thread.Sleep(100); }
            (Dispatcher.CurrentDispatcher).Invoke(new Action(() =>
            {
                EncryptionBarSteps = ProgressStatus.StepsToComplete;
                encryptionBarStepsDone = 0;
                EncryptionBarVisible = true;
            }), DispatcherPriority.Background);

            while (EncryptionBarStepsDone < EncryptionBarSteps)
            {
                if (encryptionBarStepsDone != ProgressStatus.StepsCompleted)
                {
                    (Dispatcher.CurrentDispatcher).Invoke(new Action(() =>
                    {
                        EncryptionBarStepsDone = ProgressStatus.StepsCompleted;
                    }), DispatcherPriority.Background);
                }
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Shows the dispatch dialog modally. Free dispatch is checked first and always succeeds.
        /// Paid dispatch requires a shared document with at least one recipient. Closing the dialog
        /// without a choice returns false and sets no message.
        /// </summary>
        private bool ChooseDispatch()
        {
            DispatchChoiceWindow choice = new DispatchChoiceWindow();
            choice.ShowDialog();
            if (choice.FreeDispatch)
            {
                Parent.Sender.PaidDispatchChecked = false;
                return true;
            }
            if (choice.PaidDispatch)
            {
                if (CreateSharedDocument && SharedItemsList.Any())
                {
                    Parent.Sender.PaidDispatchChecked = true;
                    return true;
                }
                else
                {
                    ErrorMessage = @"Nie możesz rozpocząc płatnej wysyłki gdy jesteś jedynym możliwym odbiorcą wiadomości.";
                    return false;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Base for the encryption window's pages. ErrorMessage reads and writes the parent's value, so
    /// every page shares one message, and Parent must be non-null for it to work.
    /// </summary>
    public class CryptPageModel : BaseModel
    {
        /// <summary>
        /// Parent of this page
        /// </summary>
        public CryptPagesModel Parent { get; private set; }

        /// <summary>
        /// Message to display in TextBox
        /// </summary>
        public string ErrorMessage { get => Parent.ErrorMessage; set => Parent.ErrorMessage = value; }

        public CryptPageModel(CryptPagesModel parent)
        {
            Parent = parent;
        }
    }
}
