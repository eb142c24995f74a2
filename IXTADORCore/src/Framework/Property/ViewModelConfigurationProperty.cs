using System;
using ValbeLia.IxtadorCore.Configurations;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// A class that associates a <see cref="Configurations.ConfigurationProperty"/> with an <see cref="IPropertyValueProvider"/>. This class
    /// allows a ConfigurationProperty and its value to be <see cref="IViewModelConfigurationProperty">viewed in a
    /// ViewModel</see>.
    /// </summary>
    public class ViewModelConfigurationProperty : IViewModelConfigurationProperty
    {
        /// <summary>
        /// This property identifies whether or not this configuration property is configured.
        /// </summary>
        public bool IsVisible => configurationProperty.IsConfigured;
        /// <summary>
        /// This property identifies where to locate this configuration property within a selection box.
        /// </summary>
        public int Position => configurationProperty.Position;

        /// <summary>
        /// This property identifies the label of this configuration property when it is rendered in a selection box.
        /// </summary>
        public string Label => configurationProperty.Label;
        /// <summary>
        /// This property supplies the value of a ConfigurationProperty to the observer.
        /// </summary>
        public object Value => valueProvider.ProvideValue();

        /// <summary>
        /// Create a ViewModelConfigurationProperty by associating the specified ConfigurationProperty with the specified value provider.
        /// </summary>
        /// <param name="configurationProperty">The <see cref="Configurations.ConfigurationProperty"/> that is presented through <see cref="Value"/>.</param>
        /// <param name="valueProvider">The <see cref="IPropertyValueProvider"/> used to supply the underlying value associated with <paramref name="configurationProperty"/>.</param>
        public ViewModelConfigurationProperty(ConfigurationProperty configurationProperty, IPropertyValueProvider valueProvider)
        {
            // Neither argument is checked. IsVisible, Position and Label dereference
            // configurationProperty, and Value and Dispose use valueProvider, so a null argument
            // fails on first use rather than here.
            this.configurationProperty = configurationProperty;
            this.valueProvider = valueProvider;
        }
        /// <summary>
        /// Implicitly disconnect this object from its underlying value.
        /// </summary>
        public void Dispose()
        {
            // This object owns both collaborators. Disposing it disposes the configuration
            // property, and also the provider when the provider is IDisposable.
            configurationProperty.Dispose();

            if (valueProvider is IDisposable disposable)
            {
                disposable.Dispose();
            }
        }

        private ConfigurationProperty configurationProperty;
        private readonly IPropertyValueProvider valueProvider;
    }
}
