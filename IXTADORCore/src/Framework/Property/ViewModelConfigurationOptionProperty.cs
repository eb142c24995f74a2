using System;
using ValbeLia.IxtadorCore.Util;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// A class that associates an <see cref="Option"/> with an <see cref="IPropertyValueProvider"/>
    /// Optionally makes the option visible in a user interface via the <see cref="IsVisible"/> property of this class.
    /// This class represents a juncture between the Model and the View.
    /// Both views and view models use elements of this class to manage the configuration of the software system.
    /// </summary>
    public class ViewModelConfigurationOptionProperty : NotifyPropertyChanged,
        IViewModelConfigurationProperty
    {
        /// <summary>
        /// This property identifies whether or not the option is visible in a user interface.
        /// However, this class still exposes the <see cref="Value"/> in the event it should actually be visible in the user interface but is not.
        /// </summary>
        public bool IsVisible => isVisibleProperty.Value;

        /// <summary>
        /// Return the label in the corresponding option.
        /// </summary>
        public string Label => optionHolder.Principal.Label;

        /// <summary>
        /// Return the value specificed by the <see cref="IPropertyValueProvider"/>.
        /// </summary>
        public object Value
        {
            // Value has no equality check. Every assignment raises a change notification, even one
            // that repeats the current value.
            get => val;
            set
            {
                val = value;
                RaisePropertyChangedEvent("Value");
            }
        }

        /// <summary>
        /// Create an element with the specified options and a <see cref="IPropertyValueProvider"/>.
        /// Optionally stipulate its visibility as well.
        /// </summary>
        /// <param name="option">The <see cref="Option"/> being held.</param>
        /// <param name="valueProvider">The value provider.</param>
        /// <param name="isVisible">(Optional) make the element visible</param>
        /// <remarks>You can use <see cref="PropertyFactoryExtensions.CreatePropertyValueProvider{TValueHolder}"/> to create a valid value provider.</remarks>
        public ViewModelConfigurationOptionProperty(Option option, IPropertyValueProvider valueProvider, bool isVisible = true)
        {
            // The holder has to exist before the factory, because the factory binds to it.
            optionHolder = new PrincipalHolder<Option>(option);
            // OnPropertyChangedEvent re-raises the events of the created properties as this
            // object's own PropertyChanged.
            propertyFactory = new PropertyFactory<ViewModelConfigurationOptionProperty, Option>(optionHolder, OnPropertyChangedEvent);

            // Visibility is backed by the option's IsSelected and surfaced under this object's
            // IsVisible name.
            propertyFactory.CreateProperty<bool>(x => x.IsSelected, m => m.IsVisible, out isVisibleProperty);
            // The linked property is a read/write bridge, so this assignment sets the option's
            // IsSelected from the constructor argument.
            isVisibleProperty.Value = isVisible;

            this.valueProvider = valueProvider;

            // A null provider is accepted. Value then stays null and no subscription is made.
            if (this.valueProvider != null)
            {
                // The handler is subscribed and then the first value is pulled. After that, every
                // ValueChanged refreshes Value through OnValueChanged.
                this.valueProvider.ValueChanged += OnValueChanged;
                Value = valueProvider.ProvideValue();
            }
        }

        private static string GetPropertyName(Expression<Func<ViewModelConfigurationOptionProperty, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void OnValueChanged()
        {
            Value = valueProvider.ProvideValue();
        }

        /// <inheritdoc/>
        public virtual void Dispose()
        {
            // The handler is unhooked before disposing, so anything raised during disposal does
            // not reach this object's listeners.
            isVisibleProperty.PropertyChanged -= OnPropertyChangedEvent;
            isVisibleProperty.Dispose();

            optionHolder.Dispose();

            // This object owns the provider. It unsubscribes from it and, when the provider is
            // IDisposable, disposes it. A provider shared with another live object would be
            // disposed under it.
            if (valueProvider != null)
            {
                valueProvider.ValueChanged -= OnValueChanged;
                if (valueProvider is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            // The factory is disposed last, after the objects that were made through it.
            propertyFactory.Dispose();
        }

        private static readonly string IsVisiblePropertyName = GetPropertyName(x => x.IsVisible);
        /// <summary>
        /// The holder of the principal that backs this provider.
        /// </summary>
        protected PrincipalHolder<Option> optionHolder;
        /// <summary>
        /// The property that determines if the object is visible.
        /// </summary>
        protected PrincipalProperty<Option, bool> isVisibleProperty;
        private PropertyFactory<ViewModelConfigurationOptionProperty, Option> propertyFactory;
        private object val;
        private readonly IPropertyValueProvider valueProvider;
    }
}
