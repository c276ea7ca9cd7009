/*
 * View-model base for the application's windows. It exposes bindable state such as error and
 * warning messages, the processing flag, user and company labels, offline status and debug
 * visibility, plus commands wired to handlers that open windows, menus and web pages or log out.
 * Settable properties raise change notifications through BaseNotifyClass, including the computed
 * properties that depend on them. Read-only properties read CurrentUser, Config or
 * ConnectionStatus on every get; IsOffline is refreshed by OnOfflineChanged when ConnectionStatus
 * reports a change.
 */
namespace Daltaria.UserInterface
{
    using API.Connection;
    using AboutWindow;
    using Common;
    using FileDiaryWindow;
    using LoginWindow;
    using SettingsWindow;
    using Daltaria.User.Account;
    using System;
    using System.Diagnostics;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;
    using UpdateWindow;

    public class BaseModel : BaseNotifyClass
    {
        private bool canSendFile = true;

        private string errorMessage;

        private string warningMessage;

        private bool isProcessing;

        private bool debugElementsVisible;

        private bool offlineRefreshing;

        public bool CanSendFile
        {
            get
            {
                return canSendFile;
            }
            set
            {
                canSendFile = value;
                RaisePropertyChanged("CanSendFile");
            }
        }

        public string ErrorMessage
        {
            get
            {
                return errorMessage;
            }
            set
            {
                errorMessage = value;
                // Only non-empty messages are logged; setting null or an empty string clears the
                // message and notifies without writing to the log.
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    Log.File("ErrorMessage: {0}", errorMessage);
                }
                RaisePropertyChanged("ErrorMessage");
            }
        }

        public string WarningMessage
        {
            get
            {
                return warningMessage;
            }
            set
            {
                warningMessage = value;
                if (!string.IsNullOrEmpty(warningMessage))
                {
                    Log.File("WarningMessage: {0}", warningMessage);
                }
                RaisePropertyChanged("WarningMessage");
            }
        }

        /// <summary>
        /// Read from Config on every get; nothing in this class raises a notification for it.
        /// </summary>
        public bool NeedUpdate
        {
            get
            {
                return Config.Property.NeedUpdate;
            }
        }

        public bool IsProcessing
        {
            get
            {
                return isProcessing;
            }
            set
            {
                isProcessing = value;
                RaisePropertyChanged("IsProcessing");
                // CanSubmit is computed from IsProcessing and has no setter, so its notification
                // must be raised here.
                RaisePropertyChanged("CanSubmit");
            }
        }

        public bool CanSubmit
        {
            get
            {
                return !IsProcessing;
            }
        }

        public string UserName
        {
            get
            {
                return CurrentUser.Name;
            }
        }

        public string UserEmail
        {
            get
            {
                return CurrentUser.Email;
            }
        }

        public string CompanyName
        {
            get
            {
                if (!CurrentUser.HasCompany)
                {
                    // An empty string lets a bound label show nothing for users without a company.
                    return string.Empty;
                }
                return "Firma: " + CurrentUser.CompanyName;
            }
        }

        public string CompanySubscriptionType
        {
            get
            {
                // Label text built from the description attached to the subscription type enum
                // value.
                return "Konto: " + EnumHelper.Description(CurrentUser.CompanySubscriptionType);
            }
        }

        public bool IsRecording
        {
            get
            {
                return CurrentUser.IsRecording;
            }
        }

        public bool IsOffline
        {
            get
            {
                return ConnectionStatus.Offline;
            }
        }

        public bool OfflineRefreshing
        {
            get
            {
                return offlineRefreshing;
            }
            set
            {
                offlineRefreshing = value;
                RaisePropertyChanged("OfflineRefreshing");
            }
        }

        /// <summary>
        /// Plain auto-properties raise no notification, so a change made after binding does not
        /// reach the view.
        /// </summary>
        public bool SettingsButtonVisible { get; set; }

        public bool UserButtonVisible { get; set; }

        public ICommand SubmitButtonCommand { get; set; }

        public ICommand ShowButtonMenuCommand { get; set; }

        public ICommand OfflineButtonMenuCommand { get; set; }

        public ICommand SettingsButtonCommand { get; set; }

        public ICommand OpenPanelMenuCommand { get; set; }

        public ICommand OpenFileDiary { get; set; }

        public ICommand LogoutMenuCommand { get; set; }

        public ICommand AboutMenuCommand { get; set; }

        public ICommand UpdateButtonCommand { get; set; }

        public ICommand DebugHideCommand { get; set; }

