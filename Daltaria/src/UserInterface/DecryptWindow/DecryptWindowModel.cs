/*
 * Runs a dialog that decrypts one file or one directory and then, depending on a stored setting,
 * shows a success page, opens the result or closes. Submit and DecryptToShare check permission and
 * the password, then DecryptAsync picks an output location with PrepareOutputPath. It then sends
 * the work to the current-format, older-format or directory decryptor according to the source
 * header or the mode. For current-format files and for directories, a separate thread polls a
 * shared static progress object while the decryptor runs on a pool thread, and it pushes the
 * counts to the bound properties through the UI dispatcher. DecryptPath and metadata carry the
 * result of a decryption into Open, so Open relies on a successful DecryptAsync having run first.
 */
using Enums;
using MaterialDesignThemes.Wpf;
using Shared;
using Daltaria.BackwardCompatibility.Decryption_1._10;
using Daltaria.BackwardCompatibility.Decryption_1._10.Exceptions;
using Daltaria.Common;
using NortaRia.Exceptions;
using NortaRia.FileMetadata;
using Daltaria.Service.DirectorySecurity;
using Daltaria.Service.DirectorySecurity.Exceptions;
using Daltaria.Service.FileHeaderChecker;
using Daltaria.Service.PostDecrypt;
using Daltaria.Service.RuntimeEncryption;
using Daltaria.Service.RuntimeEncryption.Exceptions;
using System.Threading;
using Daltaria.UserInterface.DecryptWindow.Models;
using Daltaria.Utilities;
using Daltaria.User.Account;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Input;
using NortaRia;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Reflection;
using System.Windows.Threading;
using Services;
using Services.Synchronization;

namespace Daltaria.UserInterface.DecryptWindow
{
    public class DecryptWindowModel : PasswordModel
    {
        /// <summary>
        /// Built by casting a raw value to MessageBoxOptions and passed as the options argument of
        /// each of the three notification boxes in Open.
        /// </summary>
        const MessageBoxOptions TopMostOption = (MessageBoxOptions)0x40000;

        DecryptPages currentPage;
        bool directoryDecryption;
        /// <summary>
        /// Starts at 1 rather than 0, and ResetProgressBar does not reset it, so after a run it
        /// keeps that run's total until the next progress thread sets a new one.
        /// </summary>
        long decryptionBarSteps = 1;

        readonly string sourcePath;

        string windowDescription;
        bool lockInterface;
        bool decryptionBarVisible;
        long decryptionBarStepsDone;
        bool openButtonEnabled;

        /// <summary>
        /// Set from the decryptor's result in DecryptFileAsync and later passed to
        /// RuntimeEncryptionContext.ProcessFile in Open; an SPCF decryption does not set it, so it
        /// keeps its earlier value (null on a first run).
        /// </summary>
        Metadata metadata;

        public DecryptPages CurrentPage
        {
            get { return currentPage; }
            set
            {
                currentPage = value;
                // Switching page also clears any error, so the move to the Success page in Submit
                // drops earlier error text.
                ErrorMessage = null;
                OnPropertyChanged(nameof(CurrentPage));
            }
        }
        public bool DirectoryDecryption
        {
            get { return directoryDecryption; }
            set
            {
                directoryDecryption = value;
                OnPropertyChanged(nameof(DirectoryDecryption));
            }
        }
        /// <summary>
        /// First set to the location from PrepareOutputPath, then replaced by the renamed output
        /// once a file decryption moves it; Open and DecryptToShare read the final value.
        /// </summary>
        public string DecryptPath { get; private set; }

