/*
 * View model for password entry: it checks the typed password with PasswordService and, on
 * success, remembers it locally through LocalPassword for the span chosen in PasswordRemember.
 */
using System.Security;
using System.Security.Cryptography;
using NortaRia;
using Daltaria.Common;
using System.Windows;
using System.Web;
using API;
using Services.Password;

namespace Daltaria
{
    public class PasswordModel : UserInterface.BaseModel
    {
        private PasswordRememberOptions passwordRemember;
        /// <summary>
        /// Set once in the constructor: true when a still-valid remembered password existed when
        /// the model was created.
        /// </summary>
        private bool IsPasswordLoaded = false;

        public PasswordBase Password { get; set; }
        public PasswordRememberOptions PasswordRemember
        {
            get { return passwordRemember; }
            set
            {
                // Notifies only on an actual change of the option.
                if (passwordRemember != value)
                {
                    passwordRemember = value;
                    RaisePropertyChanged(nameof(PasswordRemember));
                }
            }
        }
        public bool HasPassword => Password.Secure.Length > 0;

        public PasswordModel()
        {
            UserButtonVisible = true;

            Password = new PasswordBase();
            // Starts from the stored option, or Dont when nothing is stored.
            PasswordRemember = LocalPassword.LoadPasswordRememberOption();
            IsPasswordLoaded = LocalPassword.Has();
        }

        protected bool IsPasswordValid()
        {
            if (PasswordService.ValidateLocalPassword(Password.Plain) == false)
            {
                ErrorMessage = "Podano niepoprawne hasło.";
                return false;
            }

            return true;
        }

        protected void RememberPassword()
        {
            // A password remembered earlier is not saved again, so its expiry and option stay as
            // they were.
            if (IsPasswordLoaded)
                return;

            LocalPassword.Save(Password.Secure, PasswordRemember);
        }

        public bool ValidatePassword()
        {
            if (!IsPasswordValid())
                return false;

            // Only a password that passed validation gets remembered.
            RememberPassword();
            return true;
        }
    }
}
