/*
 * Shows a modal window bound to a CryptPagesModel. Either static entry point loads the input path,
 * turns on file or directory mode and sets the description text. The model's close command closes
 * the window. Once ShowDialog returns, the model's Sender is told through OnExit.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

using Daltaria.UserInterface.EncryptWindow.Models;
using Daltaria.Common;



namespace Daltaria.UserInterface.EncryptWindow
{
    public partial class CryptWindow : Window
    {
        public CryptPagesModel Model = new CryptPagesModel();



        public CryptWindow()
        {
            InitializeComponent();

            DataContext = Model;
            // Exposed as a command on the model so the view can close the window through its
            // binding.
            Model.CloseButtonCommand = new RelayCommand(CloseButton);
        }

        private void CloseButton(object parameter) 
        {
            Close();
        }



        public static void OpenFileEncryption(string path)
        {
            var window = new CryptWindow();
            window.Model.InputPath = path;
            window.Model.FileEncryption = true;
            window.Model.WindowDescriptionText = "szyfrowanie pliku";

            window.ShowDialog();
            // ShowDialog blocks until the window closes, so OnExit runs only after the user is
            // done with it.
            window.Model.Sender.OnExit();
        }

        public static void OpenDirectoryEncryption(string path)
        {
            var window = new CryptWindow();
            window.Model.InputPath = path;
            window.Model.DirectoryEncryption = true;
            window.Model.WindowDescriptionText = "szyfrowanie katalogu";

            window.ShowDialog();
            window.Model.Sender.OnExit();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Process.Start("https://app.vendor.example/p24/payment");
        }
    }
}