        public ICommand OpenButtonCommand { get; set; }
        public ICommand CloseButtonCommand { get; set; }
        public ICommand HideButtonCommand { get; set; }
        public ICommand MinimizeCommand { get; set; }
        public ICommand DecryptToShareCommand { get; set; }
        public string WindowDescription
        {
            get { return windowDescription; }
            set
            {
                windowDescription = value;
                OnPropertyChanged(nameof(DecryptWindowModel.WindowDescription));
            }
        }
        public bool LockInterface
        {
            get
            {
                return lockInterface;
            }
            set
            {
                lockInterface = value;
                OnPropertyChanged(nameof(LockInterface));
            }
        }
        public bool DecryptionBarVisible
        {
            get
            {
                return decryptionBarVisible;
            }
            set
            {
                decryptionBarVisible = value;
                RaisePropertyChanged(nameof(DecryptionBarVisible));
            }
        }
        public long DecryptionBarSteps
        {
            get
            {
                return decryptionBarSteps;
            }
            set
            {
                decryptionBarSteps = value;
                RaisePropertyChanged(nameof(DecryptionBarSteps));
            }
        }
        /// <summary>
        /// Written only on the UI thread through the dispatcher, but read by the progress threads
        /// as their loop condition.
        /// </summary>
        public long DecryptionBarStepsDone
        {
            get
            {
                return decryptionBarStepsDone;
            }
            set
            {
                decryptionBarStepsDone = value;
                RaisePropertyChanged(nameof(DecryptionBarStepsDone));
            }
        }
        public bool OpenButtonEnabled
        {
            get
            {
                return openButtonEnabled;
            }
            set
            {
                openButtonEnabled = value;
                OnPropertyChanged(nameof(OpenButtonEnabled));
            }
        }

        /// <summary>
        /// For example, a source of C:\docs\report.pdf.x gives "report.pdf.x - daltaria -
        /// deszyfrowanie"; a path ending in a separator yields an empty file name.
        /// </summary>
        public string Title => Path.GetFileName(sourcePath) + " - daltaria - deszyfrowanie";

        public DecryptWindowModel(string path, bool directoryDecryption)
        {
            sourcePath = path;
            DirectoryDecryption = directoryDecryption;
            UserButtonVisible = true;
            // Only this command is created here; the window assigns every other command after
            // construction.
            OpenButtonCommand = new RelayCommandAsync(Open);
        }

