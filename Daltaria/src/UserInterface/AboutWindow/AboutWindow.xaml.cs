/*
 * Shows the about dialog, using its own AboutModel instance as the binding source for the XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Daltaria.UserInterface.AboutWindow
{
    /// <summary>
    /// Interaction logic for AboutWindow.xaml
    /// </summary>
    public partial class AboutWindow : Window
    {
        public AboutModel Model = new AboutModel();

        public AboutWindow()
        {
            InitializeComponent();
            // DataContext is set after InitializeComponent, so the XAML bindings resolve against
            // Model.
            DataContext = Model;
        }

        public static void Open()
        {
            var window = new AboutWindow();
            // ShowDialog blocks the caller until the about window closes.
            window.ShowDialog();
        }
    }
}
