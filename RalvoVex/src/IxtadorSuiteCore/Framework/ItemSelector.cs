/*
 * Keeps a list of values in an ObservableCollection and a selected value held in a Property made
 * by a factory tied to OnPropertyChangedEvent. The constructor hands that same collection instance
 * to a MustEqualOneOf constraint on the selection property, so the constraint is built over the
 * selector's own list. Change tracking through IChanged covers only the selection, and edits to
 * SelectableItems are not seen by IsChanged.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using IChanged = ValbeLia.IxtadorCore.Framework.IChanged;

namespace ValbeLia.IxtadorSuiteCore.Framework
{
    /// <summary>
    ///     Keeps track of a single selectable collection. Allows a caller to change the selection (provided that it is valid).
    /// </summary>
    public class ItemSelector<TType> : NotifyPropertyChanged, IItemSelector<TType>, IChanged
    {
        public static readonly string SelectedItemPropertyName     = GetPropertyName(x => x.SelectedItem);
        public static readonly string SelectableItemsPropertyName = GetPropertyName(x => x.SelectableItems);
        private readonly       Property<TType>                         selectedItemPoperty;
        private readonly       ObservableCollection<TType> selectableItems;


        /// <summary>
        /// The given sequence is copied into the list once, and the MustEqualOneOf constraint
        /// takes that list.
        /// </summary>
        public ItemSelector(IEnumerable<TType> selectableItems, TType initialSelectedItem)
        {
            // A null sequence is rejected here, before it is copied.
            ArgumentUtil.VerifyMandatoryArgument(selectableItems, nameof(selectableItems));
            this.selectableItems = new ObservableCollection<TType>(selectableItems);

            PropertyFactory<ItemSelector<TType>> factory = new PropertyFactory<ItemSelector<TType>>(OnPropertyChangedEvent);
            // The constraint gets the copied collection, not the caller's sequence, so it is the
            // same list that SelectableItems exposes.
            factory.CreateProperty(SelectedItemPropertyName, out selectedItemPoperty,
                                   new MustEqualOneOf<TType>(this.selectableItems), initialSelectedItem);
        }

        public TType SelectedItem
        {
            get
            {
                return selectedItemPoperty.Value;
            }
            set
            {
                selectedItemPoperty.Value = value;                
            }
        }

        /// <summary>
        /// There is only a getter, so callers can change the items in place but cannot swap in
        /// another collection.
        /// </summary>
        public ObservableCollection<TType> SelectableItems
        {
            get
            {
                return selectableItems;
            }
        }

        private static string GetPropertyName(Expression<Func<ItemSelector<TType>, object>> propertyExpression )
        {
           return  TypeUtil.GetPropertyName(propertyExpression);
        }
        public bool IsChanged()
        {
            // Only the selection's changed state is reported, and ResetIsChanged below clears that
            // same state.
            return selectedItemPoperty.IsChanged();
        }

        public void ResetIsChanged()
        {
            selectedItemPoperty.ResetIsChanged();
        }
    }
}
