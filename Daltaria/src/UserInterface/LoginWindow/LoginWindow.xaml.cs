/*
 * Creates the LoginModel for the requested mode, uses it as DataContext, and keeps PasswordValid
 * in step with the password box.
 */
using API.Responses;
using Newtonsoft.Json.Linq;
using MaterialDesignThemes.Wpf;
using Daltaria.User.Account;
using Services.Password;
using Services.Storage;
using Daltaria.User;
using System.Security;
using System.Windows;
using Daltaria.UserInterface.FirstLaunchWindow;

namespace Daltaria.UserInterface.LoginWindow
{
	public sealed partial class LoginWindow : Window
	{
		public LoginModel Model { get; private set; }
		public LoginWindow(LoginModeEnum mode)
		{
			InitializeComponent();
			DataContext = Model = new LoginModel(this, mode);
		}
		public static bool ReAuth()
		{
			var loginWindow = new LoginWindow(LoginModeEnum.ReAuth);
			// ShowDialog returns a nullable bool, so a window closed without DialogResult set to
			// true counts as failed re-authentication.
			return loginWindow.ShowDialog() == true;
		}

        private void _passwordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
			// Any non-empty password counts as valid.
			Model.PasswordValid = (_passwordBox.Password.Length != 0);
		}
    }
}
