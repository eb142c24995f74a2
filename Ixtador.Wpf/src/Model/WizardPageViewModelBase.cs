/*
 * Abstract base for one wizard page: current-page, validity and title properties that post
 * notifications, plus a per-column error map read through the IDataErrorInfo indexer. Derived
 * pages supply Validate and LogException. HandleCommandExecutionException stores an exception's
 * message under the command's name and then logs it. CreateRoutedCommandBinding builds a
 * RoutedCommand named after a property and binds it both class-wide and on this instance.
 * Initialize empties the error map.
 */
namespace Ixtador.Wpf.Model
{
    using System;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Reflection;
    using System.Windows.Input;

    public abstract class WizardPageViewModelBase : ViewModelBase, IDataErrorInfo
    {
        public static readonly string IsCurrentPagePropertyName = PropertyName.GetPropertyName<WizardPageViewModelBase>(x => x.IsCurrentPage);
        public static readonly string IsPageValidPropertyName = PropertyName.GetPropertyName<WizardPageViewModelBase>(x => x.IsPageValid);
        public static readonly string PageTitlePropertyName = PropertyName.GetPropertyName<WizardPageViewModelBase>(x => x.PageTitle);

        /// <summary>
        /// StringDictionary compares keys case-insensitively, so "Name" and "name" share one entry.
        /// </summary>
        private readonly StringDictionary errors = new StringDictionary();
        private bool isCurrentPage;
        private bool isPageValid;
        private string pageTitle;

        public bool IsCurrentPage
        {
            get
            {
                return this.isCurrentPage;
            }

            set
            {
                this.isCurrentPage = value;
                this.PostPropertyChanged(IsCurrentPagePropertyName);
            }
        }

        public bool IsPageValid
        {
            get
            {
                return this.isPageValid;
            }

            set
            {
                this.isPageValid = value;
                this.PostPropertyChanged(IsPageValidPropertyName);
            }
        }

        public string PageTitle
        {
            get
            {
                return this.pageTitle;
            }

            set
            {
                this.pageTitle = value;
                this.PostPropertyChanged(PageTitlePropertyName);
            }
        }

        /// <summary>
        /// Holds the text from the last SetError call. ClearError and ClearAllErrors do not reset
        /// it.
        /// </summary>
        public string Error { get; protected set; }

        public abstract void Validate();

        protected abstract void LogException(Exception ex);

        protected void SetError(string columnName, string errorText)
        {
            this.Error = errorText;

            // StringDictionary.Add throws on an existing key, so an existing key is overwritten
            // through the indexer instead.
            if (this.errors.ContainsKey(columnName) == false)
            {
                this.errors.Add(columnName, errorText);
            }
            else
            {
                this.errors[columnName] = errorText;
            }
        }

        protected void ClearError(string columnName)
        {
            if (this.errors.ContainsKey(columnName))
            {
                this.errors.Remove(columnName);
            }
        }

        protected void ClearAllErrors()
        {
            this.errors.Clear();
        }

        // implementation of the error property getter
        public string this[string columnName]
        {
            get
            {
                // A null result means the column has no error, which IDataErrorInfo consumers
                // treat as valid.
                if (this.errors.ContainsKey(columnName))
                {
                    return this.errors[columnName];
                }

                return null;
            }
        }

        protected virtual void HandleCommandExecutionException(string commandName, Exception ex)
        {
            // The command name is the key, so the indexer returns this message when asked for that
            // name.
            this.SetError(commandName, ex.Message);

            this.LogException(ex);
        }

        protected RoutedCommand CreateRoutedCommandBinding(PropertyInfo property, ExecutedRoutedEventHandler executedRoutedEventHandler, CanExecuteRoutedEventHandler canExecuteRoutedEventHandler = null)
        {
            if (property == null)
            {
                throw new ArgumentNullException("property");
            }

            if (executedRoutedEventHandler == null)
            {
                throw new ArgumentNullException("executedRoutedEventHandler");
            }

            // When DeclaringType is null, no command is created and null is returned.
            Type declaringType = property.DeclaringType;
            if (declaringType != null)
            {
                // The command is named after the property and owned by its declaring type. Each
                // call creates a new RoutedCommand, so two calls for the same property give two
                // distinct commands.
                RoutedCommand command = new RoutedCommand(property.Name, declaringType);
                CommandBinding commandBinding = canExecuteRoutedEventHandler == null ?
                                                    new CommandBinding(command, executedRoutedEventHandler) :
                                                    new CommandBinding(command, executedRoutedEventHandler, canExecuteRoutedEventHandler);

                // There is no lookup table here as in ViewModelBase, so each call adds one more
                // class binding for the declaring type.
                CommandManager.RegisterClassCommandBinding(declaringType, commandBinding);
                this.CommandBindings.Add(commandBinding);

                return command;
            }

            return null;
        }

        public virtual void Initialize()
        {
            // Only the map is cleared, so Error keeps its last text.
            this.ClearAllErrors();
        }

        /// <summary>
        /// /It is called if user drives the wizard to the next page.
        /// </summary>
        public virtual void Finish()
        {
        }
    }
}