        /// <summary>
        /// Runs as async void from a window command, so every failure is caught here and reported
        /// through ErrorMessage. LockInterface is cleared in the finally block on every path,
        /// including the early returns.
        /// </summary>
        public async void Submit(SecureString password)
        {
            try
            {
                LockInterface = true;
                ErrorMessage = null;

                // A failed permission check returns before the password is stored or any output is
                // created.
                if (!Permissions.CheckPermission())
                {
                    return;
                }

                // Stored before validation; the decrypt methods later read it back through
                // Password.Secure to unlock the user's private keys.
                Password.Secure = password;

                if (!ValidatePassword())
                {
                    return;
                }

                var success = await DecryptAsync();
                if (!success)
                {
                    return;
                }

                // The setting holds a raw number that is cast to the enum. A value matching none
                // of the three cases falls to default and leaves the window on its current page.
                switch ((PostDecryptionActionEnum)DecryptWindowSettings.Default.PostDecryptionActionEnum)
                {
                    default:
                        break;


                    case PostDecryptionActionEnum.CreateCopy:
                        CurrentPage = DecryptPages.Success;
                        WindowDescription = "rozszyfrowano";
                        break;

                    case PostDecryptionActionEnum.OpenCopy:
                        // Open works on the DecryptPath and metadata that DecryptAsync just set,
                        // and it closes the window itself when it finishes.
                        await Open(null);
                        break;

                    case PostDecryptionActionEnum.Close:
                        CloseButtonCommand.Execute(null);
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                LockInterface = false;
            }
        }
        /// <summary>
        /// Performs the same checks as Submit, but keeps the encrypted source and then launches a
        /// fresh instance of the application to open the decrypted copy.
        /// </summary>
        public async void DecryptToShare(SecureString password)
        {
            try
            {
                LockInterface = true;
                ErrorMessage = null;

                if (!Permissions.CheckPermission())
                {
                    return;
                }

                Password.Secure = password;

                if (!ValidatePassword())
                {
                    return;
                }

                bool leaveEncryptedFile = DecryptWindowSettings.Default.LeaveEncryptedFile;
                // LeaveEncryptedFile is forced on only for the duration of this decryption and is
                // restored in the finally block, even if DecryptAsync throws. Only the file paths
                // read this flag; directory decryption reads LeaveEncryptedDirectory, which stays
                // untouched here.
                DecryptWindowSettings.Default.LeaveEncryptedFile = true;
                bool success;
                try
                {
                    success = await DecryptAsync();
                }
                finally
                {
                    DecryptWindowSettings.Default.LeaveEncryptedFile = leaveEncryptedFile;
                }
                if (!success)
                {
                    return;
                }

                // Starts the entry executable again with arguments such as --open
                // "C:\docs\report.pdf", using the final DecryptPath, and then closes this dialog.
                var processInfo = new ProcessStartInfo(
                    Assembly.GetEntryAssembly().Location,
                    $"--open \"{ DecryptPath }\""
                );

                Process.Start(processInfo);

                CloseButtonCommand.Execute(null);
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
            }
            finally
            {
                LockInterface = false;
            }
        }
        /// <summary>
        /// Hands the decrypted output to RuntimeEncryptionContext on a pool thread. A file path
        /// ending in ".zip" (a case-sensitive match) and any directory decryption go through
        /// ProcessDirectory; other files go through ProcessFile with the stored metadata and an
        /// empty list. Any exception that the inner handlers do not catch escapes after the finally
        /// block, so the close at the end is skipped.
        /// </summary>
        async Task Open(object parameter)
        {
            try
            {
                LockInterface = true;

                var runtimeEncryptionContext = new RuntimeEncryptionContext();

                // 0 means no notice is shown; 1 to 3 record which of the three caught exception
                // types occurred and select the matching message box below.
                int pathError = 0;
                object error = null;
                try
                {
                    if (!directoryDecryption)
                    {
                        if (DecryptPath.EndsWith(".zip"))
                        {
                            await Task.Run(() => { runtimeEncryptionContext.ProcessDirectory(DecryptPath); });
                        }
                        else
                        {
                            await Task.Run(() => { runtimeEncryptionContext.ProcessFile(DecryptPath, metadata, new System.Collections.Generic.List<string>()); });
                        }
                    }
                    else
                    {
                        await Task.Run(() => { runtimeEncryptionContext.ProcessDirectory(DecryptPath); });
                    }
                }
                catch (UserAbortAwaitException) { }
                catch (DefaultApplicationClosureAwaitException ex)
                {
                    pathError = 1;
                    error = ex;
                }
                catch (FileEncryptException ex)
                {
                    pathError = 2;
                    error = ex;
                }
                catch (FileDeleteException ex)
                {
                    pathError = 3;
                    error = ex;
                }

                switch (pathError)
                {
                    case 1:
                        // Each box is shown on a pool thread and awaited, so the UI dispatcher
                        // keeps running while the notice is open, and the close at the end waits
                        // until the user dismisses it.
                        var result = await Task.Run(
                            () => System.Windows.Forms.MessageBox.Show(
                                @"Aplikacja Daltaria nie może czekać na zakończenie pracy programu domyślnego. " +
                                @"Nie zapomnij zaszyfrować pliku ręcznie.",
                                "Powiadomienie - daltaria",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.None,
                                MessageBoxDefaultButton.Button1,
                                TopMostOption
                            )
                        );
                        break;

                    case 2:
                        result = await Task.Run(
                            () => System.Windows.Forms.MessageBox.Show(
                                @"Nie udało się zaszyfrować pliku automatycznie. Nie zapomnij zaszyfrować pliku ręcznie.",
                                "Powiadomienie - daltaria",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.None,
                                MessageBoxDefaultButton.Button1,
                                TopMostOption
                            )
                        );
                        break;

                    case 3:
                        result = await Task.Run(
                            () => System.Windows.Forms.MessageBox.Show(
                                @"Udało się zaszyfrować automatycznie plik, ale nie mogliśmy usunąć pliku źródłowego. " +
                                @"Usuń go ręczenie.",
                                "Powiadomienie - daltaria",
                                MessageBoxButtons.OK,
                                MessageBoxIcon.None,
                                MessageBoxDefaultButton.Button1,
                                TopMostOption
                            )
                        );
                        break;
                }
            }
            finally
            {
                LockInterface = false;
            }

            // Reached after a normal run and after any of the handled exceptions, so the window
            // closes once any notice is dismissed.
            CloseButtonCommand.Execute(null);
        }

        /// <summary>
        /// Returns (false, empty) only when the user cancels the folder prompt, and (true, path)
        /// otherwise. The prompt appears only when the source path contains the
        /// LocalApplicationData folder path as a case-sensitive substring, and it starts in the
        /// Personal folder.
        /// </summary>
        Tuple<bool, string> PrepareOutputPath()
        {
            var chosenDirectory = string.Empty;
            if (sourcePath.Contains(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData)))
            {
                chosenDirectory = DirectoryPromptService.Prompt(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal)
                );

                if (string.IsNullOrEmpty(chosenDirectory))
                {
                    return new Tuple<bool, string>(false, string.Empty);
                }
            }

