/*
 * Load prepares settings and services. Process first ensures a signed-in user, registers that
 * user's storages, and then opens one window chosen from the arguments. The application shuts down
 * when that window call returns, or earlier if installation is refused.
 */
using System.IO;
using System.Threading.Tasks;
using Daltaria.Service.NoAccountSend;
using Daltaria.Service.PostDecrypt;
using Daltaria.User.Account;
using Daltaria.UserInterface.DecryptWindow;
using Daltaria.UserInterface.EncryptWindow;
using Daltaria.UserInterface.InstallationWindow;
using Daltaria.UserInterface.IntegrityWindow.Windows;
using Daltaria.UserInterface.UpdateWindow;
using Services;
using Services.Storage;
using Services.Synchronization;

namespace Daltaria
{
    /// <summary>
    /// The start of the app: settings and services, then the window for the verb it was started
    /// with (--open, --decrypt, --integrity or a lone path); without one, the guide.
    /// </summary>
    public static class StartupModel
    {
        public static void Load()
        {
            // When the flag is set, prior settings are upgraded, and saving the flag as false
            // makes this block run only once for each settings file.
            if (Config.Property.UpdateSettings)
            {
                Config.Upgrade();
                ServicesSettingsManager.Upgrade();
                Config.Property.UpdateSettings = false;
                Config.Save();
            }
            LocalStorage.Load();
            SynchronizedDirectoryService.Initialize();
            UpdateModel.Initialize();
        }

        /// <summary>
        /// The storages of the signed-in user, whose pending units UnitStorageService.Process
        /// replays at exit.
        /// </summary>
        public static void RegisterStorages()
        {
            ItemStorageService.RegisterItemStorage("dispatch_diary_st", CurrentUser.Id);
            UnitStorageService.RegisterUnitStorage(ProcessMetadata.DecryptConfirmStorage, CurrentUser.Id, UnitStorageService.DecryptConfirmServiceFunctionAsync);
            UnitStorageService.RegisterUnitStorage(SendController.UnitStorage, CurrentUser.Id, SendController.ProcessUnitAsync);
            // Loads or creates the local key in the background; its getter locks, so a later
            // caller waits rather than making a second key.
            Task.Run(() => LocalKeyController.LocalKeyInstance);
        }

        public static async void Process(string[] args)
        {
            // If there is no user id, the installation window opens; when it returns false, the
            // application exits.
            if (string.IsNullOrEmpty(CurrentUser.Id) && !await InstallationWindow.OpenAsync())
            {
                ShutdownApplication();
                return;
            }
            RegisterStorages();

            string verb = args.Length > 1 ? args[0] : null;
            // Examples: with ["--integrity", "a.txt"], the verb is --integrity and the path is
            // a.txt; with ["a.txt"], the verb is null; with no arguments, the path is null.
            // Arguments after the second are ignored.
            string path = args.Length > 1 ? args[1] : args.Length == 1 ? args[0] : null;

            if (path == null)
                new UserInterface.FirstLaunchWindow.FirstLaunchWindow().ShowDialog();
            else if (verb == "--decrypt" || (verb == null && path.EndsWith(NortaRia.Constants.FileExtension)))
            {
                // This branch handles --decrypt, or a lone path ending in the encrypted extension.
                // Any other verb, including --open, falls through to the encryption branches.
                if (Directory.Exists(path)) DecryptWindow.OpenDirectory(path);
                else DecryptWindow.OpenFile(path);
            }
            else if (verb == "--integrity")
                IntegrityWindow.Open(path);
            else if (Directory.Exists(path))
                CryptWindow.OpenDirectoryEncryption(path);
            else
                CryptWindow.OpenFileEncryption(path);

            // Runs after the chosen window call returns, so the process ends once that call
            // completes.
            ShutdownApplication();
        }

        public static void ShutdownApplication()
        {
            System.Windows.Application.Current.Shutdown();
        }
    }
}
