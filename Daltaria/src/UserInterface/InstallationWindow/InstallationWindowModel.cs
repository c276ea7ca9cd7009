/*
 * Installs the signed-in user's keys. Missing keys are generated, uploaded with AuthToken and then
 * saved locally, and company users also fetch their colleagues' keys. ActionDescription carries
 * the status text shown in the installation window during each step, and ErrorMessage carries the
 * upload error. The caller must set Keys.Password and AuthToken before calling InstallAsync.
 */
namespace Daltaria.UserInterface.InstallationWindow
{
    using API.Responses;
    using EncryptWindow;
    using LoginWindow;
    using System;
    using System.Runtime.CompilerServices;
    using System.Threading.Tasks;
    using Daltaria.User.Account;

    public class InstallationWindowModel : BaseModel
    {
        private string actionDescription;
        public string ActionDescription
        {
            get
            {
                return actionDescription;
            }
            set
            {
                actionDescription = value;
                // Uses OnPropertyChanged with an explicit name, which behaves like
                // RaisePropertyChanged.
                OnPropertyChanged("ActionDescription");
            }
        }

        public UserKeys Keys { get; set; } = new UserKeys();

        public string AuthToken { get; set; }

        public async Task<bool> InstallAsync()
        {
            Log.File("Install.InstallAsync");
            // Short-circuit: key generation runs only when some key is missing. If Keys.HasAll is
            // true, installation goes straight to the company step.
            if (!Keys.HasAll && !await GenerateKeysAsync())
            {
                Log.File("Install.InstallAsync done (fail GenerateKeysAsync)");
                return false;
            }
            // Runs for any company user, whether or not keys were generated in this call.
            if (CurrentUser.HasCompany)
            {
                ActionDescription = "Pobieramy klucze użytkowników";
                await LocalStorage.UpdateCompanyKeys();
            }
            Log.File("Install.InstallAsync done (success)");
            return true;
        }

        /// <summary>
        /// Order matters: keys are saved locally only after the server accepted the upload, so a
        /// failed upload returns false before Save is called.
        /// </summary>
        private async Task<bool> GenerateKeysAsync()
        {
            await GenerateKeys();
            if (!await UploadKeys())
            {
                return false;
            }
            SaveKeys();
            return true;
        }

        private void SaveKeys()
        {
            ActionDescription = "Zapisujemy Twoje klucze";
            Keys.Save();
        }

        private async Task GenerateKeys()
        {
            ActionDescription = "Generujemy klucze zabezpieczające";
            // Each key is generated only if absent, so rerunning after a failed upload keeps any
            // key already made.
            if (!Keys.Personal.Exists)
            {
                Log.File("Install: Keys.Personal.GenerateAsync");
                await Keys.Personal.GenerateAsync();
            }
            // Company keys are generated only for admins who do not have one yet.
            if (CurrentUser.IsAdmin && !Keys.Company.Exists)
            {
                Log.File("Install: Keys.Company.GenerateAsync");
                await Keys.Company.GenerateAsync();
            }
        }

        private async Task<bool> UploadKeys()
        {
            ActionDescription = "Synchronizujemy klucze z serwerem";
            APIUploadResponse serverKeyResponse = await Keys.UploadAsync(AuthToken);
            if (!serverKeyResponse.Success)
            {
                // Setting ErrorMessage also logs it through BaseModel; InstallationWindow shows
                // this text when installation fails.
                ErrorMessage = $"Problem przy synchronizowaniu kluczy z serwerem:\n{serverKeyResponse.Error}";
                return false;
            }
            return true;
        }
    }
}
