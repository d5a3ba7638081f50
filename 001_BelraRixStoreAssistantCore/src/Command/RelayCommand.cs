using System;
using System.Windows.Input;
using System.Diagnostics;

namespace BelraRix.StoreAssistant.Core.Command
{
    /// <summary>
    /// A command whose sole purpose is to 
    /// relay its functionality to other
    /// objects by invoking delegates. The
    /// default return value for the CanExecute
    /// method is 'true'.
    /// </summary>
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        readonly Predicate<object> _canExecute;

        /// <summary>
        /// Creates a new command that can always execute.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }
            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate given the command is always enabled.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Handlers are attached to CommandManager.RequerySuggested, so WPF re-queries CanExecute
        /// when it decides input has changed, not when this object's state changes.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            // RequerySuggested holds handlers by weak reference, so subscribers must keep their
            // own reference to the delegate.
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

    }
}
