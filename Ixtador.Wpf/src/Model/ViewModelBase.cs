/*
 * Base view model that stores the constructing thread's dispatcher, a per-instance
 * CommandBindingCollection, and a Name that posts change notifications.
 * RegisterClassCommandBinding adds a binding to the instance collection. Once per type and
 * command, it also registers a WPF class binding that looks up handlers in a static table, so the
 * class binding runs whichever handlers were stored most recently. The RegisterCommandBindings
 * attached property copies a collection's bindings onto a UIElement when the value is set.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Base class for the ViewModel
    /// </summary>
    public class ViewModelBase : NotifyDependencyPropertyChanged
    {
        private readonly CommandBindingCollection commandBindings;
        /// <summary>
        /// Dispatcher.CurrentDispatcher gives the constructing thread's dispatcher and creates one
        /// if that thread has none.
        /// </summary>
        private readonly Dispatcher currentDispatcher;
        /// <summary>
        /// Shared by all instances and guarded by locking on the dictionary itself. Each key pairs
        /// a target type with a command.
        /// </summary>
        private static readonly Dictionary<Tuple<Type, ICommand>, Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler>> classHandlers =
            new Dictionary<Tuple<Type, ICommand>, Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler>>();
        public static readonly string NamePropertyName = PropertyName.GetPropertyName<ViewModelBase>(x => x.Name);

        private string nameProperty;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected ViewModelBase()
        {
            this.currentDispatcher = Dispatcher.CurrentDispatcher;
            this.commandBindings = new CommandBindingCollection();
        }

        /// <summary>
        /// Get and set property: Name
        /// </summary>
        public string Name
        {
            get
            {
                return this.nameProperty;
            }

            set
            {
                this.nameProperty = value;
                this.PostPropertyChanged(NamePropertyName);
            }
        }

        /// <summary>
        /// Get the CommandBindings Collection
        /// </summary>
        public CommandBindingCollection CommandBindings
        {
            get
            {
                return this.commandBindings;
            }
        }

        /// <summary>
        /// Registering the Command to its underlying RoutedCommand 
        /// </summary>
        /// <param name="type">Type of the Object which receives the routed event</param>
        /// <param name="command">Command to register</param>
        /// <param name="executedRoutedEventHandler">Type of the RoutedCommand</param>
        /// <param name="canExecuteRoutedEventHandler">Determine if command can be executed or cannot be executed</param>
        protected void RegisterClassCommandBinding(Type type, ICommand command, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler = null)
        {
            // The instance binding holds this call's handlers directly, unlike the class binding.
            var commandBinding = canExecuteRoutedEventHandler == null ?
                                    new CommandBinding(command, executedRoutedEventHandler)
                                        : new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler);

            // Class bindings are global for the type and are never removed, so one binding per type
            // and command is registered and forwards to the most recently registered handlers.
            var key = Tuple.Create(type, command);
            lock (classHandlers)
            {
                // Checked before the overwrite. For example, when two view models register the
                // same command for one type, the first call registers the forwarding class
                // binding. The second call only replaces the stored handlers, so class routing
                // then reaches the second instance's handlers.
                bool registered = classHandlers.ContainsKey(key);
                classHandlers[key] = Tuple.Create(executedRoutedEventHandler, canExecuteRoutedEventHandler);
                if (!registered)
                {
                    // The lambdas look the handlers up on each invocation instead of capturing
                    // them, which is what lets a later replacement in the table take effect.
                    CommandManager.RegisterClassCommandBinding(type, new CommandBinding(command, (s, e) => GetClassHandlers(key).Item1?.Invoke(s, e), (s, e) => OnClassCanExecute(key, s, e)));
                }
            }

            this.commandBindings.Add(commandBinding);
        }

        private static Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler> GetClassHandlers(Tuple<Type, ICommand> key)
        {
            lock (classHandlers)
            {
                // The key is present whenever a class binding calls this, because it is stored
                // before that binding is registered.
                return classHandlers[key];
            }
        }

        private static void OnClassCanExecute(Tuple<Type, ICommand> key, object sender, CanExecuteRoutedEventArgs e)
        {
            var handlers = GetClassHandlers(key);
            // A null Item2 means no CanExecute handler was given. With an executed handler
            // present, the command is then reported as executable. If both are null, e is left
            // unhandled and routing continues.
            if (handlers.Item2 != null)
            {
                handlers.Item2(sender, e);
            }
            else if (handlers.Item1 != null)
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        #region Attached Property

        /// <summary>
        /// Command bindings that can be applied to a UIElement at 0 index
        /// </summary>
        public static DependencyProperty RegisterCommandBindingsProperty =
            DependencyProperty.RegisterAttached("RegisterCommandBindings",
                typeof(CommandBindingCollection),
                typeof(ViewModelBase),
                new PropertyMetadata(null, OnRegisterCommandBindingChanged));

        public static void SetRegisterCommandBindings(UIElement element, CommandBindingCollection value)
        {
            if (element != null)
            {
                // A null element is ignored rather than throwing.
                element.SetValue(RegisterCommandBindingsProperty, value);
            }
        }

        public static CommandBindingCollection GetRegisterCommandBindings(UIElement element)
        {
            if (element == null)
            {
                return null;
            }

            return (CommandBindingCollection)element.GetValue(RegisterCommandBindingsProperty);
        }

        private static void OnRegisterCommandBindingChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            // Attached values set on objects that are not UIElements are ignored.
            if (!(sender is UIElement uiElement))
            {
                return;
            }

            CommandBindingCollection commandBindings = e.NewValue as CommandBindingCollection;

            if (commandBindings != null)
            {
                // Bindings are only added. Changing or clearing the attached value does not remove
                // bindings copied from the old collection.
                uiElement.CommandBindings.AddRange(commandBindings);
            }
        }

        #endregion
    }

}
