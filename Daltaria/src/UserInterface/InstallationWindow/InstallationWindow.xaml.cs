/*
 * Opens the login dialog, then runs key installation in a window that shows progress, and returns
 * whether both steps succeeded.
 */
namespace Daltaria.UserInterface.InstallationWindow
{
    using LoginWindow;
    using System.Threading.Tasks;
    using System.Windows;

    public partial class InstallationWindow : Window
    {
        public InstallationWindowModel Model = new InstallationWindowModel();

        public InstallationWindow()
        {
            InitializeComponent();
            // Bindings in the window read the public Model, so the caller can fill it before
            // showing the window.
            DataContext = Model;
        }

        public static async Task<bool> OpenAsync(LoginModeEnum loginMode = LoginModeEnum.Standard)
        {
            Log.File("before new LoginWindow()");
            LoginWindow loginWindow = new LoginWindow(loginMode);
            Log.File("before loginWindow.ShowDialog()");
            bool? loginResult = loginWindow.ShowDialog();
            // Only an explicit false from the dialog cancels; a null result goes on to
            // installation.
            if (loginResult.HasValue && !loginResult.Value)
            {
                return false;
            }
            InstallationWindow instWindow = new InstallationWindow();
            // The password and installation token are copied from the closed login window before
            // installing, since InstallAsync needs them.
            instWindow.Model.Keys.Password = loginWindow._passwordBox.SecurePassword;
            instWindow.Model.AuthToken = loginWindow.Model.InstallAuthToken;
            // Shown non-modally so ActionDescription updates stay visible while InstallAsync is
            // awaited.
            instWindow.Show();
            bool installed = await instWindow.Model.InstallAsync();
            if (!installed)
            {
                // Shows the model's error text followed by a request to try again, then closes the
                // window.
                MessageBox.Show($"{instWindow.Model.ErrorMessage}\n\nSpróbuj ponownie.");
                instWindow.Close();
                return false;
            }
            instWindow.Close();
            return true;
        }
    }
}
