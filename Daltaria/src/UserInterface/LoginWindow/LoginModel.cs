/*
 * Backs the login dialog. It tracks the login mode (whose setter also sets the alert text) and the
 * email and password validity flags that the view binds. On a successful login, LoginButtonAsync
 * stores the user, auth token, keys, local password hash and config, then closes the window with a
 * true dialog result. Failures keep the dialog open and set ErrorMessage.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using API.Endpoints;
using Services.Password;
using Daltaria.Common;
using Daltaria.User.Account;

namespace Daltaria.UserInterface.LoginWindow
{
	public class LoginModel : BaseModel
	{
		readonly Window _window;
		private LoginModeEnum _loginMode;
		public LoginModeEnum LoginMode
		{
			get
			{
				return _loginMode;
			}
			set
			{
				_loginMode = value;
				OnPropertyChanged(nameof(LoginMode));
				// Every mode change replaces the alert text, for example ReAuth shows the re-login
				// notice and Standard clears it.
				MessageAlert = GetMessageForMode(_loginMode);
			}
		}
		private string _messageAlert;
		public string MessageAlert
		{
			get { return _messageAlert; }
			set
			{
				_messageAlert = value;
				OnPropertyChanged(nameof(MessageAlert));
			}
		}
		private string _email;
		public string Email
		{
			get
			{
				return _email;
			}
			set
			{
				_email = value;
				OnPropertyChanged(nameof(Email));
				// EmailValid is derived from Email, so its change is announced here; a null or
				// empty email makes it false.
				OnPropertyChanged(nameof(EmailValid));
			}
		}
		private bool _emailReadOnly = false;
		public bool EmailReadOnly
		{
			get
			{
				return _emailReadOnly;
			}
			set
			{
				_emailReadOnly = value;
				OnPropertyChanged(nameof(EmailReadOnly));
			}
		}
		public bool EmailValid => !string.IsNullOrEmpty(Email);
		private bool _passwordValid = false;
		public bool PasswordValid
		{
			get
			{
				return _passwordValid;
			}
			set
			{
				_passwordValid = value;
				OnPropertyChanged(nameof(PasswordValid));
			}
		}
		public string InstallAuthToken { get; set; }
		public ICommand LoginCommandAsync { get; set; }
		public LoginModel(Window window, LoginModeEnum loginMode)
		{
			this._window = window;
			LoginMode = loginMode;
			// Email is prefilled from the stored user. For AdminUpdate and ReAuth it is made
			// read-only, so the login is for the same account.
			Email = CurrentUser.Email;
			LoginCommandAsync = new RelayCommandAsync(LoginButtonAsync);
			if (loginMode == LoginModeEnum.AdminUpdate || loginMode == LoginModeEnum.ReAuth)
			{
				EmailReadOnly = true;
				UserButtonVisible = true;
			}
		}
		public async Task LoginButtonAsync(object parameter)
		{
			// The command parameter must be the PasswordBox; this cast runs before the try, so a
			// wrong type never becomes ErrorMessage.
			var passwordBox = (PasswordBox)parameter;
			IsProcessing = true;
			try
			{
				var password = passwordBox.Password;
				// Only the hash from PasswordService, built from the email and password, is sent,
				// together with the machine name.
				var hashedPassword = PasswordService.HashForLogin(Email, password);
				var loginResponse = await AuthenticationEndpoint.PostAsync(Email, hashedPassword, Environment.MachineName);
				// A rejected login keeps the dialog open with the server's error; the finally
				// still clears IsProcessing.
				if (!loginResponse.Success)
				{
					ErrorMessage = loginResponse.Error;
					return;
				}
				InstallAuthToken = loginResponse.InstallAuthToken;
				CurrentUser.Email = Email;  //Od razu powinno byc zmienione juz do zapamieytania na jaki ma user email logowac w aplikacji.
				CurrentUser.AuthToken = loginResponse.UserAuthToken; //Do requestow do API.
				CurrentUser.Assign(loginResponse.User, loginResponse.Company);
				CurrentUser.Save();

				//Przetworzenie kluczy.
				var userKeys = new UserKeys();
				userKeys.Assign(loginResponse.Keys);
				// The plaintext password is also kept locally as a hash, so later checks such as
				// ValidateLocalPassword in the integrity window can verify it.
				PasswordService.SetHashForLocalPassword(password); //Ustawienie hasła lokalnie dla kluczy.
				userKeys.Save();

				Config.Save();
				//To jest ok i moge wracać do logowania i finalizować prace na koncie w aplikacji.
				_window.DialogResult = true;
				_window.Close();
			}
			catch (Exception ex)
			{
				ErrorMessage = $"Wystąpił nieoczekiwany błąd: {ex.Message}";
			}
			finally
			{
				IsProcessing = false;
			}
		}
		public string GetMessageForMode(LoginModeEnum loginMode)
		{
			switch (loginMode)
			{
				case LoginModeEnum.Standard:
					{
						return string.Empty;
					}
				case LoginModeEnum.AdminUpdate:
					{
						return $"Zostałeś Administratorem firmy. Konieczne jest ponowne zalogowanie, aby wygenerować klucze szyfrujące.";
					}
				case LoginModeEnum.ReAuth:
					{
						return $"Wymagane jest ponowne zalogowanie do aplikacji.";
					}
				default:
					return string.Empty;
			}
		}
		public static void Logout()
		{
			// No is the default button, and only Yes clears the settings and shuts the application
			// down.
			var result = MessageBox.Show($"Czy na pewno chcesz się wylogować?\n\nWszystkie Twoje ustawienia zostaną wyczyszczone.", "Wylogować?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
			if (result == MessageBoxResult.Yes)
			{
				Application.CleanSettings();
				StartupModel.ShutdownApplication();
			}
		}
	}
}
