/*
 * View-model for a selectable email recipient in a list, raising change notifications so the UI
 * refreshes the checkbox and label.
 */
using System.Windows;
using System.Windows.Controls;

using Daltaria.UserInterface;

namespace Daltaria
{
    public class SendEmailItem : BaseNotifyClass
    {
        private string displayText;
        public string DisplayText
        {
            // Shows the Polish "(wysłano)" ("sent") suffix once `IsSent` is set.
            get => IsSent ? $"{displayText} (wysłano)" : displayText;
            set
            {
                // Doubling underscores keeps WPF from treating them as access-key markers, so
                // "a_b" displays literally; a null value throws here.
                displayText = value.Replace("_", "__");
                RaisePropertyChanged(nameof(DisplayText));
            }
        }
        public string Email { get; set; }

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                isChecked = value;
                RaisePropertyChanged(nameof(IsChecked));
            }
        }

        private bool isSent;
        public bool IsSent
        {
            get => isSent;
            set
            {
                // One-way flag: setting false is ignored, so an item never returns to unsent;
                // `DisplayText` is notified too because its suffix depends on this.
                if (! value) return;

                isSent = true;
                RaisePropertyChanged(nameof(IsSent));
                RaisePropertyChanged(nameof(DisplayText));
            }
        }
    }
}
