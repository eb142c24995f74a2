using System;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// Create the various derivations of <see cref="IModelProperty"/> which will be created for <see cref="IEditablePrincipal"/>s.
    /// One of the primary purpose of this factory - in addition to creating properties of the appropriate derived types - is to hook up an <see cref="PropertyChangedEventHandler"/> to each newly created <see cref="IModelProperty"/>.
    /// </summary>
    /// <typeparam name="T">The type of the <see cref="IModelProperty"/> sent to the <see cref="PropertyChangedEventHandler"/> that this factory maintains.</typeparam>
    public class SuiteCorePropertyFactory<T> : PropertyFactory<T>
    {
        /// <summary>
        /// Construct an object with a <see langword="null"/> <see cref="PropertyChangedEventHandler"/>.
        /// </summary>
        public SuiteCorePropertyFactory()
        {
        }
        /// <summary>
        /// Create an object with the specified <see cref="PropertyChangedEventHandler"/>.
        /// </summary>
        /// <param name="propertyChangedEventHandler">The event handler to be hooked up to newly created properties.</param>
        public SuiteCorePropertyFactory(PropertyChangedEventHandler propertyChangedEventHandler) : base(propertyChangedEventHandler)
        {
        }
        /// <summary>
        /// Create a property of type <see cref="PrincipalCollectionProperty{TValue}"/> with the specified name and default value provider.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="initialValue">Provides the default value for the property.</param>
        /// <returns>The new property cast to the <see cref="IModelProperty"/> interface.</returns>
        public IModelProperty CreateProperty<TValue>(string propertyName, out PrincipalCollectionProperty<TValue> property, Func<string, ObservableCollection<TValue>> initialValue)
            where TValue : class, IPrincipalCollectionValue<TValue>
        {
            // The provider is called once, with the property name, and the collection it returns
            // becomes the property's value. Passing null for both handlers means nothing is called
            // back when items are added or removed.
            property = new PrincipalCollectionProperty<TValue>(propertyName, initialValue(propertyName), null, null);
            // Every creation path ends in PostPropertyCreation, which hooks the factory's change
            // handler onto the new property. A property built without this call is never observed.
            return PostPropertyCreation(property, null);
        }
        /// <inheritdoc cref="CreateProperty{TValue}(string,out ValbeLia.IxtadorCore.Framework.Property.PrincipalCollectionProperty{TValue},System.Func{string,System.Collections.ObjectModel.ObservableCollection{TValue}})"/>
        public IModelProperty CreateProperty<TValue>(string propertyName, out PrincipalCollectionProperty<TValue> property, Func<string, ObservableCollection<TValue>> initialValue, Action<TValue> onItemAddedHandler, Action<TValue> onItemRemovedHandler)
            where TValue : class, IPrincipalCollectionValue<TValue>
        {
            // The add and remove callbacks go straight to the property. Either may be null, as in
            // the shorter overload.
            property = new PrincipalCollectionProperty<TValue>(propertyName, initialValue(propertyName), onItemAddedHandler, onItemRemovedHandler);
            return PostPropertyCreation(property, null);
        }
        /// <summary>
        /// Create a property of type <see cref="DefaultedProperty{TValue}"/> with the specified name and default value provider.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <param name="name">The name of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="valueProvider">Provides the default value for the property.</param>
        /// <param name="valueProviderProperty">the property of the default value provider that will supply the default value.</param>
        /// <returns>The new property cast to the <see cref="IModelProperty"/> interface.</returns>
        public IModelProperty CreateProperty<TValue>(string name, out DefaultedProperty<TValue> property, IValueProvider valueProvider, string valueProviderProperty, bool useDefault, TValue initialValue)
        {
            // All arguments pass through unchanged. This overload only adds the hookup that
            // PostPropertyCreation does.
            property = new DefaultedProperty<TValue>(name, valueProvider, valueProviderProperty, useDefault, initialValue);
            return PostPropertyCreation(property, null);
        }

        public void Deserialize()
        {
        }
    }
}
