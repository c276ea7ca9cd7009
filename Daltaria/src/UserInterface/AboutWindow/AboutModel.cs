/*
 * Backs the about window with a version label and three button commands, each bound in the
 * constructor to a handler that passes a fixed web or mailto target to Process.Start, which opens
 * it with the system's default handler.
 */
using Daltaria.Common;
using System.Diagnostics;
using System.Windows.Input;

namespace Daltaria.UserInterface.AboutWindow
{
    public class AboutModel : BaseModel
    {
        /// <summary>
        /// Recomputed on every read from Application.Version with a fixed label prefix; no change
        /// notification is raised.
        /// </summary>
        public string Version { get { return $"Wersja: {Application.Version}"; } }

        public ICommand ShowWebsiteButtonCommand { get; set; }

        public ICommand ShowPanelButtonCommand { get; set; }

        public ICommand MailButtonCommand { get; set; }


        public AboutModel()
        {
            ShowWebsiteButtonCommand = new RelayCommand(ShowWebsite);
            ShowPanelButtonCommand = new RelayCommand(ShowPanel);
            MailButtonCommand = new RelayCommand(Mailto);
        }

        private void ShowWebsite(object obj)
        {
            Process.Start("https://www.vendor.example");
        }
        private void ShowPanel(object obj)
        {
            Process.Start("https://app.vendor.example/account/dashboard");
        }
        private void Mailto(object obj)
        {
            Process.Start("mailto:contact@vendor.example");
        }
    }
}
