/*
 * Implements ICommand by wrapping a delegate to run and an optional predicate deciding whether it
 * may run.
 */
using System;
using System.Windows.Input;

namespace Install
{
    class ClickCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        private Func<bool> _canExecute;
        private Action<object> _execute;

        public ClickCommand(Action<object> execute)
            : this(execute, null)
        {

        }

        public ClickCommand(Action<object> execute, Func<bool> canExecute)
        {
            this._canExecute = canExecute;
            this._execute = execute;
        }

        /// <summary>
        /// Bound controls re-query CanExecute only when this is called, since the event is not
        /// linked to CommandManager.
        /// </summary>
        public void RaiseCanExecuteChanged() {
            this.CanExecuteChanged?.Invoke(this,null);
        }

        public bool CanExecute(object parameter)
        {
            // Without a predicate the command is always enabled.
            return _canExecute?.Invoke() ?? true;
        }

        public void Execute(object parameter)
        {
            _execute?.Invoke(parameter);
        }


    }
}
