/*
 * Wraps an action and an optional condition as a command that a bound control can run and enable
 * or disable. The parameter of CanExecute and Execute is never used.
 */
using System;
using System.Windows.Input;

namespace ValbeLia.IxtadorCore.Framework.Command
{
    /// <summary>
    /// A command that calls the given action, enabled while the given test (if any) holds.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action execute;
        private readonly Func<bool> canExecute;

        public DelegateCommand(Action execute) : this(execute, null)
        {
        }

        public DelegateCommand(Action execute, Func<bool> canExecute)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            // With no condition, the command is always enabled.
            return canExecute == null || canExecute();
        }

        public void Execute(object parameter)
        {
            // Checks again before running, so a call made after the condition turned false does
            // nothing.
            if (CanExecute(parameter))
            {
                execute();
            }
        }

        /// <summary>
        /// Nothing else raises CanExecuteChanged; the owner calls this when the condition's result
        /// may have changed, so bound controls ask again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
