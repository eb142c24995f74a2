/*
 * Holds a list of values, each wrapped in an EnabledValue that carries enabled and visible flags,
 * plus one selected wrapper taken from that list. Callers pass raw TType values, and each lookup
 * scans SelectableItems for the first wrapper whose Value equals the item. Both the selection and
 * the list are Property objects made by one factory tied to OnPropertyChangedEvent. AddItem and
 * RemoveItem edit the current collection in place, while assigning SelectableItems replaces it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Framework
{
    /// <summary>
    ///     Keeps track of a single selectable collection. Allows a caller to change the selection (provided that it is valid).
    /// </summary>
    public class EnabledItemSelector<TType> : NotifyPropertyChanged, IItemSelector<EnabledValue<TType>>
    {
        public static readonly string SelectedItemPropertyName     = GetPropertyName(x => x.SelectedItem);
        public static readonly string SelectableItemsPropertyName = GetPropertyName(x => x.SelectableItems);
        private readonly Property<EnabledValue<TType>> selectedItemProperty;
        private readonly Property<ObservableCollection<EnabledValue<TType>>> selectableItemsProperty;


        /// <summary>
        /// Every given value is wrapped with the same format string, and the selection property is
        /// created with no starting value.
        /// </summary>
        public EnabledItemSelector(IEnumerable<TType> selectableItems, string toStringFormater = null)
        {
            PropertyFactory<EnabledItemSelector<TType>> factory = new PropertyFactory<EnabledItemSelector<TType>>(OnPropertyChangedEvent);

            factory.CreateProperty(SelectedItemPropertyName, out selectedItemProperty);
            var items = new ObservableCollection<EnabledValue<TType>>(selectableItems.Select(selectableItem => new EnabledValue<TType>(selectableItem, toStringFormater)).ToList());     
            factory.CreateProperty(SelectableItemsPropertyName,out selectableItemsProperty, items);
        }

        public EnabledValue<TType> SelectedItem
        {
            get
            {
                return selectedItemProperty.Value;
            }
            set
            {
                // A value not found in the current list is ignored without error and the old
                // selection stays, while null is let through to clear the selection.
                if (value == null || selectableItemsProperty.Value.Contains(value))
                {
                    selectedItemProperty.Value = value;
                }
            }
        }

        public ObservableCollection<EnabledValue<TType>> SelectableItems
        {
            get
            {
                return selectableItemsProperty.Value;
            }
            set
            {
                // The given sequence is copied into a fresh collection, so later changes to the
                // caller's collection do not reach this selector.
                selectableItemsProperty.Value = new ObservableCollection<EnabledValue<TType>>(value);
            }
        }

        private static string GetPropertyName(Expression<Func<EnabledItemSelector<TType>, object>> propertyExpression )
        {
           return  TypeUtil.GetPropertyName(propertyExpression);
        }

        public void SelectItem(TType item)
        {
            // Enabled state is not checked here, and when no wrapper matches, the selection
            // becomes null rather than staying as it was.
            selectedItemProperty.Value = selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item));
        }

        public void EnableItem(TType item, bool isEnabled)
        {
            EnabledValue<TType> value = selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item));
            if ( value== null)
            {
                return;
            }

            value.IsEnabled = isEnabled;
        }

        public bool SelectEnabled(TType item)
        {
           // Unlike SelectItem, a missing or disabled item leaves the selection untouched and
           // returns false; for example, with A selected and B disabled, SelectEnabled(B) returns
           // false and A stays selected.
           EnabledValue<TType> value=  selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item) && x.IsEnabled);
           if (value == null)
               return false;
            selectedItemProperty.Value = value;
           return true;

        }

        public void RemoveItem(TType item)
        {
            // When nothing matches, Remove gets null, finds nothing, and the list is left as it
            // was.
            selectableItemsProperty.Value.Remove(selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item)));
        }

        public bool ContainsItem(TType item)
        {
            return selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item)) != null;
        }

        public void SetItemVisible(TType item, bool visible)
        {
            EnabledValue<TType> value = selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item));
            if (value != null)
            {
                value.IsVisibile = visible;
            }
        }

        public void AddItem(TType item)
        {
            // No duplicate check is made and the new wrapper has no format; lookups by value
            // return the first of any duplicates.
            selectableItemsProperty.Value.Add(new EnabledValue<TType>(item, null));
        }

        public bool IsEnabled(TType item)
        {
            // A value absent from the list counts as not enabled.
            EnabledValue<TType> value = selectableItemsProperty.Value.FirstOrDefault(x => x.Value.Equals(item));
            if (value == null)            
                return false;
            
               return  value.IsEnabled;
        }

    }
}