            var outputPath = string.Empty;
            if (!directoryDecryption)
            {
                if (string.IsNullOrEmpty(chosenDirectory))
                {
                    // With no folder chosen, a file is written to a unique temporary name beside
                    // the source.
                    outputPath = FilesystemUtilities.GenerateUniqueTemporalPathToSameDirectory(sourcePath);
                }
                else
                {
                    // The random name is only temporary; the decrypt methods later rename the
                    // output to the original file name.
                    outputPath = FilesystemUtilities.PrepareUniqueFilenameRegex(
                            chosenDirectory + FilesystemUtilities.GetRandomFileName()
                        );
                }
            }
            else
            {
                if (string.IsNullOrEmpty(chosenDirectory))
                {
                    // When the encrypted directory is not kept, the output is the source directory
                    // itself rather than a unique sibling copy.
                    outputPath = DecryptWindowSettings.Default.LeaveEncryptedDirectory
                        ? FilesystemUtilities.PrepareUniqueDirectoryNameRegex(sourcePath)
                        : sourcePath;
                }
                else
                {
                    // The source folder's name is kept under the chosen folder, made unique, and
                    // ends with a separator. For example, source C:\x\Photos and chosen D:\Out
                    // give D:\Out\Photos (or a unique variant) followed by \.
                    outputPath =
                        FilesystemUtilities.PrepareUniqueDirectoryNameRegex(
                            chosenDirectory + @"\" + Path.GetFileName(sourcePath)
                        )
                        + @"\";
                }
            }

            return new Tuple<bool, string>(true, outputPath);
        }

        /// <summary>
        /// Sets DecryptPath before any decryption so the error handlers and Open can use it. For a
        /// file, it rejects an output inside a synchronized directory and then picks the decryptor
        /// by the source header; a directory skips both checks.
        /// </summary>
        async Task<bool> DecryptAsync()
        {
            var path = PrepareOutputPath();
            if (!path.Item1)
            {
                return false;
            }

            DecryptPath = path.Item2;

            if (!directoryDecryption)
            {
                // The check applies to the output location, so a source inside a synchronized
                // folder can still be decrypted to an output elsewhere.
                if (SynchronizedDirectoryService.IsInSynchronizedDirectory(DecryptPath))
                {
                    ErrorMessage = "Nie można rozszyfrować pliku do wybranej lokacji.";
                    return false;
                }

                // if it is file
                var headerVersion = HeaderChecker.CheckFileHeader(sourcePath);
                switch (headerVersion)
                {
                    case HeaderVersion.INVALID:
                        ErrorMessage = "Niepoprawny format pliku.";
                        return false;

                    case HeaderVersion.SPCF:
                        return await DecryptOldFileAsync(sourcePath, DecryptPath);

                    case HeaderVersion.SPCX:
                        return await DecryptFileAsync(sourcePath, DecryptPath);

                    // Any header value other than the three handled ones fails with no message.
                    default:
                        return false;
                }
            }
            else
            {
                return await DecryptDirectoryAsync(sourcePath, DecryptPath);
            }
        }

