namespace ValbeLia.IxtadorSuite.Source.Screens.ConfigurationScreen.General
{
    using System;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Windows.Input;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

    /// <summary>
    /// The commands of the session-information list pages (examiners, locations, reliabilities,
    /// physicians): each page binds them to its own view model.
    /// </summary>
    public abstract class ManageSessionInformationListViewModel : ViewModel
    {
        private static readonly Type ClassType = typeof(ManageSessionInformationListViewModel);

        public static readonly RoutedUICommand NewCommand = GuiUtil.CreateRoutedUICommand(ClassType, IxtadorSuiteCore.Properties.Resources.NewPhrase);
        public static readonly RoutedUICommand EditCommand = GuiUtil.CreateRoutedUICommand(ClassType, IxtadorSuiteCore.Properties.Resources.EditPhrase);
        public static readonly RoutedUICommand DeleteCommand = GuiUtil.CreateRoutedUICommand(ClassType, IxtadorSuiteCore.Properties.Resources.DeletePhrase);
        public static readonly RoutedUICommand SaveCommand = GuiUtil.CreateRoutedUICommand(ClassType, IxtadorSuiteCore.Properties.Resources.SavePhrase);
        public static readonly RoutedUICommand CancelCommand = GuiUtil.CreateRoutedUICommand(ClassType, IxtadorSuiteCore.Properties.Resources.CancelPhrase);

        public static readonly string ManageModePropertyName = nameof(ManageMode);

        private ManageMode manageMode;

        /// <summary>
        /// Whether the list is viewed or an entry is being added or edited.
        /// </summary>
        public ManageMode ManageMode
        {
            get => manageMode;
            protected set
            {
                manageMode = value;
                RaisePropertyChangedEvent(ManageModePropertyName);
                RaisePropertyChangedEvent(nameof(IsEditing));
            }
        }

        public bool IsEditing => !Equals(ManageMode, ManageMode.View);
    }

    /// <summary>
    /// One session-information list page. The entries are the general configuration's own list,
    /// changed through its add, update and delete, which store it at once: New and Edit change it
    /// once Save is given a name. An entry without a name is refused.
    /// </summary>
    public abstract class ManageSessionInformationListViewModel<T> : ManageSessionInformationListViewModel where T : class
    {
        private T selectedItem;
        private string itemName;

        protected ManageSessionInformationListViewModel()
        {
            var classType = GetType();
            RegisterClassCommandBinding(classType, NewCommand, (s, e) => New(), (s, e) => e.CanExecute = !IsEditing);
            RegisterClassCommandBinding(classType, EditCommand, (s, e) => Edit(), (s, e) => e.CanExecute = !IsEditing && SelectedItem != null);
            RegisterClassCommandBinding(classType, DeleteCommand, (s, e) => Delete(), (s, e) => e.CanExecute = !IsEditing && SelectedItem != null);
            RegisterClassCommandBinding(classType, SaveCommand, (s, e) => Save(), (s, e) => e.CanExecute = IsEditing && !string.IsNullOrWhiteSpace(ItemName));
            RegisterClassCommandBinding(classType, CancelCommand, (s, e) => Cancel(), (s, e) => e.CanExecute = IsEditing);
        }

        /// <summary>
        /// The list the page edits, held by the general configuration.
        /// </summary>
        public ObservableCollection<T> Items => GetItems(Configuration.Instance.GeneralConfiguration);

        public T SelectedItem
        {
            get => selectedItem;
            set
            {
                selectedItem = value;
                RaisePropertyChangedEvent(nameof(SelectedItem));
                if (!IsEditing)
                {
                    ItemName = value == null ? string.Empty : GetName(value);
                }
            }
        }

        /// <summary>
        /// The name being entered for a new entry or the edited one.
        /// </summary>
        public string ItemName
        {
            get => itemName;
            set
            {
                itemName = value;
                RaisePropertyChangedEvent(nameof(ItemName));
            }
        }

        public void New()
        {
            ItemName = string.Empty;
            ManageMode = ManageMode.New;
        }

        public void Edit()
        {
            ManageMode = ManageMode.Edit;
        }

        public void Delete()
        {
            Delete(Configuration.Instance.GeneralConfiguration, SelectedItem);
            SelectedItem = Items.FirstOrDefault();
        }

        /// <summary>
        /// Adds the new entry or renames the edited one. A blank name is refused: the page stays in
        /// its mode and the list is not changed.
        /// </summary>
        public bool Save()
        {
            if (string.IsNullOrWhiteSpace(ItemName))
            {
                return false;
            }

            var name = ItemName.Trim();
            if (Equals(ManageMode, ManageMode.New))
            {
                var item = CreateItem(name);
                Add(Configuration.Instance.GeneralConfiguration, item);
                ManageMode = ManageMode.View;
                SelectedItem = item;
            }
            else
            {
                SetName(SelectedItem, name);
                Update(Configuration.Instance.GeneralConfiguration, SelectedItem);
                ManageMode = ManageMode.View;
            }

            return true;
        }

        public void Cancel()
        {
            ManageMode = ManageMode.View;
            SelectedItem = SelectedItem;
        }

        protected abstract ObservableCollection<T> GetItems(IGeneralConfiguration configuration);

        protected abstract T CreateItem(string name);

        protected abstract string GetName(T item);

        protected abstract void SetName(T item, string name);

        protected abstract void Add(IGeneralConfiguration configuration, T item);

        protected abstract void Update(IGeneralConfiguration configuration, T item);

        protected abstract void Delete(IGeneralConfiguration configuration, T item);
    }
}
