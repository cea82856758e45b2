/*
 * An ICommand that forwards Execute and CanExecute to delegates given at construction. Without a
 * predicate, the command is always executable. CanExecuteChanged hands its subscribers to
 * CommandManager.RequerySuggested, so WPF re-checks CanExecute when it requeries commands.
 */
using System;
using System.Windows.Input;

namespace Ralvenor.Library.MVVM
{
    public class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // Rejecting a null action here is why Execute can call it without a check.
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        [System.Diagnostics.DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            return _canExecute == null || _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