        /// <summary>
        /// Starts the progress thread first, so it can wait for the decryptor to publish its
        /// totals. The output is created and hidden, filled under its temporary name, renamed to a
        /// unique form of the name stored in the metadata, then shown. The source is deleted only
        /// when LeaveEncryptedFile is off, and a failed delete produces just a warning.
        /// </summary>
        async Task<bool> DecryptFileAsync(string inputFilePath, string outputFilePath)
        {
            var progress = new Thread(UpdateProgressBarFile);
            progress.Start();
            try
            {
                FilesystemUtilities.CreateFile(outputFilePath);

                // hide file before first put data inside the file
                FilesystemUtilities.HideFile(outputFilePath);

                FilesystemUtilities.DisableReadOnlyOnFile(inputFilePath);

                // The result is kept in the field for the rename below, for ProcessMetadata and
                // for a later Open.
                metadata = await Task.Run(() =>
                    FileDecryptor.DecryptFile(
                        inputFilePath, 
                        outputFilePath,
                        CryptoUtilities.TransformUserIDToHashInKeysList(UserKeys.PrivateKeys(Password.Secure))
                    )
                );

                var filename = FilesystemUtilities.PrepareUniqueFilenameRegex(
                    FilesystemUtilities.GetOriginalFilename(outputFilePath, metadata.FileName)
                );

                File.Move(outputFilePath, filename);
                FilesystemUtilities.ShowFile(filename);
                // From here on the general handler's delete of DecryptPath targets the renamed
                // file.
                DecryptPath = filename;

                ProcessMetadata.ProcessMetadataDecryptFile(metadata, DecryptPath);
              
                if (!DecryptWindowSettings.Default.LeaveEncryptedFile)
                {
                    try
                    {
                        File.Delete(inputFilePath);
                    }
                    catch
                    {
                        WarningMessage = "Nie mogliśmy usunąć rozszyforwanego pliku z twojego komputera.";
                    }
                }
            }
            catch (AccessDeniedException)
            {
                ErrorMessage = "Brak dostępu do pliku.";

                File.Delete(outputFilePath);

                return false;
            }
            catch(AuthenticationException)
            {
                ErrorMessage = "Plik jest uszkodzony.";
                File.Delete(outputFilePath);

                return false;
            }
            catch(InvalidFileVersionException)
            {
                ErrorMessage = "Nie obsługiwana wersja pliku. Zaktualizuj oprogramowanie.";
                File.Delete(outputFilePath);

                return false;
            }
            catch(ViolatedFileHeaderException)
            {
                ErrorMessage = "Aplikacja nie może rozpoznać pliku.";
                File.Delete(outputFilePath);

                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message;
                Log.File(ex.StackTrace);

                // DecryptPath is the output, or its new name once the rename is done.
                File.Delete(DecryptPath);
                return false;
            }
            finally
            {
                // If the work ended before the count reached the total, the polling thread is
                // stopped here; the reset then clears the shared status objects for the next run.
                if (progress.IsAlive)
                {
                    progress.Abort();
                }

                ResetProgressBar();
            }
            return true;
        }

        /// <summary>
        /// Handles the older SPCF format. It uses no progress thread and marks the busy state with
        /// IsProcessing instead, and it passes the decryptor only the second item of each private
        /// key tuple. The decryptor returns the original extension rather than metadata, so the
        /// name comes from the encrypted file's own name.
        /// </summary>
        async Task<bool> DecryptOldFileAsync(string inputFilePath, string outputFilePath)
        {
            try
            {
                IsProcessing = true;
                FilesystemUtilities.CreateFile(outputFilePath);

                // hide file before first put data inside the file
                FilesystemUtilities.HideFile(outputFilePath);

                FilesystemUtilities.DisableReadOnlyOnFile(inputFilePath);

                var originalExtension = await Task.Run(() =>
                    OldFileDecryptor.DecryptFile(
                        inputFilePath, 
                        outputFilePath,
                        UserKeys.PrivateKeys(Password.Secure).Select(key => key.Item2).ToList()
                    )
                );

                // The base is the encrypted file's name without its last extension; for example,
                // report.enc gives report.
                var filename = FilesystemUtilities.GetOriginalFilename(
                                outputFilePath, 
                                Path.GetFileNameWithoutExtension(inputFilePath)
                            );

                // The stored extension is appended unless it is empty or already present, ignoring
                // case. For example, with ".pdf", "a" becomes "a.pdf" and "a.PDF" stays as it is.
                // The full name is then made unique.
                DecryptPath = FilesystemUtilities.PrepareUniqueFilenameRegex(string.IsNullOrEmpty(originalExtension)
                    || Path.GetExtension(filename).Equals(originalExtension, StringComparison.OrdinalIgnoreCase)
                    ? filename : filename + originalExtension);

                File.Move(outputFilePath, DecryptPath);
                FilesystemUtilities.ShowFile(DecryptPath);

                if (!DecryptWindowSettings.Default.LeaveEncryptedFile)
                {
                    try
                    {
                        File.Delete(inputFilePath);
                    }
                    catch
                    {
                        WarningMessage = "Nie udało się usunąć zaszyfrowanego pliku automatycznie.";
                    }
                }   
            }
            catch(OldFileDecryptException ex)
            {
                // Both handlers delete the output at its temporary name, report the message and
                // return false.
                File.Delete(outputFilePath);
                ErrorMessage = ex.Message;
                IsProcessing = false;
                return false;
            }
            catch (Exception ex)
            {
                File.Delete(outputFilePath);
                ErrorMessage = ex.Message;
                IsProcessing = false;
                return false;
            }
            finally
            {
                IsProcessing = false;
            }
            return true;
        }
        /// <summary>
        /// Creates the output folder, which does nothing if it already exists, as when decrypting
        /// in place. It runs the directory service on a pool thread and asks it to delete the
        /// sources whenever LeaveEncryptedDirectory is off. On failure, nothing is deleted here.
        /// </summary>
        async Task<bool> DecryptDirectoryAsync(string inputFilePath, string outputFilePath)
        {
            var progress = new Thread(UpdateProgressBarDirectory);
            progress.Start();
            try
            {
                Directory.CreateDirectory(outputFilePath);

                await Task.Run(() => DirectoryDecryptionService.Decrypt(
                    inputFilePath, 
                    outputFilePath,
                    CryptoUtilities.TransformUserIDToHashInKeysList(UserKeys.PrivateKeys(Password.Secure)), 
                    !DecryptWindowSettings.Default.LeaveEncryptedDirectory
                    )
                );

                DecryptPath = outputFilePath;

                // Partial success still returns true; for example, 10 steps to complete with 8
                // truly completed produces the warning "8 of 10 files".
                if (ProgressStatus.StepsToComplete != ProgressStatus.TrueStepsCompleted)
                {
                    WarningMessage = $"Rozszyfrowano jedynie: { ProgressStatus.TrueStepsCompleted } spośród " +
                        $"{ ProgressStatus.StepsToComplete } wszystkich plików.";
                }
            }
            catch(NoDirectoryContentException)
            {
                // This case fails with its own message instead of the exception text.
                ErrorMessage = "W katalogu nie ma plików do odszyfrowania.";
                return false;
            }
            catch(Exception ex)
            {
                ErrorMessage = ex.Message;
                return false;
            }
            finally 
            { 
                if (progress.IsAlive)
                {
                    progress.Abort();
                }

                ResetProgressBar();
            }
            return true;
        }

