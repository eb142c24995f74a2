/*
 * Provides a property whose effective Value comes either from an external value provider, read
 * under a named property, or from a locally held value. The choice rests on a UseDefault flag,
 * which is kept in an inner bool property. Change notifications from the value provider are
 * relayed under this property's own name. Any change on the optional default provider reloads
 * UseDefault from that provider's flag. Serialize writes the local value and the flag under two
 * keys. Dispose detaches the handlers attached by the constructor or by SetValueProvider.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Util;
// ReSharper disable PossibleNullReferenceException

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class DefaultedProperty<TType> : Property<TType>, ISerializable, IDisposable
    {
        /// <summary>
        /// These names are resolved once for each closed generic type from the lambda expressions
        /// and are used as change-notification names.
        /// </summary>
        private static readonly string UseDefaultPropertyName = TypeUtil.GetPropertyName<DefaultedProperty<TType>>(x => x.UseDefault);
        private static readonly string LocalValuePropertyName = TypeUtil.GetPropertyName<DefaultedProperty<TType>>(x => x.LocalValue);
        private static readonly string ValuePropertyName = TypeUtil.GetPropertyName<DefaultedProperty<TType>>(x => x.Value);

        public const string Moniker = "DefaultedProperty";

        private readonly string name;
        private readonly Property<bool> useDefaultProperty;
        private readonly string valueProviderProperty;
        private TType localValue;
        private IValueProvider valueProvider;
        private IValueProvider defaultProvider;
        private PropertyFactory<DefaultedProperty<TType>> propertyFactory;

        public DefaultedProperty(string name, IValueProvider valueProvider, string valueProviderProperty, bool useDefault, TType initialValue)
            : this(name, valueProvider, valueProviderProperty, null, useDefault, initialValue)
        {
        }

        public DefaultedProperty(string name, IValueProvider valueProvider, string valueProviderProperty, IValueProvider defaultProvider,
            bool useDefault, TType initialValue)
            : base(name, initialValue)
        {
            this.name = name;
            this.valueProviderProperty = valueProviderProperty;
            this.valueProvider = valueProvider;
            this.defaultProvider = defaultProvider;
            this.localValue = initialValue;

            if (valueProvider is INotifyPropertyChanged)
                (valueProvider as INotifyPropertyChanged).PropertyChanged += OnValueProviderPropertyChanged;

            propertyFactory = new PropertyFactory<DefaultedProperty<TType>>(OnPropertyChangedEvent);
            // UseDefault starts true only when it is requested and a value provider exists. For
            // example, useDefault true with a null provider gives false, so Value reads the local
            // value.
            propertyFactory.CreateProperty(UseDefaultPropertyName, out useDefaultProperty, useDefault && valueProvider != null);

            // This subscription follows the creation of useDefaultProperty because its handler
            // writes UseDefault, which reads and writes that inner property.
            if (this.defaultProvider != null && this.defaultProvider is INotifyPropertyChanged)
                (this.defaultProvider as INotifyPropertyChanged).PropertyChanged += OnDefaultProviderPropertyChanged;
        }

        private void OnValueProviderPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            RaisePropertyChangedEvent(name);
        }

        private void OnDefaultProviderPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // The flag is reread from the default provider under the UseDefault name whatever
            // property changed there, and each reread raises the notifications in the UseDefault
            // setter.
            UseDefault = defaultProvider.GetValue<bool>(UseDefaultPropertyName);
        }

        public bool UseDefault
        {
            get { return useDefaultProperty.Value; }
            set
            {
                // After the flag is stored, both Value and this property's own name are raised,
                // because the effective value may have switched source.
                useDefaultProperty.Value = value;
                RaisePropertyChangedEvent(ValuePropertyName);
                RaisePropertyChangedEvent(name);
            }
        }

        public TType LocalValue
        {
            get
            {
                return localValue;
            }
            set
            {
                localValue = value;
                RaisePropertyChangedEvent(LocalValuePropertyName);
                RaisePropertyChangedEvent(ValuePropertyName);
                RaisePropertyChangedEvent(name);
            }
        }

        public override TType Value
        {
            // The provider is read under valueProviderProperty, not under this property's name.
            // The setter writes only the local value and raises no event; use LocalValue to notify
            // listeners.
            get { return UseDefault && valueProvider != null ? valueProvider.GetValue<TType>(valueProviderProperty) : localValue; }
            set { localValue = value; }
        }

        /// <summary>
        /// Moves the change subscription from the old provider to the new one and announces a
        /// possible new effective value. UseDefault is not recomputed here, so a flag that started
        /// false because no provider existed stays false.
        /// </summary>
        public void SetValueProvider(IValueProvider valueProvider)
        {
            if (this.valueProvider is INotifyPropertyChanged)
                (this.valueProvider as INotifyPropertyChanged).PropertyChanged -= OnValueProviderPropertyChanged;
            this.valueProvider = valueProvider;
            if (valueProvider is INotifyPropertyChanged)
                (valueProvider as INotifyPropertyChanged).PropertyChanged += OnValueProviderPropertyChanged;
            RaisePropertyChangedEvent(ValuePropertyName);
            RaisePropertyChangedEvent(name);
        }

        /// <summary>
        /// Only the local value is written, never the provider's value, together with the flag
        /// under the key built by DefaultPropertyHelper, e.g. "Width" and "UseDefaultWidth".
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            serializer.WriteValue(name, localValue);
            serializer.WriteValue(DefaultPropertyHelper.GetUseDefaultValuePropertyName(name), useDefaultProperty.Value);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();

            if (valueProvider is INotifyPropertyChanged)
                (valueProvider as INotifyPropertyChanged).PropertyChanged -= OnValueProviderPropertyChanged;

            INotifyPropertyChanged notifyDefaultValueProvider = defaultProvider as INotifyPropertyChanged;
            if (notifyDefaultValueProvider != null)
                notifyDefaultValueProvider.PropertyChanged -= OnDefaultProviderPropertyChanged;

            // The local value is reset after every handler has been detached.
            localValue = default(TType);
        }
    }
}
