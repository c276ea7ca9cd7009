/*
 * Shows a modal list of stored dispatch items, hiding those more than 60 days past their
 * expiration date, and passes the list to the save step once the dialog closes. Rows can be
 * removed, and a button's Tag text can be copied to the clipboard.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Clipboard = System.Windows.Clipboard;
using Button = System.Windows.Controls.Button;

namespace Daltaria.UserInterface.FileDiaryWindow
{
    /// <summary>
    ///     Logika interakcji dla klasy FileDiaryWindow.xaml
    /// </summary>
    public partial class FileDiaryWindow
    {
        public ObservableCollection<DispatchItem> DispatchItems { get; set; }

        public FileDiaryWindow()
        {
            // An item that expired 59 days ago is kept; one that expired 61 days ago is dropped.
            DispatchItems = new ObservableCollection<DispatchItem>(
                DispatchItemCollectionManager.Load()
                    .Where(x => DateTime.Now < x.ExpirationDate.AddDays(60)));

            InitializeComponent();

            DataContext = this;
        }

        public static void Open()
        {
            var dialog = new FileDiaryWindow();
            dialog.ShowDialog();
            // Runs only after ShowDialog returns, so the filtered list with its removals is what
            // gets saved.
            DispatchItemCollectionManager.Save(dialog.DispatchItems);
        }

        private void CloseWindow(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void DragWindow(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ClipboardCopy(object sender, RoutedEventArgs e)
        {
            Clipboard.SetText(((Button)sender).Tag.ToString());
            MainSnackbar.MessageQueue.Enqueue("Skopiowano!");
        }

        private void RemoveEntryButton(object sender, RoutedEventArgs e)
        {
            // The button's DataContext is its row's item, and removing it from the observable
            // collection updates the list.
            DispatchItems.Remove((sender as Button).DataContext as DispatchItem);
        }
    }
}
