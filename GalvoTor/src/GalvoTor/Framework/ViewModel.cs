using System;
using System.Windows.Input;

namespace ValbeLia.GalvoTor.Framework
{
    public class ViewModel : System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// The empty handler means raising the event never needs a null check.
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged = delegate { };

        private readonly CommandBindingCollection commandBindings = new CommandBindingCollection();

        public CommandBindingCollection CommandBindings
        {
            get { return commandBindings; }
        }

        /// <summary>
        /// Class-level registration applies to every element of the given type process-wide and
        /// cannot be removed, so one binding per type and command is registered and forwards to the
        /// most recently registered handlers; the binding is also kept for instance binding.
        /// </summary>
        protected void RegisterClassCommandBinding(Type type, ICommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler = null)
        {
            // Without a CanExecute handler the command is always executable.
            var commandBinding = canExecuteRoutedEventHandler == null ? new CommandBinding(command, executedRoutedEventHandler) : new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler);
            IxtadorCore.Framework.ViewModel.RegisterForwardingClassCommandBinding(type, command, executedRoutedEventHandler, canExecuteRoutedEventHandler);
            commandBindings.Add(commandBinding);
        }

        protected void OnPropertyChanged(string name)
        {
            PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(name));
        }
    }
}
