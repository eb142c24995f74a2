/*
 * Wraps a ListConfigurationItem over an Enumeration type as a view model with one bindable
 * property, Item. Its choices are the keys of the item's Mapper and its start value is the item's
 * current value. Save writes the edited value back, and the change-tracking methods defer to that
 * property.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace Ixtador.Wpf.Model
{
    /// <summary>
    /// The non-generic base lets callers hold these items without knowing the enumeration type.
    /// </summary>
    abstract public class ListItemViewModel : ConfigurationItemViewModel
    {
        protected ListItemViewModel()
        {

        }
    }


    /// <summary>
    /// Works for Enumerations
    /// </summary>
    public class ListItemViewModel<T> : ListItemViewModel where T : Enumeration<T>
    {
        /// <summary>
        /// Computed once per closed type from the Item lambda and used as the property's name when
        /// it is created.
        /// </summary>
        public static readonly string ItemPropertyName = GetPropertyName(x => x.Item);

        private readonly ListConfigurationItem<T> configurationItem;
        private readonly ViewModelProperty<T> enumerationProperty;
        private ViewModelPropertyFactory<ListItemViewModel<T>> propertyFactory;

        public ListItemViewModel(ListConfigurationItem<T> configurationItem)
        {
            this.configurationItem = configurationItem;
            // The factory receives OnPropertyChangedEvent and is kept in a field so it can be
            // disposed with this view model.
            propertyFactory = new ViewModelPropertyFactory<ListItemViewModel<T>>(OnPropertyChangedEvent);
            // The readonly property field is filled through the out parameter, so it can only be
            // assigned here in the constructor.
            propertyFactory.CreateProperty(ItemPropertyName, configurationItem.Label, configurationItem.ToolTip, out enumerationProperty, configurationItem.Mapper.Keys, configurationItem.GetValue());
        }

        public IViewModelProperty<T> Item
        {
            get { return enumerationProperty; }
        }


        public override void Save()
        {
            configurationItem.SetValue(enumerationProperty.Value);
        }

        public override bool IsChanged()
        {
            return enumerationProperty.IsChanged();
        }

        public override void ResetIsChanged()
        {
            enumerationProperty.ResetIsChanged();
        }

        private static string GetPropertyName(Expression<Func<ListItemViewModel<T>, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The factory is disposed after the base class.
            propertyFactory.Dispose();
        }
    }
}
