/*
 * Base class that raises PropertyChanged; called without an argument from a property setter, it
 * sends that property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Services.NotifyHandler
{
	public abstract class BaseNotifyClass : INotifyPropertyChanged
	{
		protected void OnPropertyChanged([CallerMemberName] string callerName = null)
		{
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(callerName));
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