        /// <summary>
        /// Restores the initial progress bar values.
        /// </summary>
        void ResetProgressBar()
        {
            DecryptionBarVisible = false;
            DecryptionBarStepsDone = 0;
            // Both shared status objects are reset whichever mode ran.
            DecryptionProgressStatus.Reset();
            ProgressStatus.Reset();
        }

        /// <summary>
        /// Should be only used inside delegate to method.
        /// </summary>
        void UpdateProgressBarFile()
        {
            // Polls every 100 ms until the decryptor reports that its totals are ready, then sets
            // the bar's maximum and shows the bar on the UI thread.
            while (!DecryptionProgressStatus.CanUseFields)
            {
                Thread.Sleep(100);
            }

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                DecryptionBarSteps = DecryptionProgressStatus.StepsToComplete;
                DecryptionBarVisible = true;
            }));

            // Every 200 ms, pushes the decryptor's completed count to the UI only when it differs
            // from the displayed one. The loop ends once the displayed count reaches the total;
            // otherwise it runs until DecryptFileAsync stops the thread in its finally block.
            while (DecryptionBarStepsDone < DecryptionBarSteps)
            {
                if (decryptionBarStepsDone != DecryptionProgressStatus.StepsCompleted)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        DecryptionBarStepsDone = DecryptionProgressStatus.StepsCompleted;
                    }));
                }

                Thread.Sleep(200);
            }
        }
        /// <summary>
        /// Uses the same polling as UpdateProgressBarFile, but reads ProgressStatus, which
        /// directory decryption fills, and is stopped by the finally block in
        /// DecryptDirectoryAsync.
        /// </summary>
        void UpdateProgressBarDirectory()
        {
            while (!ProgressStatus.CanUseFields)
            {
                Thread.Sleep(100);
            }

            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
            {
                DecryptionBarSteps = ProgressStatus.StepsToComplete;
                DecryptionBarVisible = true;
            }));

            while (DecryptionBarStepsDone < DecryptionBarSteps)
            {
                if (decryptionBarStepsDone != ProgressStatus.StepsCompleted)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Background, new Action(() =>
                    {
                        DecryptionBarStepsDone = ProgressStatus.StepsCompleted;
                    }));
                }

                Thread.Sleep(200);
            }
        }
    }
}
