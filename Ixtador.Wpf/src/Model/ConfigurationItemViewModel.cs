/*
 * Wraps configuration items in WPF view models that show their values for editing, track whether
 * they were edited, and write them back only when Save is called. A static factory reads the
 * runtime generic type of an item and builds the matching view model, using the item's second type
 * argument as the view model's type argument. Each view model keeps either a property holding the
 * working value or lists of wrapped options, plus a flag or snapshot that IsChanged compares
 * against. ResetIsChanged re-bases that comparison, and Dispose releases the property factories,
 * selectable list or collection handlers each view model created.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// Common base for every configuration view model: the factory returns this type, and each
    /// subclass supplies its own Save, IsChanged and ResetIsChanged over whatever working state it
    /// keeps.
    /// </summary>
    public abstract class ConfigurationItemViewModel : ViewModel
    {
        /// <summary>
        /// Matches the item's open generic type definition against five known definitions and
        /// instantiates the corresponding view model. For an item of runtime type
        /// ListConfigurationItem&lt;A, B&gt;, the result is a ListItemViewModel&lt;B&gt; built with
        /// the item as its only constructor argument. A non-generic item, a generic item whose
        /// definition is not among the five, or an item whose type is a generic subclass of one of
        /// them all reach the final return and give null.
        /// </summary>
        public static ConfigurationItemViewModel CreateConfigurationItemViewModel(IConfigurationItem configurationItem)
        {
            Type t = configurationItem.GetType();
            if (t.IsGenericType)
            {
                // Index 1 is read in every branch below, so each matched definition is assumed to
                // take two type arguments, which the <,> forms guarantee.
                Type[] genericArguments = t.GetGenericArguments();

                if (t.GetGenericTypeDefinition() == typeof(EnumerationConfigurationItem<,>))
                {
                    Type vm = typeof(EnumerationItemViewModel<>);
                    object castedObject = Convert.ChangeType(configurationItem, t);
                    // Activator picks the constructor that accepts the item; the trailing as turns
                    // a created object that is not a ConfigurationItemViewModel into null rather
                    // than throwing.
                    return Activator.CreateInstance(vm.MakeGenericType(new Type[] { genericArguments[1] }), new object[] { castedObject }) as ConfigurationItemViewModel;
                }

                if (t.GetGenericTypeDefinition() == typeof(OptionsConfigurationItem<,>))
                {
                    Type vm = typeof(OptionsItemViewModel<>);
                    object castedObject = Convert.ChangeType(configurationItem, t);
                    return Activator.CreateInstance(vm.MakeGenericType(new Type[] { genericArguments[1] }), new object[] { castedObject }) as ConfigurationItemViewModel;
                }

                if (t.GetGenericTypeDefinition() == typeof(OrderedOptionsConfigurationItem<,>))
                {
                    Type vm = typeof(OrderedOptionsItemViewModel<>);
                    object castedObject = Convert.ChangeType(configurationItem, t);
                    return Activator.CreateInstance(vm.MakeGenericType(new Type[] { genericArguments[1] }), new object[] { castedObject }) as ConfigurationItemViewModel;
                }

                if (t.GetGenericTypeDefinition() == typeof(ListConfigurationItem<,>))
                {
                    Type vm = typeof(ListItemViewModel<>);
                    object castedObject = Convert.ChangeType(configurationItem, t);
                    return Activator.CreateInstance(vm.MakeGenericType(new Type[] { genericArguments[1] }), new object[] { castedObject }) as ConfigurationItemViewModel;
                }

                if (t.GetGenericTypeDefinition() == typeof(IntegerConfigurationItem<,>))
                {
                    Type vm = typeof(IntegerItemViewModel<>);
                    object castedObject = Convert.ChangeType(configurationItem, t);
                    return Activator.CreateInstance(vm.MakeGenericType(new Type[] { genericArguments[1] }), new object[] { castedObject }) as ConfigurationItemViewModel;
                }
            }
            // Callers receive null for unsupported items and must check for it before binding or
            // saving.
            return null;
        }

        /// <summary>
        /// Save writes the edited state into the configuration item; nothing reaches the item
        /// before it is called.
        /// </summary>
        public abstract void Save();
        public abstract bool IsChanged();
        public abstract void ResetIsChanged();
    }

    /// <summary>
    /// Non-generic base so code can hold or test for an enumeration view model without knowing its
    /// type argument.
    /// </summary>
    public abstract class EnumerationItemViewModel : ConfigurationItemViewModel
    {
    }

    /// <summary>
    /// Edits one enumeration value; the factory closes T with the configuration item's second type
    /// argument.
    /// </summary>
    public class EnumerationItemViewModel<T> : EnumerationItemViewModel
        where T : Enumeration<T>
    {
        private readonly EnumerationConfigurationItem<T> configurationItem;
        private readonly ValbeLia.IxtadorCore.Framework.Property.ViewModelProperty<T> enumerationProperty;
        /// <summary>
        /// Computed once per closed type from the Item expression and passed to the property
        /// factory as the name of the Item property.
        /// </summary>
        public static readonly string ItemPropertyName = GetPropertyName(x => x.Item);
        private ValbeLia.IxtadorCore.Framework.Property.ViewModelPropertyFactory<EnumerationItemViewModel<T>> propertyFactory;

        public EnumerationItemViewModel(EnumerationConfigurationItem<T> configurationItem)
        {
            this.configurationItem = configurationItem;
            propertyFactory = new ValbeLia.IxtadorCore.Framework.Property.ViewModelPropertyFactory<EnumerationItemViewModel<T>>(OnPropertyChangedEvent);
            // Passes the label, tooltip, the mapper's keys and the item's current value; the
            // created property comes back through the out field, and the factory was given
            // OnPropertyChangedEvent so it can report changes through this view model.
            propertyFactory.CreateProperty(ItemPropertyName, configurationItem.Label, configurationItem.ToolTip, out enumerationProperty, configurationItem.Mapper.Keys, configurationItem.GetValue());
        }

        public ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<T> Item
        {
            get
            {
                return enumerationProperty;
            }
        }

        /// <summary>
        /// Copies whatever value the property holds now back into the item.
        /// </summary>
        public override void Save()
        {
            configurationItem.SetValue(enumerationProperty.Value);
        }

        private static string GetPropertyName(Expression<Func<EnumerationItemViewModel<T>, object>> propertyExpression)
        {
            return ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName(propertyExpression);
        }
        /// <summary>
        /// Relies entirely on the property's own change tracking; this class keeps no flag of its
        /// own.
        /// </summary>
        public override bool IsChanged()
        {
            return enumerationProperty.IsChanged();
        }
        public override void ResetIsChanged()
        {
            enumerationProperty.ResetIsChanged();
        }

        /// <summary>
        /// The base is disposed first, then the factory, which is reached through its
        /// PropertyFactory base type.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ((ValbeLia.IxtadorCore.Framework.Property.PropertyFactory<EnumerationItemViewModel<T>>)propertyFactory).Dispose();
        }
    }


    /// <summary>
    /// Exposes Item on the non-generic base so a binding can reach the selectable options without
    /// knowing TOptions.
    /// </summary>
    public abstract class OptionsItemViewModel : ConfigurationItemViewModel
    {
        public abstract ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<SelectableItems<Option>> Item { get; }
    }

    public abstract class OrderedOptionsItemViewModel : ConfigurationItemViewModel
    {
    }

    /// <summary>
    /// Edits a set of independently selectable options. The constructor copies the options into a
    /// SelectableItems list, preselects those already marked IsSelected, wraps the list in a
    /// property and records a per-item selection snapshot.
    /// </summary>
    public class OptionsItemViewModel<TOptions> : OptionsItemViewModel
        where TOptions : OptionsBase, new()
    {
        public static readonly string ItemPropertyName = GetPropertyName(x => x.Item);
        private readonly ValbeLia.IxtadorCore.Framework.Property.ViewModelProperty<SelectableItems<Option>> optionsProperty;
        private readonly System.Collections.Generic.List<bool> localOptions;
        private readonly OptionsConfigurationItem<TOptions> configurationItem;
        private SelectableItems<Option> selectableOptions;
        public OptionsItemViewModel(OptionsConfigurationItem<TOptions> configurationItem)
        {
            this.configurationItem = configurationItem;
            selectableOptions = new SelectableItems<Option>(new System.Collections.Generic.List<Option>(configurationItem.Options));
            // Selection state is taken from the options as they are at construction; later changes
            // to the items do not reach this list until the view model is rebuilt.
            foreach (Option option in configurationItem.Options)
            {
                if (option.IsSelected)
                {
                    selectableOptions.SelectItem(option);
                }
            }
            optionsProperty = new ValbeLia.IxtadorCore.Framework.Property.ViewModelProperty<SelectableItems<Option>>(ItemPropertyName, configurationItem.Label, configurationItem.ToolTip, selectableOptions, true);
            // The snapshot is taken in item order, so index i here matches index i of
            // optionsProperty.Value.Items. ResetIsChanged retakes it.
            localOptions = new System.Collections.Generic.List<bool>();
            foreach (SelectableItem<Option> optionToAdd in selectableOptions.Items)
            {
                localOptions.Add(optionToAdd.IsSelected);
            }
        }

        public override ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<SelectableItems<Option>> Item
        {
            get
            {
                return optionsProperty;
            }
        }

        /// <summary>
        /// Hands only the currently selected items to Reconcile; unselected options are not passed
        /// at all.
        /// </summary>
        public override void Save()
        {
            configurationItem.Options.Reconcile(Item.Value.SelectedItems);
        }

        private static string GetPropertyName(Expression<Func<OptionsItemViewModel<TOptions>, object>> propertyExpression)
        {
            return ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName(propertyExpression);
        }
        /// <summary>
        /// Compares each item's current selection with the snapshot taken at construction or by the
        /// last ResetIsChanged. With a snapshot of [true, false] and current items [true, true],
        /// index 1 differs and the loop stops with true. The property's own IsChanged is ORed in,
        /// so either source of change is enough. Items must hold at least as many entries as the
        /// snapshot, because ElementAt is called for every snapshot index.
        /// </summary>
        public override bool IsChanged()
        {
            bool localIsChanged = false;
            for (int i = 0; i < localOptions.Count; i++)
            {
                bool selected = localOptions[i];
                // A null entry is skipped and never counts as a change.
                if (optionsProperty.Value.Items.ElementAt(i) != null && optionsProperty.Value.Items.ElementAt(i).IsSelected != selected)
                {
                    localIsChanged = true;
                    break;
                }
            }
            return optionsProperty.IsChanged() || localIsChanged;
        }
        /// <summary>
        /// Both steps are needed: clearing only the property flag would leave the old snapshot in
        /// place, and IsChanged would keep reporting selection edits made before the reset.
        /// </summary>
        public override void ResetIsChanged()
        {
            optionsProperty.ResetIsChanged();
            localOptions.Clear();
            localOptions.AddRange(optionsProperty.Value.Items.Select(item => item.IsSelected));
        }

        /// <summary>
        /// selectableOptions is the same list the Item property wraps, so Item must not be used
        /// after Dispose.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            localOptions.Clear();
            selectableOptions.Dispose();
        }
    }
    /// <summary>
    /// Edits an ordered subset of options with two lists: choiceList holds unselected options and
    /// selectList holds selected ones in display order. The add and remove commands move
    /// highlighted entries between the lists and the move commands reorder selectList. Save turns
    /// list order into 1-based positions.
    /// </summary>
    public class OrderedOptionsItemViewModel<TOptions> : OrderedOptionsItemViewModel
        where TOptions : OrderedOptionsBase, new()
    {
        protected OrderedOptionsConfigurationItem<TOptions> configurationItem;
        protected System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> choiceList;
        protected System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> selectList;
        protected OrderedOptionViewModel selectedChoice;
        protected OrderedOptionViewModel selectedSelect;
        /// <summary>
        /// Counted once at construction from all ordered options, selected or not, and not updated
        /// when entries move between lists.
        /// </summary>
        protected int totalChoices;
        /// <summary>
        /// Set by any add, remove or move in either list and cleared only by ResetIsChanged, so
        /// moving an option back to where it was still counts as a change.
        /// </summary>
        private bool isDirty;

        public ValbeLia.IxtadorCore.Framework.Command.DelegateCommand AddOptionCommand { get; set; }
        public ValbeLia.IxtadorCore.Framework.Command.DelegateCommand RemoveOptionCommand { get; set; }
        public ValbeLia.IxtadorCore.Framework.Command.DelegateCommand MoveOptionUpCommand { get; set; }
        public ValbeLia.IxtadorCore.Framework.Command.DelegateCommand MoveOptionDownCommand { get; set; }

        public OrderedOptionsItemViewModel(OrderedOptionsConfigurationItem<TOptions> configurationItem)
        {
            this.configurationItem = configurationItem;
            totalChoices = configurationItem.Options.OrderedOptions.Count();
            AddOptionCommand = new ValbeLia.IxtadorCore.Framework.Command.DelegateCommand(new Action(AddOptionExecuted), new Func<bool>(AddOptionCanExecute));
            RemoveOptionCommand = new ValbeLia.IxtadorCore.Framework.Command.DelegateCommand(new Action(RemoveOptionExecuted), new Func<bool>(RemoveOptionCanExecute));
            MoveOptionUpCommand = new ValbeLia.IxtadorCore.Framework.Command.DelegateCommand(new Action(MoveOptionUpExecuted), new Func<bool>(MoveOptionUpCanExecute));
            MoveOptionDownCommand = new ValbeLia.IxtadorCore.Framework.Command.DelegateCommand(new Action(MoveOptionDownExecuted), new Func<bool>(MoveOptionDownCanExecute));
            // choiceList keeps the source order, while selectList is sorted by each option's
            // stored Position. Both lists wrap the same OrderedOption objects the configuration
            // item holds.
            choiceList = new System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel>(from option in configurationItem.Options.OrderedOptions where !option.IsSelected select new OrderedOptionViewModel(option));
            selectList = new System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel>((from option in configurationItem.Options.OrderedOptions where option.IsSelected select new OrderedOptionViewModel(option)).OrderBy(option => option.Position));
            // Both lists share one handler, and subscribing after they are filled means the
            // initial contents do not mark the view model dirty.
            choiceList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
            selectList.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);

            // The two highlight collections drive command availability: every change to either one
            // re-queries all four commands.
            SelectedChoicesToAdd = new System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel>();
            SelectedChoicesToAdd.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSelectedCollectionChanged);

            SelectedChoicesToRemove = new System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel>();
            SelectedChoicesToRemove.CollectionChanged += new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSelectedCollectionChanged);
        }

        public string Label { get { return configurationItem.Label; } }
        public int TotalChoices { get { return totalChoices; } }
        public System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> ChoiceList { get { return choiceList; } }
        public System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> SelectList { get { return selectList; } }
        /// <summary>
        /// Unlike SelectedSelect, setting this raises no command refresh because no CanExecute
        /// reads it.
        /// </summary>
        public OrderedOptionViewModel SelectedChoice { get { return selectedChoice; } set { selectedChoice = value; } }
        public OrderedOptionViewModel SelectedSelect
        {
            get { return selectedSelect; }
            // The move commands test the index of SelectedSelect, so they are re-queried whenever
            // it changes.
            set { selectedSelect = value; MoveOptionUpCommand.RaiseCanExecuteChanged(); MoveOptionDownCommand.RaiseCanExecuteChanged(); }
        }

        public System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> SelectedChoicesToAdd { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<OrderedOptionViewModel> SelectedChoicesToRemove { get; set; }
        public ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<SelectableItems<Option>> Item { get { return null; } }

        private void OnCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            isDirty = true;
        }
        private void OnSelectedCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            AddOptionCommand.RaiseCanExecuteChanged();
            RemoveOptionCommand.RaiseCanExecuteChanged();
            MoveOptionUpCommand.RaiseCanExecuteChanged();
            MoveOptionDownCommand.RaiseCanExecuteChanged();
        }
        /// <summary>
        /// ToList iterates a fixed copy, so the loop still works if SelectedChoicesToAdd changes
        /// while entries move. Entries already in selectList are skipped, keeping each option in it
        /// at most once; added entries go to the end. Contains compares view model references,
        /// since neither view model class overrides Equals.
        /// </summary>
        protected void AddOptionExecuted()
        {
            foreach (OrderedOptionViewModel option in SelectedChoicesToAdd.ToList().Where(o => !selectList.Contains(o)))
            {
                choiceList.Remove(option);
                selectList.Add(option);
            }
        }
        protected bool AddOptionCanExecute()
        {
            return SelectedChoicesToAdd.Any();
        }
        /// <summary>
        /// Removed entries are appended to the end of choiceList, not returned to their original
        /// place.
        /// </summary>
        protected void RemoveOptionExecuted()
        {
            foreach (OrderedOptionViewModel option in SelectedChoicesToRemove.ToList().Where(o => selectList.Contains(o)))
            {
                selectList.Remove(option);
                choiceList.Add(option);
            }
        }
        protected bool RemoveOptionCanExecute()
        {
            return SelectedChoicesToRemove.Any();
        }
        /// <summary>
        /// Requires exactly one highlighted selected entry that is not at the top. IndexOf returns
        /// -1 for a null or missing SelectedSelect, which fails the greater-than-zero test.
        /// </summary>
        private bool MoveOptionUpCanExecute()
        {
            return SelectedChoicesToRemove.Count == 1 && SelectList.IndexOf(SelectedSelect) > 0;
        }

        /// <summary>
        /// MoveItem hands its first argument to Move as the old index, so this shifts the item
        /// above down by one. With [A, B, C] and C selected at 2, Move(1, 2) gives [A, C, B],
        /// leaving C one step higher.
        /// </summary>
        private void MoveOptionUpExecuted()
        {
            int currentIndex = SelectList.IndexOf(SelectedSelect);
            MoveItem(currentIndex - 1, currentIndex);
            MoveOptionUpCommand.RaiseCanExecuteChanged();
            MoveOptionDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Index must be inside the list and not the last slot; for a single-entry list Count - 1
        /// is 0, so down is never enabled.
        /// </summary>
        private bool MoveOptionDownCanExecute()
        {
            int currIndex = SelectList.IndexOf(SelectedSelect);
            return SelectedChoicesToRemove.Count == 1 && currIndex >= 0 && currIndex < SelectList.Count - 1;
        }

        /// <summary>
        /// With [A, B, C] and A selected at 0, Move(1, 0) moves B to the front, giving [B, A, C],
        /// so A moves down one place.
        /// </summary>
        private void MoveOptionDownExecuted()
        {
            int currentIndex = SelectList.IndexOf(SelectedSelect);
            MoveItem(currentIndex + 1, currentIndex);
            MoveOptionUpCommand.RaiseCanExecuteChanged();
            MoveOptionDownCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// The first argument is the index of the item that moves and the second is where it lands,
        /// matching ObservableCollection.Move.
        /// </summary>
        public void MoveItem(int newIndex, int currentIndex)
        {
            SelectList.Move(newIndex, currentIndex);
        }


        /// <summary>
        /// Gives each option its 1-based index in SelectList, or -1 if it is not there. With
        /// SelectList [C, A] and options A, B and C, C gets 1, A gets 2 and B gets -1.
        /// SingleOrDefault throws if two entries wrap the same option, which the Contains check in
        /// AddOptionExecuted prevents. Reconcile then receives the selected options in list order.
        /// </summary>
        public override void Save()
        {
            foreach (ValbeLia.IxtadorCore.Framework.OrderedOption option in configurationItem.Options.OrderedOptions)
            {
                option.Position = SelectList.SingleOrDefault(optionVM => optionVM.Option.Equals(option)) != null ? SelectList.IndexOf(SelectList.SingleOrDefault(optionVM => optionVM.Option.Equals(option))) + 1 : -1;
            }
            configurationItem.Options.Reconcile(SelectList.Select(optionVM => optionVM.Option));
        }
        /// <summary>
        /// True if the configuration item reports its own change or either list has been modified
        /// since the last reset.
        /// </summary>
        public override bool IsChanged()
        {
            return configurationItem.IsChanged() || isDirty;
        }
        public override void ResetIsChanged()
        {
            configurationItem.ResetIsChanged();
            isDirty = false;
        }

        /// <summary>
        /// New delegate instances still unsubscribe because delegate equality compares target and
        /// method. Handlers are removed before the collections are cleared, so clearing neither
        /// marks the view model dirty nor re-queries commands.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            choiceList.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
            selectList.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnCollectionChanged);
            SelectedChoicesToAdd.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSelectedCollectionChanged);
            SelectedChoicesToRemove.CollectionChanged -= new System.Collections.Specialized.NotifyCollectionChangedEventHandler(OnSelectedCollectionChanged);
            choiceList.Clear();
            selectList.Clear();
            SelectedChoicesToAdd.Clear();
            SelectedChoicesToRemove.Clear();
        }
    }
    /// <summary>
    /// Thin wrapper whose setters write straight to the wrapped Option, so edits through it reach
    /// the model at once without going through Save.
    /// </summary>
    public class OptionViewModel
    {
        private readonly Option option;

        public OptionViewModel(Option option)
        {
            this.option = option;
        }

        public bool IsSelected
        {
            get
            {
                return option.IsSelected;
            }
            set
            {
                option.IsSelected = value;
            }
        }

        public string Name
        {
            get
            {
                return option.Name;
            }
            set
            {
                option.Name = value;
            }
        }

        public string Label
        {
            get
            {
                // A null or empty label is shown as the resource phrase between asterisks; the
                // setter stores the raw value, so setting an empty label still reads back as that
                // placeholder.
                return !string.IsNullOrEmpty(option.Label)
                    ? option.Label
                    : "*" + Wpf.Properties.Resources.EmptyLinePhrase + "*";
            }
            set
            {
                option.Label = value;
            }
        }

        public string ToolTip
        {
            get
            {
                return option.ToolTip;
            }
        }

        public Option Option
        {
            get
            {
                return option;
            }
        }
    }

    /// <summary>
    /// Adds Position on top of OptionViewModel; because it reads the same OrderedOption that Save
    /// updates, positions shown after a save reflect the new order.
    /// </summary>
    public class OrderedOptionViewModel : OptionViewModel
    {
        private readonly OrderedOption orderedOption;

        public OrderedOptionViewModel(OrderedOption orderedOption) : base(orderedOption)
        {
            this.orderedOption = orderedOption;
        }

        public int Position
        {
            get
            {
                return orderedOption.Position;
            }
            set
            {
                orderedOption.Position = value;
            }
        }

        public OrderedOption OrderedOption
        {
            get
            {
                return orderedOption;
            }
        }
    }

    /// <summary>
    /// Non-generic contract so bindings can reach the value, range and label without knowing the
    /// type argument.
    /// </summary>
    public abstract class IntegerItemViewModel : ConfigurationItemViewModel
    {
        public abstract ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<IntegerConfigurationItem> Item { get; }
        public abstract int IntegerValue { get; set; }
        public abstract int MinValue { get; set; }
        public abstract int MaxValue { get; set; }

        public abstract string Label { get; set; }
    }

    /// <summary>
    /// Edits one integer value within a minimum and maximum taken from the configuration item when
    /// it is constructed.
    /// </summary>
    public class IntegerItemViewModel<T> : IntegerItemViewModel
            where T : IntegerValue
    {
        public static readonly string ItemPropertyName = GetPropertyName(x => x.Item);
        public static readonly string IntegerValuePropertyName = GetPropertyName(x => x.IntegerValue);
        public static readonly string MinValuePropertyName = GetPropertyName(x => x.MinValue);
        public static readonly string MaxValuePropertyName = GetPropertyName(x => x.MaxValue);
        private readonly IntegerConfigurationItem<T> configurationItem;
        private readonly ValbeLia.IxtadorCore.Framework.Property.ViewModelProperty<T> integerConfigurationProperty;
        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<int> minValueProperty;
        private readonly ValbeLia.IxtadorCore.Framework.Property.Property<int> maxValueProperty;
        private readonly ValbeLia.IxtadorCore.Framework.Property.ViewModelPropertyFactory<IntegerItemViewModel> propertyFactory;
        private bool isChanged;

        public IntegerItemViewModel(IntegerConfigurationItem<T> configurationItem)
        {
            this.configurationItem = configurationItem;
            propertyFactory = new ValbeLia.IxtadorCore.Framework.Property.ViewModelPropertyFactory<IntegerItemViewModel>(OnPropertyChangedEvent);
            // The property holds the T object from GetValue; IntegerValue reads and writes that
            // object's Value.
            propertyFactory.CreateProperty(ItemPropertyName, configurationItem.Label, configurationItem.ToolTip, out integerConfigurationProperty, configurationItem.GetValue());
            // The minimum and maximum are copied into their own properties once; setting them
            // changes only this view model, not the item.
            propertyFactory.CreateProperty(MinValuePropertyName, out minValueProperty, configurationItem.MinValue);
            propertyFactory.CreateProperty(MaxValuePropertyName, out maxValueProperty, configurationItem.MaxValue);
        }

        public override ValbeLia.IxtadorCore.Framework.Property.IViewModelProperty<IntegerConfigurationItem> Item
        {
            get { return null; }
        }

        /// <summary>
        /// Uses the same empty-label placeholder as OptionViewModel.
        /// </summary>
        public override string Label
        {
            get
            {
                return !string.IsNullOrEmpty(configurationItem.Label)
                    ? configurationItem.Label
                    : "*" + Wpf.Properties.Resources.EmptyLinePhrase + "*";
            }
            set
            {
                configurationItem.Label = value;
            }
        }

        public string ToolTip
        {
            get
            {
                return configurationItem.ToolTip;
            }
        }

        /// <summary>
        /// Reads and writes the integer inside the T object held by the property, changing that
        /// object in place. Setting 7 over 5 sets the change flag; setting 5 again afterwards
        /// leaves it set.
        /// </summary>
        public override int IntegerValue
        {
            get
            {
                return integerConfigurationProperty.Value.Value;
            }
            // Once an assignment changes the value the flag stays set until ResetIsChanged, so a
            // binding that assigns the same value again does not clear it.
            set
            {
                isChanged = isChanged || integerConfigurationProperty.Value.Value != value;
                integerConfigurationProperty.Value.Value = value;
            }
        }

        public override int MinValue
        {
            get
            {
                return minValueProperty.Value;
            }
            set
            {
                minValueProperty.Value = value;
            }
        }

        public override int MaxValue
        {
            get
            {
                return maxValueProperty.Value;
            }
            set
            {
                maxValueProperty.Value = value;
            }
        }

        /// <summary>
        /// Passes the T object the property holds, already carrying any value set through
        /// IntegerValue, to the item.
        /// </summary>
        public override void Save()
        {
            configurationItem.SetValue(integerConfigurationProperty.Value);
        }

        private static string GetPropertyName(Expression<Func<IntegerItemViewModel, object>> propertyExpression)
        {
            return ValbeLia.IxtadorCore.Util.TypeUtil.GetPropertyName(propertyExpression);
        }
        /// <summary>
        /// Only assignments through IntegerValue count; changing MinValue or MaxValue never makes
        /// this report a change.
        /// </summary>
        public override bool IsChanged()
        {
            return isChanged;
        }
        public override void ResetIsChanged()
        {
            isChanged = false;
        }

        /// <summary>
        /// The base is disposed first, then the property factory, reached through its
        /// PropertyFactory base type.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            ((ValbeLia.IxtadorCore.Framework.Property.PropertyFactory<IntegerItemViewModel>)propertyFactory).Dispose();
        }
    }
}
