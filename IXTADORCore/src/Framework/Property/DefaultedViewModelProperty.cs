/*
 * Keeps an editable copy of a DefaultedProperty's local value and use-default flag in two
 * factory-made properties, both seeded from the backing property at construction. Value reads from
 * the optional value provider while UseDefault is set, and from the local copy otherwise. Every
 * write goes only to the local copy. IsChanged asks both copies, and SaveChanges pushes both back
 * to the backing property. Any change to either copy re-raises Value, so bindings refresh the
 * shown value.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;
// ReSharper disable PossibleNullReferenceException

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// Editing copy of a DefaultedProperty: changes stay here until SaveChanges copies them back,
    /// which allows IsChanged checks and cancelling.
    /// </summary>
    public class DefaultedViewModelProperty<T> : ViewModelProperty<T>
    {
        /// <summary>
        /// The names are resolved once for each closed generic type and are used to raise change
        /// events under the public property names.
        /// </summary>
        public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<DefaultedViewModelProperty<T>>(x => x.Value);
        public static readonly string LocalValuePropertyName = TypeUtil.GetPropertyName<DefaultedViewModelProperty<T>>(x => x.LocalValue);
        public static readonly string UseDefaultPropertyName = TypeUtil.GetPropertyName<DefaultedViewModelProperty<T>>(x => x.UseDefault);

        /// <summary>
        /// Both copies are created through propertyFactory, so their changes are reported through
        /// this instance's OnPropertyChangedEvent.
        /// </summary>
        private readonly Property<T> localValueProperty;
        private readonly Property<bool> useDefaultProperty;
        /// <summary>
        /// The backing property is read only in the constructors and written only in SaveChanges,
        /// so edits do not reach it until then.
        /// </summary>
        private readonly DefaultedProperty<T> defaultedProperty;
        private readonly IValueProvider valueProvider;
        private readonly string valueProviderProperty;
        private PropertyFactory<DefaultedViewModelProperty<T>> propertyFactory;

        /// <summary>
        /// These constructors take no value provider, so Value always shows the local value.
        /// </summary>
        public DefaultedViewModelProperty(string propertyName, DefaultedProperty<T> defaultedProperty, string label, string toolTip) :
            base(propertyName, label, toolTip, default(T), true)
        {
            this.defaultedProperty = defaultedProperty;

            // The factory forwards changes on the copies to this instance's own change
            // notification.
            propertyFactory = new PropertyFactory<DefaultedViewModelProperty<T>>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(LocalValuePropertyName, out localValueProperty, defaultedProperty.LocalValue);
            propertyFactory.CreateProperty(UseDefaultPropertyName, out useDefaultProperty, defaultedProperty.UseDefault);
            // A flag change re-raises Value, even when it is made directly on useDefaultProperty,
            // because it may switch the source of the shown value.
            useDefaultProperty.PropertyChanged += OnUseDefaultPropertyChanged;
        }

        /// <summary>
        /// The base receives the choices, while the edit copies are seeded exactly as in the other
        /// constructors.
        /// </summary>
        public DefaultedViewModelProperty(string propertyName, DefaultedProperty<T> defaultedProperty, string label, string toolTip, IEnumerable<T> valueChoices) :
            base(propertyName, label, toolTip, valueChoices, default(T))
        {
            this.defaultedProperty = defaultedProperty;

            propertyFactory = new PropertyFactory<DefaultedViewModelProperty<T>>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(LocalValuePropertyName, out localValueProperty, defaultedProperty.LocalValue);
            propertyFactory.CreateProperty(UseDefaultPropertyName, out useDefaultProperty, defaultedProperty.UseDefault);
            useDefaultProperty.PropertyChanged += OnUseDefaultPropertyChanged;
        }

        public DefaultedViewModelProperty(string propertyName, DefaultedProperty<T> defaultedProperty,
                                            string label, string toolTip, IValueProvider valueProvider, 
                                            string valueProviderProperty) :
            base(propertyName, label, toolTip, default(T), true)
        {
            this.defaultedProperty = defaultedProperty;
            this.valueProvider = valueProvider;
            this.valueProviderProperty = valueProviderProperty;

            propertyFactory = new PropertyFactory<DefaultedViewModelProperty<T>>(OnPropertyChangedEvent);
            // Starts from the backing property's current state, so IsChanged reports edits made
            // since construction.
            propertyFactory.CreateProperty(LocalValuePropertyName, out localValueProperty, defaultedProperty.LocalValue);
            propertyFactory.CreateProperty(UseDefaultPropertyName, out useDefaultProperty, defaultedProperty.UseDefault);
            useDefaultProperty.PropertyChanged += OnUseDefaultPropertyChanged;
        }

        public DefaultedViewModelProperty(string propertyName, DefaultedProperty<T> defaultedProperty,
                                            string label, string toolTip, IValueProvider valueProvider,
                                            string valueProviderProperty, IEnumerable<T> valueChoices) :
            this(propertyName, defaultedProperty, label, toolTip, valueProvider, valueProviderProperty)
        {
            // A null choices argument is rejected; ToList takes a snapshot, so later changes to
            // the source sequence are not seen.
            this.valueChoices = ArgumentUtil.VerifyMandatoryArgument(valueChoices, "valueChoices").ToList();
        }

        public T LocalValue
        {
            get { return localValueProperty.Value; }
            set
            {
                localValueProperty.Value = value;
                // Value is raised as well because, while UseDefault is false, the shown value is
                // the local value.
                RaisePropertyChangedEvent(ValuePropertyName);
            }
        }

        public bool UseDefault
        {
            get { return useDefaultProperty.Value; }
            set 
            {
                // Value is raised here as well as by the subscription, so a flag change notifies
                // Value twice.
                useDefaultProperty.Value = value;
                RaisePropertyChangedEvent(ValuePropertyName);
            }
        }

        public override T Value
        {
            // With no provider the local value is shown even when UseDefault is set.
            get { return (UseDefault && valueProvider != null ? valueProvider.GetValue<T>(valueProviderProperty) : LocalValue); }
            // Writing Value edits only the local copy. While UseDefault is set and a provider
            // exists, the shown value stays the provider's value until the flag is cleared.
            set { 
                LocalValue = value;
                RaisePropertyChangedEvent(ValuePropertyName);
            }
        }

        public bool IsChanged()
        {
            // The result is true if either copy reports a change, for example when only the flag
            // was toggled and the local value was left alone.
            return (localValueProperty.IsChanged() || useDefaultProperty.IsChanged());
        }

        /// <summary>
        /// Writes the local value before the flag; each assignment raises change events on the
        /// backing property.
        /// </summary>
        public void SaveChanges()
        {
            defaultedProperty.LocalValue = localValueProperty.Value;
            // The backing UseDefault setter raises its own Value and name events, so listeners on
            // the backing property see the switch after the new local value is already in place.
            defaultedProperty.UseDefault = useDefaultProperty.Value;
        }

        private void OnUseDefaultPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // The sender and arguments are ignored, because any change to the flag affects only
            // which value Value returns.
            RaisePropertyChangedEvent(ValuePropertyName);
        }

        /// <summary>
        /// Tears down the base property first, then the factory, then the use-default subscription.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            useDefaultProperty.PropertyChanged -= OnUseDefaultPropertyChanged;
        }
    }
}
