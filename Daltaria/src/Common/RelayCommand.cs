/*
 * Wraps delegates as WPF ICommand objects. Both classes route CanExecuteChanged to
 * CommandManager.RequerySuggested, so WPF asks CanExecute again after its own input events and the
 * commands never raise the event themselves.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Daltaria.Common
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }

    public class RelayCommandAsync : ICommand
    {
        private readonly Func<object, Task> execute;

        public RelayCommandAsync(Func<object, Task> execute)
        {
            this.execute = execute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter) => true;

        /// <summary>
        /// async void: Execute returns at the first await, and an exception from the task is raised
        /// on the captured synchronization context, because there is no Task for a caller to
        /// observe.
        /// </summary>
        public async void Execute(object parameter) => await execute(parameter);
    }
}