        public ICommand DocumentationOpenButtonCommand { get; set; }

        public ICommand OpenGuideCommand { get; set; }

        public Visibility DebugVisibility
        {
            get
            {
                // Example: in a release build this is Collapsed even when the flag is true; in a
                // debug or staging build it follows the flag.
                if (debugElementsVisible && (Build.IsDebug || Build.IsStaging))
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public Visibility StagingVisibility
        {
            get
            {
                // Narrower than DebugVisibility: the flag alone is not enough outside staging
                // builds.
                if (debugElementsVisible && Build.IsStaging)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public bool DebugElementsVisible
        {
            get
            {
                return debugElementsVisible;
            }
            set
            {
                debugElementsVisible = value;
                // Both visibilities are computed from the flag, so they are raised by name here
                // instead of the flag's own name.
                RaisePropertyChanged("DebugVisibility");
                RaisePropertyChanged("StagingVisibility");
            }
        }

        public BaseModel()
        {
            SettingsButtonVisible = true;
            UserButtonVisible = false;
            // Debug elements start visible in debug and staging builds; the DebugHide command can
            // turn them off.
            DebugElementsVisible = (Build.IsDebug || Build.IsStaging);
            ShowButtonMenuCommand = new RelayCommand(ShowMenu);
            OfflineButtonMenuCommand = new RelayCommand(OfflineButton);
            SettingsButtonCommand = new RelayCommand(SettingsMenu);
            OpenPanelMenuCommand = new RelayCommand(OpenPanel);
            OpenFileDiary = new RelayCommand(FileDiary);
            LogoutMenuCommand = new RelayCommand(LogoutMenu);
            AboutMenuCommand = new RelayCommand(AboutMenu);
            UpdateButtonCommand = new RelayCommand(UpdateButton);
            DebugHideCommand = new RelayCommand(DebugHide);
            DocumentationOpenButtonCommand = new RelayCommand(OpenDocumentation);
            OpenGuideCommand = new RelayCommand(OpenGuide);

            // Subscribing to the static event lets ConnectionStatus hold a reference to this model
            // for as long as the subscription lasts.
            ConnectionStatus.OfflineChanged += OnOfflineChanged;
        }

        /// <summary>
        /// Sets OfflineRefreshing while the version is posted; finally clears it even when the
        /// request throws. The response is not used here.
        /// </summary>
        private async void OfflineButton(object obj)
        {
            try
            {
                OfflineRefreshing = true;
                await API.Endpoints.UpdateEndpoint.PostAsync(Daltaria.Application.Version);
            }
            finally
            {
                OfflineRefreshing = false;
            }
        }

        /// <summary>
        /// IsOffline has no backing field, so this handler is what makes bindings read the new
        /// ConnectionStatus value.
        /// </summary>
        private void OnOfflineChanged()
        {
            RaisePropertyChanged("IsOffline");
        }

        private void FileDiary(object ob)
        {
            FileDiaryWindow.FileDiaryWindow.Open();
        }

        private void AboutMenu(object obj)
        {
            AboutWindow.AboutWindow.Open();
        }

        /// <summary>
        /// Collapses both debug and staging elements at once because both visibilities depend on
        /// the same flag.
        /// </summary>
        private void DebugHide(object obj)
        {
            DebugElementsVisible = false;
        }

        private async void UpdateButton(object obj)
        {
            await UpdateWindow.UpdateWindow.OpenAsync();
        }

        /// <summary>
        /// Expects the clicked Button as the command parameter; any other parameter is ignored. Its
        /// own ContextMenu is then opened below it.
        /// </summary>
        private void ShowMenu(object parameter)
        {
            if (!(parameter is Button button))
            {
                return;
            }
            button.ContextMenu.Placement = PlacementMode.Bottom;
            button.ContextMenu.PlacementTarget = button;
            button.ContextMenu.IsOpen = true;
        }

        private void SettingsMenu(object parameter)
        {
            SettingsWindow.SettingsWindow.Open();
        }

        private void OpenPanel(object obj)
        {
            // Passes a fixed web address to Process.Start, which hands it to the system's default
            // handler.
            Process.Start("https://app.example/account/dashboard");
        }

        private void OpenDocumentation(object obj)
        {
            Process.Start("https://docs.example/#/");
        }

        private void LogoutMenu(object parameter)
        {
            LoginModel.Logout();
        }

        private void OpenGuide(object obj)
        {
            // Starts a new process from the entry assembly's file, which is the running program's
            // own executable.
            Process.Start(Assembly.GetEntryAssembly().Location);
        }
    }
}
