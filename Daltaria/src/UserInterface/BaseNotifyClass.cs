/*
 * Implements INotifyPropertyChanged with two raisers: RaisePropertyChanged for derived classes
 * passing an explicit name, and OnPropertyChanged, which fills in the calling member's name when
 * none is given.
 */
namespace Daltaria.UserInterface
{
    using System.ComponentModel;
    using System.Runtime.CompilerServices;

    public class BaseNotifyClass : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propName)
        {
            // The null-conditional call means raising with no subscribers does nothing instead of
            // throwing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propName));
        }

        public void OnPropertyChanged([CallerMemberName] string property_name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(property_name));
        }
    }
}
