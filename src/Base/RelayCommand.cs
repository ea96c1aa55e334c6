/*
 * Adapts delegates to ICommand: Execute calls the supplied action, CanExecute calls the optional
 * predicate, and CanExecuteChanged fires only when the owner calls RaiseCanExecuteChanged.
 */
using System;
using System.Windows.Input;

namespace BrideTia.WP7.Toolkit.Base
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
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is executable for every parameter; otherwise the
            // predicate decides for each parameter.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Raised by RaiseCanExecuteChanged, so bound controls re-query CanExecute when
        /// conditions change.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        public void RaiseCanExecuteChanged()
        {
            // Copying to a local keeps the null check and the call on the same delegate if a
            // handler unsubscribes in between.
            var handler = CanExecuteChanged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
