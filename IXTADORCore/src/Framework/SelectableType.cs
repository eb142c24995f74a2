/*
 * Adds a selection flag to values and manages a list of such flagged values. SelectableItem keeps
 * its value through its base class and creates an IsSelected property, initially false, through a
 * property factory wired to the change notification handler, so changing the selection raises a
 * notification. SelectableItems wraps each input value in a SelectableItem when it is built and
 * stores that list in a single property. Its views and its select methods all work on that same
 * list, so a selection made through one is seen by the others.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    public class SelectableItem<TValue> : Property.ValueHolder<TValue>, ISelectable, IDisposable
    {
        public static readonly string
            IsSelectedPropertyName =
                GetPropertyName ( x => x.IsSelected );

        private readonly Property<bool>
            isSelectedProperty;

        private PropertyFactory<SelectableItem<TValue>>
            propertyFactory;

        public SelectableItem ( TValue value )
            : base ( value )
        {
            // Passing OnPropertyChangedEvent makes changes to IsSelected raise notifications
            // through this item.
            propertyFactory = new PropertyFactory<SelectableItem<TValue>> ( OnPropertyChangedEvent );
            // Every item starts unselected.
            propertyFactory.CreateProperty ( IsSelectedPropertyName,
                             out isSelectedProperty,
                             false );
        }

        #region ISelectable Members

        public bool IsSelected
        {
            get { return isSelectedProperty.Value; }
            set { isSelectedProperty.Value = value; }
        }

        #endregion

        #region IDisposable Members

        public void Dispose ()
        {
            propertyFactory.Dispose ();
        }

        #endregion

        private static string GetPropertyName ( Expression<Func<SelectableItem<TValue>, object>> propertyExpression )
        {
            return TypeUtil.GetPropertyName ( propertyExpression );
        }
    }

    /// <summary>
    ///     Represents a collection of items and a subset of items.
    /// </summary>
    public class SelectableItems<TType> : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Built from the AllItems expression, yet used as the name of the property that stores the
        /// wrapped list.
        /// </summary>
        public static readonly string
            ItemsPropertyName =
                GetPropertyName ( x => x.AllItems );

        private readonly Property<List<SelectableItem<TType>>>
            itemsPoperty;

        private PropertyFactory<SelectableItems<TType>>
            propertyFactory;

        /// <summary>
        ///     Initializes a new <see cref="SelectableItems{TType}" />.
        /// </summary>
        /// <param name="selectableItems">The selectable items.</param>
        public SelectableItems ( List<TType> selectableItems )
        {
            propertyFactory = new PropertyFactory<SelectableItems<TType>> ( OnPropertyChangedEvent );
            var items = new List<SelectableItem<TType>> ();
            // A null input gives an empty list, so the views below never see null.
            if ( selectableItems != null )
            {
                // Each value gets its own wrapper, so duplicate values become separate items that
                // can be selected independently.
                items.AddRange ( selectableItems.Select ( selectableItem => new SelectableItem<TType> ( selectableItem ) ) );
            }
            propertyFactory.CreateProperty ( ItemsPropertyName,
                             out itemsPoperty,
                             items );
        }

        /// <summary>
        ///     Gets the items.
        /// </summary>
        /// <value>
        ///     The items.
        /// </value>
        public IEnumerable<SelectableItem<TType>> Items
        {
            // Returns the stored list itself, so callers see the current items and their flags.
            get { return itemsPoperty.Value; }
        }

        /// <summary>
        ///     Gets all items.
        /// </summary>
        /// <value>
        ///     All items.
        /// </value>
        public IEnumerable<TType> AllItems
        {
            // Both value views are lazy queries: they read the list and its flags when enumerated,
            // not when the property is read.
            get { return itemsPoperty.Value.AsEnumerable ().Select ( x => x.Value ); }
        }

        /// <summary>
        ///     Gets the selected items.
        /// </summary>
        public IEnumerable<TType> SelectedItems
        {
            // Selected values come out in list order; for example, if the values A, B and C have B
            // and C selected, the view yields B, C.
            get { return itemsPoperty.Value.AsEnumerable ().Where ( x => x.IsSelected ).Select ( x => x.Value ); }
        }

        private static string GetPropertyName ( Expression<Func<SelectableItems<TType>, object>> propertyExpression )
        {
            return TypeUtil.GetPropertyName ( propertyExpression );
        }

        /// <summary>
        ///     Selects all.
        /// </summary>
        public void SelectAll ()
        {
            foreach ( SelectableItem<TType> item in itemsPoperty.Value )
            {
                item.IsSelected = true;
            }
        }

        /// <summary>
        ///     Unselects all.
        /// </summary>
        public void UnselectAll ()
        {
            foreach ( SelectableItem<TType> item in itemsPoperty.Value )
            {
                item.IsSelected = false;
            }
        }

        /// <summary>
        ///     Selects the type of the item.
        /// </summary>
        /// <param name="item">The item.</param>
        public void SelectItem ( TType item )
        {
            // Selection only adds: items that are already selected stay selected. Every item whose
            // value equals the argument is selected, including duplicates, and an item holding a
            // null value throws when compared.
            foreach ( SelectableItem<TType> selectableItem in itemsPoperty.Value.Where ( selectableItem =>
                                                                                         selectableItem.Value.Equals (
                                                                                             item ) ) )
            {
                selectableItem.IsSelected = true;
            }
        }

        public void Dispose()
        {
            // The factory is disposed first, then each wrapper, which disposes that item's own
            // factory.
            propertyFactory.Dispose();
            foreach (var item in Items)
                item.Dispose();
        }
    }
}
