/*
 * Lets the user edit encryption, decryption and synchronization preferences in a modal window that
 * is its own data context. The constructor loads current values from Config.Property,
 * DecryptWindowSettings, SynchronizedDirectoryService and the current account into properties,
 * controls and private toggle caches. Checkbox state lives in those caches: clicking the
 * surrounding field flips a cache, while a click on the checkbox itself is overridden by it. Only
 * SaveSettingsButton_Click writes edits back, apart from the two clear buttons, which act at once;
 * closing any other way drops the edits.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using Enums;

using Daltaria.User;

using Process = System.Diagnostics.Process;

using Daltaria.UserInterface.EncryptWindow.DataTypes;

using Daltaria.UserInterface.DecryptWindow;



using SynchronizedDirectoryService = Services.Synchronization.SynchronizedDirectoryService;



using Environment = System.Environment;



using DirectoryPromptService = Services.DirectoryPromptService;




namespace Daltaria.UserInterface.SettingsWindow
{
    public partial class SettingsWindow : Window
    {
        #region Property change notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling member's name when no argument is given; the
        /// setters here pass nameof explicitly, which yields the same string.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
        #endregion Property change notification



        #region Base Background Color
        /// <summary>
        /// Holds a combo box's background while the pointer is over it so MouseLeave can restore
        /// it; both combo boxes share this one slot, which relies on each enter being followed by
        /// its leave.
        /// </summary>
        private Brush BaseBackgroundColor { get; set; }
        #endregion Base Background Color



        #region Post decryption action
        private PostDecryptionActionEnum _postDecryptionActionEnum;

        /// <summary>
        /// Stored in DecryptWindowSettings as an int; the constructor casts it in and
        /// SaveSettingsButton_Click casts it back.
        /// </summary>
        public PostDecryptionActionEnum PostDecryptionActionEnum 
        {
            get { return _postDecryptionActionEnum; }
            set { _postDecryptionActionEnum = value; OnPropertyChanged(nameof(PostDecryptionActionEnum)); }
        }
        #endregion Post decryption action



        #region Dispatch duration
        private int _selectedDispatchDurationItem;

        /// <summary>
        /// Number of days picked from DispatchDurationItems, written to
        /// Config.Property.SendNoUserDays on save.
        /// </summary>
        public int SelectedDispatchDurationItem 
        {
            get { return _selectedDispatchDurationItem; }
            set { _selectedDispatchDurationItem = value; OnPropertyChanged(nameof(SelectedDispatchDurationItem)); }
        }

        public ObservableCollection<int> DispatchDurationItems { get; set; }
        #endregion Dispatch duration



        #region Synchronization switch
        private bool _synchronizationSettingsEnabled;
        /// <summary>
        /// Setting true reloads the synchronization state from SynchronizedDirectoryService into
        /// both cache and checkbox and shows the panel that matches whether a directory is stored;
        /// setting false forces cache and checkbox off, so a later save disables synchronization,
        /// and leaves path and panels as they were.
        /// </summary>
        public bool SynchronizationSettingsEnabled 
        {
            get { return _synchronizationSettingsEnabled; }
            set 
            {
                _synchronizationSettingsEnabled = value;

                if (value == true)
                {
                    // Cache option
                    EnableSynchronizationToogleCache = SynchronizedDirectoryService.IsSynchronizationEnabled();


                    // Actual option value
                    EnableSynchronization.IsChecked = SynchronizedDirectoryService.IsSynchronizationEnabled();


                    if (SynchronizedDirectoryService.GetSynchronizedDirectoryPath() != null)
                    {
                        // Puts the path both into the property that save and open use and into the
                        // displayed text.
                        SynchronizedDirectoryPath = CurrentSynchronizedDirectoryPath.Text = SynchronizedDirectoryService.GetSynchronizedDirectoryPath();

                        OnNotChoosenDirectoryStackPanel.Visibility = Visibility.Hidden;
                        OnChoosenDirectoryStackPanel.Visibility = Visibility.Visible;
                    }
                    else
                    {
                        // Only the text is cleared; SynchronizedDirectoryPath keeps its value,
                        // which at construction is still null, so save will not enable
                        // synchronization until a directory is chosen.
                        CurrentSynchronizedDirectoryPath.Text = "";

                        OnNotChoosenDirectoryStackPanel.Visibility = Visibility.Visible;
                        OnChoosenDirectoryStackPanel.Visibility = Visibility.Hidden;
                    }
                }
                else
                {
                    // Cache option
                    EnableSynchronizationToogleCache = false;


                    // Actual option value
                    EnableSynchronization.IsChecked = false;
                }

                OnPropertyChanged(nameof(SynchronizationSettingsEnabled));
            }
        }

        public string SynchronizedDirectoryPath { get; set; }
        #endregion Synchronization switch



        #region On Click Toogle Cache
        /// <summary>
        /// Pending checkbox values: save writes these caches, not IsChecked, and each pair of field
        /// and checkbox handlers keeps a checkbox showing its cache.
        /// </summary>
        private bool LeaveEncryptedFileToogleCache { get; set; }
        private bool LeaveEncryptedDirectoryToogleCache { get; set; }

        private bool EnableSynchronizationToogleCache { get; set; }
        private bool CloseAfterDispatchToogleCache { get; set; }
        #endregion On Click Toogle Cache



        public SettingsWindow()
        {
            InitializeComponent();


            // Bindings resolve against this window's own properties, such as DispatchDurationItems
            // and PostDecryptionActionEnum.
            DataContext = this;

            // Each clear button is enabled only when there is something to clear, and is disabled
            // after it runs.
            ClearRememberedPasswordButton.IsEnabled = LocalPassword.Has();
            ClearDefaultShareListButton.IsEnabled = DefaultShareObjectList.Get() != null;

            PostDecryptionActionEnum = (PostDecryptionActionEnum)(DecryptWindowSettings.Default.PostDecryptionActionEnum);

            // Chained assignment gives cache and checkbox the same stored value.
            LeaveEncryptedFile.IsChecked = LeaveEncryptedFileToogleCache = DecryptWindowSettings.Default.LeaveEncryptedFile;
            LeaveEncryptedDirectory.IsChecked = LeaveEncryptedDirectoryToogleCache = DecryptWindowSettings.Default.LeaveEncryptedDirectory;


            // Range(1, 30) yields the day counts 1 through 30.
            DispatchDurationItems = new ObservableCollection<int>(Enumerable.Range(1, 30));
            SelectedDispatchDurationItem = Config.Property.SendNoUserDays;
            CloseAfterDispatch.IsChecked = CloseAfterDispatchToogleCache = Config.Property.CloseCryptAfterSend;

            // Set last, after InitializeComponent, because the setter writes to named controls and
            // to the synchronization cache; a false value forces synchronization off.
            SynchronizationSettingsEnabled = Daltaria.User.Account.CurrentUser.AccountTypePermited;
        }

        /// <summary>
        /// ShowDialog blocks, so the caller continues only after the window closes.
        /// </summary>
        public static void Open() 
        {
            var settingsWindow = new SettingsWindow();

            settingsWindow.ShowDialog();
        }

        /// <summary>
        /// DragMove only works while the left mouse button is down, so this handler has to stay on
        /// a button-press event.
        /// </summary>
        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonClose(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Clicking the field flips the cache and shows the new value.
        /// </summary>
        private void CloseAfterDispatchField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CloseAfterDispatchToogleCache = !CloseAfterDispatchToogleCache;
            CloseAfterDispatch.IsChecked = CloseAfterDispatchToogleCache;
        }

        /// <summary>
        /// A click on the checkbox itself toggles IsChecked; this resets it to the cache, so the
        /// display changes only when the cache does. With the cache true, a toggle to false is
        /// turned back to true.
        /// </summary>
        private void CloseAfterDispatch_Click(object sender, RoutedEventArgs e)
        {
            CloseAfterDispatch.IsChecked = CloseAfterDispatchToogleCache;
        }

        /// <summary>
        /// Saves the current background before highlighting so MouseLeave can restore it, and opens
        /// the drop-down on hover.
        /// </summary>
        private void DispatchDurationComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            e.Handled = true;

            BaseBackgroundColor = DispatchDurationComboBox.Background;
            DispatchDurationComboBox.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            DispatchDurationComboBox.IsDropDownOpen = true;
        }

        private void DispatchDurationComboBox_MouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;

            DispatchDurationComboBox.Background = BaseBackgroundColor;
            DispatchDurationComboBox.IsDropDownOpen = false;
        }

        /// <summary>
        /// Takes effect immediately; closing without saving does not bring the password back.
        /// </summary>
        private void ClearRememberedPasswordButton_Click(object sender, RoutedEventArgs e)
        {
            LocalPassword.Forget();

            ClearRememberedPasswordButton.IsEnabled = false;
        }

        private void ClearDefaultShareListButton_Click(object sender, RoutedEventArgs e)
        {
            DefaultShareObjectList.Clear();

            ClearDefaultShareListButton.IsEnabled = false;
        }

        /// <summary>
        /// Same field and checkbox pattern as CloseAfterDispatch; this cache decides whether save
        /// enables synchronization.
        /// </summary>
        private void EnableSynchronizationField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            EnableSynchronizationToogleCache = !EnableSynchronizationToogleCache;
            EnableSynchronization.IsChecked = EnableSynchronizationToogleCache;
        }

        private void EnableSynchronization_Click(object sender, RoutedEventArgs e)
        {
            EnableSynchronization.IsChecked = EnableSynchronizationToogleCache;
        }

        /// <summary>
        /// The prompt starts in the user profile folder; a null or empty result leaves the path and
        /// panels unchanged.
        /// </summary>
        private void ChooseSynchronizedDirectory_Click(object sender, RoutedEventArgs e)
        {
            var directoryPath = DirectoryPromptService.Prompt(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (!string.IsNullOrEmpty(directoryPath))
            {
                SynchronizedDirectoryPath = CurrentSynchronizedDirectoryPath.Text = directoryPath;

                OnNotChoosenDirectoryStackPanel.Visibility = Visibility.Hidden;
                OnChoosenDirectoryStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Uses the path held in this window, which may be a choice not yet saved.
        /// </summary>
        private void OpenSynchronizedDirectory_Click(object sender, RoutedEventArgs e)
        {
            Process.Start(SynchronizedDirectoryPath);
        }

        /// <summary>
        /// Behaves like ChooseSynchronizedDirectory_Click; the new path is persisted only by save.
        /// </summary>
        private void ChangeSynchronizedDirectoryPath_Click(object sender, RoutedEventArgs e)
        {
            var directoryPath = DirectoryPromptService.Prompt(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile));

            if (!string.IsNullOrEmpty(directoryPath))
            {
                SynchronizedDirectoryPath = CurrentSynchronizedDirectoryPath.Text = directoryPath;

                OnNotChoosenDirectoryStackPanel.Visibility = Visibility.Hidden;
                OnChoosenDirectoryStackPanel.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Closes without writing, so caches, duration, action and any chosen directory are
        /// dropped.
        /// </summary>
        private void DontSaveSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void SaveSettingsButton_Click(object sender, RoutedEventArgs e)
        {
            // Encrypting
            Config.Property.CloseCryptAfterSend = CloseAfterDispatchToogleCache;
            Config.Property.SendNoUserDays = SelectedDispatchDurationItem;
            // Values are assigned first and Save then persists them; DecryptWindowSettings below
            // follows the same order.
            Config.Property.Save();


            // Decrypting
            DecryptWindowSettings.Default.LeaveEncryptedFile = LeaveEncryptedFileToogleCache;
            DecryptWindowSettings.Default.LeaveEncryptedDirectory = LeaveEncryptedDirectoryToogleCache;

            DecryptWindowSettings.Default.PostDecryptionActionEnum = (int)PostDecryptionActionEnum;

            DecryptWindowSettings.Default.Save();



            // Synchronization
            if (EnableSynchronizationToogleCache == true && !string.IsNullOrEmpty(SynchronizedDirectoryPath))
            {
                // Reached only with the cache on and a non-empty path, and the path is set before
                // enabling. With the cache on but no directory chosen, the else branch disables
                // synchronization instead.
                SynchronizedDirectoryService.SetSynchronizedDirectoryPath(SynchronizedDirectoryPath);
                SynchronizedDirectoryService.EnableSynchronization();
            }
            else 
            {
                SynchronizedDirectoryService.DisableSynchronization();
            }



            // Closes only after all three stores have been written.
            Close();
        }

        private void LeaveEncryptedFileField_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeaveEncryptedFileToogleCache = !LeaveEncryptedFileToogleCache;
            LeaveEncryptedFile.IsChecked = LeaveEncryptedFileToogleCache;
        }

        private void LeaveEncryptedFile_Click(object sender, RoutedEventArgs e)
        {
            LeaveEncryptedFile.IsChecked = LeaveEncryptedFileToogleCache;
        }

        private void LeaveEncryptedFileDirectory_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            LeaveEncryptedDirectoryToogleCache = !LeaveEncryptedDirectoryToogleCache;
            LeaveEncryptedDirectory.IsChecked = LeaveEncryptedDirectoryToogleCache;
        }

        private void LeaveEncryptedDirectory_Click(object sender, RoutedEventArgs e)
        {
            LeaveEncryptedDirectory.IsChecked = LeaveEncryptedDirectoryToogleCache;
        }

        /// <summary>
        /// Same hover handling as the dispatch duration combo box, sharing BaseBackgroundColor with
        /// it.
        /// </summary>
        private void AfterDecryptionActionComboBox_MouseEnter(object sender, MouseEventArgs e)
        {
            e.Handled = true;
            BaseBackgroundColor = AfterDecryptionActionComboBox.Background;

            AfterDecryptionActionComboBox.Background = new SolidColorBrush(Color.FromRgb(230, 230, 230));
            AfterDecryptionActionComboBox.IsDropDownOpen = true;
        }

        private void AfterDecryptionActionComboBox_MouseLeave(object sender, MouseEventArgs e)
        {
            e.Handled = true;

            AfterDecryptionActionComboBox.Background = BaseBackgroundColor;
            AfterDecryptionActionComboBox.IsDropDownOpen = false;
        }
    }
}
