using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Base view model with selection, enabled and name properties; IsEnabled starts true and
    /// IsSelected starts false.
    /// </summary>
    public class ViewModel : NotifyPropertyChanged, IEnabled, IDisposable
    {
        private readonly Property<bool>
            isEnabledProperty;

        private readonly Property<bool>
            isSelectedProperty;

        private readonly Property<string>
            nameProperty;

        private readonly PropertyFactory<ViewModel>
            propertyFactory;

        private CommandBindingCollection
            commandBindings;

        private Dispatcher
            currentDispatcher;

        private static readonly Dictionary<Tuple<Type, ICommand>, Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler>>
            classHandlers = new Dictionary<Tuple<Type, ICommand>, Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler>> ();

        /// <summary>
        ///     Initializes a new instance of the <see cref="ViewModel" /> class.
        /// </summary>
        public ViewModel ()
        {
            propertyFactory = new PropertyFactory<ViewModel> ( OnPropertyChangedEvent );
            propertyFactory.CreateProperty(IsSelectedPropertyName,
                             out isSelectedProperty,
                             false);
            propertyFactory.CreateProperty(NamePropertyName,
                             out nameProperty);
            propertyFactory.CreateProperty(IsEnabledPropertyName,
                             out isEnabledProperty,
                             true);
            // Captures the dispatcher of the constructing thread, so instances should be created
            // on the UI thread that later uses CurrentDispatcher.
            currentDispatcher = Dispatcher.CurrentDispatcher;
            commandBindings = new CommandBindingCollection ();
        }

        /// <summary>
        ///     Gets the current dispatcher.
        /// </summary>
        /// <value>
        ///     The current dispatcher.
        /// </value>
        protected Dispatcher CurrentDispatcher
        {
            get { return currentDispatcher; }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is selected; otherwise, <c>false</c>.
        /// </value>
        public bool IsSelected
        {
            get { return isSelectedProperty.Value; }
            // Equals boxes both values, so this stores the same bool it receives.
            set { isSelectedProperty.Value = Equals ( value, true ); }
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is enabled.
        /// </summary>
        /// <value>
        ///     <c>true</c> if this instance is enabled; otherwise, <c>false</c>.
        /// </value>
        public bool IsEnabled
        {
            get { return isEnabledProperty.Value; }
            set { isEnabledProperty.Value = Equals ( value, true ); }
        }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name
        {
            get { return nameProperty.Value; }
            protected set { nameProperty.Value = value; }
        }

        /// <summary>
        ///     Gets the command bindings.
        /// </summary>
        /// <value>
        ///     The command bindings.
        /// </value>
        public CommandBindingCollection CommandBindings
        {
            get { return commandBindings; }
        }

        public static readonly string
            IsSelectedPropertyName =
                GetPropertyName ( x => x.IsSelected ),
            IsEnabledPropertyName =
                GetPropertyName ( x => x.IsEnabled ),
            NamePropertyName =
                GetPropertyName ( x => x.Name );

        /// <summary>
        ///     Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns></returns>
        private static string GetPropertyName ( Expression<Func<ViewModel, object>> propertyExpression )
        {
            return TypeUtil.GetPropertyName ( propertyExpression );
        }

        /// <summary>
        ///     Registers the class command binding.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="command">The command.</param>
        /// <param name="executedRoutedEventHandler">The executed RoutedEventHandler.</param>
        /// <param name="canExecuteRoutedEventHandler">The can execute RoutedEventHandler.</param>
        protected void RegisterClassCommandBinding ( Type type,
                                                     ICommand command,
                                                     ExecutedRoutedEventHandler executedRoutedEventHandler,
                                                     CanExecuteRoutedEventHandler canExecuteRoutedEventHandler = null )
        {
            CommandBinding commandBinding = canExecuteRoutedEventHandler == null
                                                ? new CommandBinding ( command, executedRoutedEventHandler )
                                                : new CommandBinding ( command,
                                                                       executedRoutedEventHandler,
                                                                       canExecuteRoutedEventHandler );
            RegisterForwardingClassCommandBinding ( type, command, executedRoutedEventHandler, canExecuteRoutedEventHandler );
            commandBindings.Add ( commandBinding );
        }

        /// <summary>
        ///     Class bindings are global for the type and are never removed, so one binding per type
        ///     and command is registered and forwards to the most recently registered handlers, until
        ///     the view model whose handlers they are is disposed.
        /// </summary>
        public static void RegisterForwardingClassCommandBinding ( Type type,
                                                                   ICommand command,
                                                                   ExecutedRoutedEventHandler executedRoutedEventHandler,
                                                                   CanExecuteRoutedEventHandler canExecuteRoutedEventHandler )
        {
            var key = Tuple.Create ( type, command );
            lock ( classHandlers )
            {
                bool registered = classHandlers.ContainsKey ( key );
                classHandlers[key] = Tuple.Create ( executedRoutedEventHandler, canExecuteRoutedEventHandler );
                if ( !registered )
                {
                    CommandManager.RegisterClassCommandBinding ( type, new CommandBinding ( command, ( s, e ) => GetClassHandlers ( key ).Item1?.Invoke ( s, e ), ( s, e ) => OnClassCanExecute ( key, s, e ) ) );
                }
            }
        }

        private static Tuple<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler> GetClassHandlers ( Tuple<Type, ICommand> key )
        {
            lock ( classHandlers )
            {
                return classHandlers[key];
            }
        }

        private static void OnClassCanExecute ( Tuple<Type, ICommand> key, object sender, CanExecuteRoutedEventArgs e )
        {
            var handlers = GetClassHandlers ( key );
            if ( handlers.Item2 != null )
            {
                handlers.Item2 ( sender, e );
            }
            else if ( handlers.Item1 != null )
            {
                e.CanExecute = true;
                e.Handled = true;
            }
        }

        /// <summary>
        ///     Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString ()
        {
            return nameProperty.Value;
        }

        #region IDisposable

        public virtual void Dispose ()
        {
            propertyFactory.Dispose ();
            // CurrentDispatcher returns null after disposal.
            currentDispatcher = null;
            commandBindings.Clear ();
            lock ( classHandlers )
            {
                foreach ( var key in classHandlers.Where ( p => p.Value.Item1?.Target == this ).Select ( p => p.Key ).ToList () )
                {
                    classHandlers[key] = Tuple.Create<ExecutedRoutedEventHandler, CanExecuteRoutedEventHandler> ( null, null );
                }
            }
        }

        #endregion
    }
}
