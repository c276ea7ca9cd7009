/*
 * Holds the message text and icon appearance for a dialog window, plus one command that closes
 * that window. Each property setter stores the value and raises a change notification under the
 * property's name, so bound views can update. The window reference comes in through the
 * constructor, and the command's handler uses it to close the window.
 */
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;


namespace Daltaria.UserInterface.DialogWindows
{
    class MessageWindowModel : BaseNotifyClass
    {
        /// <summary>
        /// Kept so the command handler can close the window that created this model.
        /// </summary>
        private readonly Window _window;
        public MessageWindowModel(Window window)
        {
            _window = window;
            
            // One command is created per model and wired to UnderstandButtonAsync.
            UnderstandCommandAsync = new Common.RelayCommandAsync(UnderstandButtonAsync);
        }

        /// <summary>
        /// These defaults stay in effect for any property the caller never sets. All appearance
        /// values are stored as strings, for example a font size of "20" and an icon size of "50".
        /// </summary>
        private string _textFontWeight           = "Bold",
                       _textFontSize             = "20",
                       _textColor                = "Black",
                       _text                     = "no-message-provided",
                       _iconSize                 = "50",
                       _iconKind                 = "Alert",
                       _iconColor                = "Black";


        #region properties

        public string TextFontWeight
        {
            get { return _textFontWeight; }
            set
            {
                _textFontWeight = value;
                // The string must match the property's name exactly for bindings to match the
                // notification. The notification fires even when the new value equals the old one.
                OnPropertyChanged("TextFontWeight");
            }
        }

        public string TextFontSize
        {
            get { return _textFontSize; }
            set
            {
                _textFontSize = value;
                OnPropertyChanged("TextFontSize");
            }
        }

        public string TextColor
        {
            get { return _textColor; }
            set
            {
                _textColor = value;
                OnPropertyChanged("TextColor");
            }
        }

        public string Text
        {
            get { return _text; }
            set
            {
                _text = value;
                OnPropertyChanged("Text");
            }
        }

        public string IconSize
        {
            get { return _iconSize; }
            set
            {
                _iconSize = value;
                OnPropertyChanged("IconSize");
            }
        }

        public string IconKind
        {
            get { return _iconKind; }
            set
            {
                _iconKind = value;
                OnPropertyChanged("IconKind");
            }
        }

        public string IconColor
        {
            get { return _iconColor; }
            set
            {
                _iconColor = value;
                OnPropertyChanged("IconColor");
            }
        }

        public ICommand UnderstandCommandAsync { get; set; }

        #endregion

        /// <summary>
        /// Ignores the parameter and closes the window that was passed to the constructor.
        /// </summary>
        public async Task UnderstandButtonAsync(object parameter)
        {
            _window.Close();
        }
    }
}
