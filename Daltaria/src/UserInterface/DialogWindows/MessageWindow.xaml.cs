/*
 * Builds a WPF dialog window that shows a message with an icon. The window passes itself to a
 * MessageWindowModel, which becomes its data context and holds the text and icon appearance, so
 * the model's command can close this window.
 */
using System.Windows;

using Daltaria.Utilities;

namespace Daltaria.UserInterface.DialogWindows
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : Window
    {
        public MessageWindow()
        {
            InitializeComponent();

            // With no arguments, the model keeps its own defaults, such as the text
            // "no-message-provided" and a black Alert icon.
            DataContext = new MessageWindowModel(this);
        }

        /// <summary>
        /// creates the window with the given message and icon appearance
        /// </summary>
        public MessageWindow(string text, string textColor, string textFontWeight, string textFontSize, string iconSize, string iconKind, string iconColor)
        {
            InitializeComponent();

            // The object initializer runs after the model's constructor, so each setter overwrites
            // a default and raises its change notification.
            DataContext = new MessageWindowModel(this)
            {
                Text = text,
                TextColor = textColor,
                TextFontWeight = textFontWeight,
                TextFontSize = textFontSize,
            
                IconSize = iconSize,
                IconKind = iconKind,
                IconColor = iconColor,
            };
        }
    }
}
