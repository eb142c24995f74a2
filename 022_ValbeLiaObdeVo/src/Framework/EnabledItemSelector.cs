using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// One choice of an <see cref="EnabledItemSelector{T}"/>, which can be enabled or disabled.
    /// </summary>
    public class EnabledItem<T> : NotifyPropertyChanged, IEnabled
    {
        public const string IsEnabledPropertyName = nameof(IsEnabled);

        private bool isEnabled = true;

        public EnabledItem(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public bool IsEnabled
        {
            get => isEnabled;
            set => SetProperty(ref isEnabled, value);
        }

        public override string ToString()
        {
            return Value?.ToString() ?? string.Empty;
        }
    }

    /// <summary>
    /// A list of choices with one selected; each choice can be enabled or disabled. Raises
    /// PropertyChanged with <see cref="SelectedItemPropertyName"/> when the selection changes.
    /// </summary>
    public class EnabledItemSelector<T> : NotifyPropertyChanged
    {
        public const string SelectedItemPropertyName = nameof(SelectedItem);

        private EnabledItem<T> selectedItem;

        /// <param name="items">The choices, in the order shown.</param>
        /// <param name="disabledItems">The choices that start disabled; null for none.</param>
        public EnabledItemSelector(List<T> items, IEnumerable<T> disabledItems = null)
        {
            SelectableItems = new List<EnabledItem<T>>();
            foreach (var item in items ?? new List<T>())
            {
                AddItem(item);
            }
            foreach (var item in disabledItems ?? Enumerable.Empty<T>())
            {
                EnableItem(item, false);
            }
        }

        public List<EnabledItem<T>> SelectableItems { get; }

        public EnabledItem<T> SelectedItem
        {
            get => selectedItem;
            set => SetProperty(ref selectedItem, value);
        }

        /// <summary>
        /// Selects the choice holding the item; an item that is no choice changes nothing.
        /// </summary>
        public void SelectItem(T item)
        {
            var found = Find(item);
            if (found != null)
            {
                SelectedItem = found;
            }
        }

        /// <summary>
        /// Whether the item is a choice that is enabled, and so may be selected.
        /// </summary>
        public bool SelectEnabled(T item)
        {
            return Find(item)?.IsEnabled == true;
        }

        public void EnableItem(T item, bool isEnabled)
        {
            var found = Find(item);
            if (found != null)
            {
                found.IsEnabled = isEnabled;
            }
        }

        public bool ContainsItem(T item)
        {
            return Find(item) != null;
        }

        public void AddItem(T item)
        {
            SelectableItems.Add(new EnabledItem<T>(item));
        }

        private EnabledItem<T> Find(T item)
        {
            return SelectableItems.FirstOrDefault(selectable => Equals(selectable.Value, item));
        }
    }
}
