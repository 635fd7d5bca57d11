/*
 * Adapts plain delegates to ICommand so that view models can bind controls to methods. The
 * non-generic form can always execute; the generic form casts the command parameter to T and
 * consults an optional predicate. Nothing in either class raises CanExecuteChanged.
 */
using System.Windows.Input;

namespace TR.Zenrenor.Weigh.Viewmodels
{
    public class RelayCommand : ICommand
    {
        private readonly Action _execute;
        public event EventHandler CanExecuteChanged;
        public RelayCommand(Action execute)
        {
            _execute = execute;
        }

        public bool CanExecute(object? parameter)
        {
            return true;
        }

        public void Execute(object? parameter)
        {
            _execute();
        }
    }

    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> _execute;
        private readonly Predicate<T> _canExecute;
        public event EventHandler CanExecuteChanged;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object? parameter)
        {
            // A null predicate means the command can always execute; a parameter that is not a T
            // makes the cast throw.
            return _canExecute == null || _canExecute((T)parameter);
        }

        public void Execute(object? parameter)
        {
            _execute((T)parameter);
        }
    }
}
