/*
 * Hosts the decryption dialog: it builds the view model, binds it as the data context, fills the
 * password box with a locally saved password and gives the model its command handlers. The
 * window-level handlers close, hide or minimize the window, and the two decrypt handlers pass the
 * box's SecurePassword to the model. OpenFile and OpenDirectory each build a window for one mode,
 * set its description and show it modally.
 */
using Daltaria.BackwardCompatibility.Decryption_1._10;
using Daltaria.Common;
using System.Windows;

namespace Daltaria.UserInterface.DecryptWindow
{
    public partial class DecryptWindow
    {
        public DecryptWindowModel Model;

        public DecryptWindow(string path, bool directory_decryption)
        {
            Model = new DecryptWindowModel(path, directory_decryption);
            InitializeComponent();
            DataContext = Model;

            // Loading local saved password
            txtPassword.Password = LocalPassword.Load();

            // These handlers are assigned after construction because only the window can close,
            // hide or minimize itself; the model later calls CloseButtonCommand from Submit,
            // DecryptToShare and Open.
            Model.SubmitButtonCommand = new RelayCommand(Submit);
            Model.CloseButtonCommand = new RelayCommand(CloseButton);
            Model.HideButtonCommand = new RelayCommand(HideCommand);
            Model.MinimizeCommand = new RelayCommand(Minimize);
            Model.DecryptToShareCommand = new RelayCommand(DecryptToShare);
            Model.OpenButtonEnabled = true;
        }

        void Minimize(object parameter)
        {
            WindowState = WindowState.Minimized;
        }

        void CloseButton(object parameter)
        {
            Close();
        }
        void HideCommand(object parameter)
        {
            Hide();
        }

        void Submit(object parameter)
        {
            Model.Submit(txtPassword.SecurePassword);
        }
        void DecryptToShare(object parameter)
        {
            Model.DecryptToShare(txtPassword.SecurePassword);
        }

        public static void OpenFile(string path)
        {
            var file = new DecryptWindow(path, false);
            file.Model.WindowDescription = "deszyfrowanie pliku";
            file.ShowDialog();
        }

        public static void OpenDirectory(string path)
        {
            var directory = new DecryptWindow(path, true);
            directory.Model.WindowDescription = "deszyfrowanie katalogu";
            directory.ShowDialog();
        }
    }
}
