/*
 * Shows a dispatch choice and records it: clicking an option sets one flag and closes the window,
 * so the caller reads PaidDispatch or FreeDispatch afterwards.
 */
using System.Windows;
using System.Windows.Input;

namespace Daltaria.UserInterface.EncryptWindow {
    /// <summary>
    /// Interaction logic for DispatchChoiceWindow.xaml
    /// </summary>
    public partial class DispatchChoiceWindow : Window {

        //
        // Public properties
        //

        public bool PaidDispatch { get; private set; }
        public bool FreeDispatch { get; private set; }

        public DispatchChoiceWindow() {
            InitializeComponent();
        }

        //
        // UI events
        //

        private void FreeDispatchChoosen(object sender, MouseButtonEventArgs e) {
            FreeDispatch = true;
            Close();
        }

        private void PaidDispatchChoosen(object sender, MouseButtonEventArgs e) {
            PaidDispatch = true;
            Close();
        }

        private void StartDrag(object sender, MouseButtonEventArgs e) {
            // The window follows the mouse while the button stays pressed.
            DragMove();
        }

        /// <summary>
        /// Closing without choosing leaves both flags false, which the caller can treat as no
        /// choice.
        /// </summary>
        private void ButtonClose(object sender, RoutedEventArgs e) {
            Close();
        }
    }
}
