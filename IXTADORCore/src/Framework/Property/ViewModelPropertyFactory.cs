using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;

namespace ValbeLia.IxtadorCore.Framework.Property
{

    /// <summary>
    /// Create the various derivations of <see cref="IViewModelProperty"/> which will be created in view models.
    /// One of the primary purpose of this factory - in addition to creating properties of the appropriate derived types - is to hook up an <see cref="PropertyChangedEventHandler"/> to each newly created <see cref="IViewModelProperty"/> when necessary.
    /// </summary>
    /// <typeparam name="TPrincipal">The type of the contents of the <see cref="PrincipalHolder{TPrincipal}"/> that view model properties will be associated with, if any.</typeparam>
    public sealed class ViewModelPropertyFactory<TPrincipal> : PropertyFactory<TPrincipal>
    {
        /// <summary>
        /// Holds only the properties made through PostPropertyCreation. These alone take part in
        /// IsChanged, ResetIsChanged, Equals, GetHashCode, ToString and Dispose.
        /// </summary>
        private readonly List<IProperty> properties;

        /// <summary>
        /// Create an object with the specified <see cref="PropertyChangedEventHandler"/>.
        /// </summary>
        /// <param name="propertyChangedEventHandler">The event handler to be hooked up to newly created properties.</param>
        public ViewModelPropertyFactory(PropertyChangedEventHandler propertyChangedEventHandler)
            : base(propertyChangedEventHandler)
        {
            // The handler is mandatory here, and a null one throws at construction. The check runs
            // after the base constructor has already received it.
            this.propertyChangedEventHandler = ArgumentUtil.VerifyMandatoryArgument(propertyChangedEventHandler, "propertyChangedEventHandler");
            properties = new List<IProperty>();
        }



        /// <summary>
        /// Create a property of type <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> with the specified name,
        /// label, tooltip and mapper object.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <typeparam name="TMappedValue">The range type of the mapper object.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="mapper">The object that maps instances of type <typeparamref name="TValue"/> to instances of type <typeparamref name="TMappedValue"/>, and back.</param>
        /// <param name="initialValue">The default value of the property. <see langword="null"/> if the default value is <c>default(<typeparamref name="TValue"/>)</c>.</param>
        /// <returns>The new property cast to the <see cref="IViewModelProperty{TValue}"/> interface.</returns>
        public IViewModelProperty<TValue> CreateProperty<TValue, TMappedValue>(string propertyName, string label, string toolTip, out MappedViewModelProperty<TValue, TMappedValue> property, Mapper<TValue, TMappedValue> mapper, TMappedValue initialValue = default)
        {
            // initialValue is of the mapped type, not TValue.
            property = new MappedViewModelProperty<TValue, TMappedValue>(propertyName, label, toolTip, mapper, initialValue);
            return PostPropertyCreation(property);
        }

        /// <summary>
        /// Create a property of type <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> with the specified name,
        /// label, tooltip and list of value choices for display in a user interface.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="valueChoices">The list of value choices.</param>
        /// <param name="initialValue">The default value of the property. <see langword="null"/> if the default value is <c>default(<typeparamref name="TValue"/>)</c>.</param>
        /// <returns>The new property cast to the <see cref="IViewModelProperty{TValue}"/> interface.</returns>
        public IViewModelProperty<TValue> CreateProperty<TValue>(string propertyName, string label, string toolTip,
            out ViewModelProperty<TValue> property, IEnumerable<TValue> valueChoices, TValue initialValue = default)
        {
            // A null valueChoices throws in the ViewModelProperty constructor.
            property = new ViewModelProperty<TValue>(propertyName, label, toolTip, valueChoices, initialValue);
            return PostPropertyCreation(property);
        }

        /// <inheritdoc cref="CreateProperty{TValue, TMappedValue}(string,string,string,out ValbeLia.IxtadorCore.Framework.Property.MappedViewModelProperty{TValue,TMappedValue},ValbeLia.IxtadorCore.Util.Mapper{TValue,TMappedValue},TMappedValue)"/>
        public IViewModelProperty<TValue> CreateProperty<TValue>(string propertyName, string label, string toolTip, out ViewModelProperty<TValue> property, TValue initialValue = default)
        {
            property = new ViewModelProperty<TValue>(propertyName, label, toolTip, initialValue);
            return PostPropertyCreation(property);
        }

        /// <inheritdoc cref="CreateProperty{TValue}(string,string,string,out ValbeLia.IxtadorCore.Framework.Property.ViewModelProperty{TValue},System.Collections.Generic.IEnumerable{TValue},TValue)"/>
        public IViewModelProperty<TValue> CreateProperty<TValue>(string propertyName, string label, string toolTip, out ViewModelProperty<TValue> property, IConstraint<TValue> constraint, TValue initialValue = default)
        {
            // The initial value is checked against the constraint at construction.
            property = new ViewModelProperty<TValue>(propertyName, label, toolTip, constraint, initialValue);
            return PostPropertyCreation(property);
        }

        /// <inheritdoc cref="CreateDefauledProperty{TValue}(string,out ValbeLia.IxtadorCore.Framework.Property.DefaultedViewModelProperty{TValue},ValbeLia.IxtadorCore.Framework.Property.DefaultedProperty{TValue},string,string,IValueProvider,string,System.Collections.Generic.IEnumerable{TValue})"/>
        public IViewModelProperty<TValue> CreateDefauledProperty<TValue>(string propertyName, out DefaultedViewModelProperty<TValue> property, DefaultedProperty<TValue> defaultedProperty, string label, string toolTip)
        {
            property = new DefaultedViewModelProperty<TValue>(propertyName, defaultedProperty, label, toolTip);
            return PostPropertyCreation(property);
        }

        /// <inheritdoc cref="CreateDefauledProperty{TValue}(string,out ValbeLia.IxtadorCore.Framework.Property.DefaultedViewModelProperty{TValue},ValbeLia.IxtadorCore.Framework.Property.DefaultedProperty{TValue},string,string,IValueProvider,string,System.Collections.Generic.IEnumerable{TValue})"/>
        public IViewModelProperty<TValue> CreateDefauledProperty<TValue>(string propertyName, out DefaultedViewModelProperty<TValue> property, DefaultedProperty<TValue> defaultedProperty, string label, string toolTip, IEnumerable<TValue> valueChoices)
        {
            property = new DefaultedViewModelProperty<TValue>(propertyName, defaultedProperty, label, toolTip, valueChoices);
            return PostPropertyCreation(property);
        }

        /// <inheritdoc cref="CreateDefauledProperty{TValue}(string,out ValbeLia.IxtadorCore.Framework.Property.DefaultedViewModelProperty{TValue},ValbeLia.IxtadorCore.Framework.Property.DefaultedProperty{TValue},string,string,IValueProvider,string,System.Collections.Generic.IEnumerable{TValue})"/>
        public IViewModelProperty<TValue> CreateDefauledProperty<TValue>(string propertyName, out DefaultedViewModelProperty<TValue> property, DefaultedProperty<TValue> defaultedProperty, string label, string toolTip, IValueProvider valueProvider, string valueProviderProperty)
        {
            property = new DefaultedViewModelProperty<TValue>(propertyName, defaultedProperty, label, toolTip, valueProvider, valueProviderProperty);
            return PostPropertyCreation(property);
        }

        /// <summary>
        /// Create a property of type <see cref="DefaultedViewModelProperty{TValue}"/>.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="defaultedProperty">The defaulted (i.e. <see cref="DefaultedProperty{TValue}"/>) property to which this object will be/is attached to. Choosing a value from <c>property</c> will set the IsEditable property of the underlying <paramref name="defaultedProperty"/> to <see langword="true"/>. Choosing the sentinal will set the IsEditable property of the underlying <paramref name="defaultedProperty"/> to <see langword="false"/>. If this property is changed from another object, this object will update accordingly.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="valueProvider">Provides the default value for the property.</param>
        /// <param name="valueProviderProperty">the property of the default value provider that will supply the default value.</param>
        /// <returns>The new property cast to the <see cref="IViewModelProperty{TValue}"/> interface.</returns>
        public IViewModelProperty<TValue> CreateDefauledProperty<TValue>(string propertyName, out DefaultedViewModelProperty<TValue> property, DefaultedProperty<TValue> defaultedProperty, string label, string toolTip, IValueProvider valueProvider, string valueProviderProperty, IEnumerable<TValue> valueChoices)
        {
            // The arguments pass through unchanged. How the sentinel choice toggles IsEditable on
            // defaultedProperty is handled by DefaultedViewModelProperty.
            property = new DefaultedViewModelProperty<TValue>(propertyName, defaultedProperty, label, toolTip, valueProvider, valueProviderProperty, valueChoices);
            return PostPropertyCreation(property);
        }

        private IViewModelProperty<TValue> PostPropertyCreation<TValue>(ViewModelProperty<TValue> property)
        {
            // The handler stays subscribed until Dispose removes it.
            property.PropertyChanged += propertyChangedEventHandler;
            properties.Add(property);
            return property;
        }

        /// <inheritdoc/>
        public override bool IsChanged()
        {
            // The base class's own state is checked first, then the properties tracked here.
            if (base.IsChanged())
            {
                return true;
            }

            // Any stops at the first changed property.
            return properties.Any(property => property.IsChanged());
        }

        /// <inheritdoc/>
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            // Every tracked property is reset, with no short-circuit.
            properties.ForEach(property => property.ResetIsChanged());
        }

        /// <inheritdoc/>
        public override bool IsChanged(string propertyName)
        {
            // A null or empty name never counts as changed, and the base is not consulted.
            if (string.IsNullOrEmpty(propertyName))
            {
                return false;
            }

            if (base.IsChanged(propertyName))
            {
                return true;
            }

            // Find returns the first match. Names are meant to be distinct, so a duplicate would
            // hide every later property with that name.
            var property = properties.Find(x => x.Name == propertyName);
            return property!= null && property.IsChanged();
        }

        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (this == obj)
            {
                return true;
            }

            // The comparison is order-sensitive. Factories holding equal properties created in a
            // different order compare unequal.
            return obj is ViewModelPropertyFactory<TPrincipal> that && base.Equals(obj) && properties.SequenceEqual(that.properties);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash combines the base hash with the properties in order, to match Equals.
                // It changes whenever a property is created, so the factory should not sit in a
                // hash-keyed collection while properties are being added.
                return ObjectUtil.CalculateHashCode(base.GetHashCode(), properties.ToArray());
            }
        }

        /// <inheritdoc/>
        public override string ToString()
        {
            return StringUtil.CommaSeparate(base.ToString(), ListUtil.ToDelimitedString(properties, ","));
        }

        /// <summary>
        /// Override to specialize this object to control data exposed to views.
        /// </summary>
        public override void Dispose()
        {
            // The base is disposed first, then the tracked properties.
            base.Dispose();

            foreach (var property in properties)
            {
                // Unhooking before disposing keeps events raised during disposal away from the
                // handler.
                property.PropertyChanged -= propertyChangedEventHandler;
                if (property is IDisposable disposable)
                {
                    disposable.Dispose();
                }
            }

            // Clearing the list makes a second Dispose a no-op.
            properties.Clear();
        }
    }

    /// <summary>
    /// Create the various derivations of <see cref="ViewModelProperty{TValue}"/> which will be created for <see cref="IPrincipal"/>s.
    /// One of the primary purpose of this factory - in addition to creating properties of the appropriate derived types - is to hook up an <see cref="PropertyChangedEventHandler"/> to each newly created <see cref="ViewModelProperty{TValue}"/>.
    /// </summary>
    /// <typeparam name="TModel">The type of <see cref="INotifyPropertyChanged"/> maintained in the <see cref="PrincipalHolder{TPrincipal}"/>. The backing store for the model holder.</typeparam>
    /// <typeparam name="TPrincipal">The type of the principal of the created properties.</typeparam>
    public sealed class ViewModelPropertyFactory<TModel, TPrincipal> : PropertyFactory<TModel, TPrincipal>
        where TModel : class, INotifyPropertyChanged
        where TPrincipal : class, INotifyPropertyChanged
    {
        private readonly PrincipalHolder<TPrincipal> principalHolder;
        private readonly PropertyChangedEventHandler propertyChangedEventHandler;

        /// <summary>
        /// Create an object with the specified arguments.
        /// </summary>
        /// <param name="principalHolder">The holder of the principal all created objects.</param>
        /// <param name="propertyChangedEventHandler">The event handler to be hooked up to newly created properties.</param>
        public ViewModelPropertyFactory(PrincipalHolder<TPrincipal> principalHolder, PropertyChangedEventHandler propertyChangedEventHandler) : base(principalHolder, propertyChangedEventHandler)
        {
            // The handler is mandatory. principalHolder is not checked here.
            this.propertyChangedEventHandler = ArgumentUtil.VerifyMandatoryArgument(propertyChangedEventHandler, "propertyChangedEventHandler");
            this.principalHolder = principalHolder;
        }

        /// <summary>
        /// Create a property of type <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> with the specfided principal property mapping from the holder, the specified label, tooltip and mapper object.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <typeparam name="TMappedValue">The range type of the mapper object.</typeparam>
        /// <param name="pExpression">The lambda expression that identifies the property of the principal in the holder that will back the new property.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="mapper">The object that maps instances of type <typeparamref name="TValue"/> to instances of type <typeparamref name="TMappedValue"/>, and back.</param>
        public void CreateProperty<TValue, TMappedValue>(Expression<Func<TPrincipal, object>> pExpression, string label, string toolTip, out MappedViewModelPrincipalProperty<TPrincipal, TValue, TMappedValue> property, Mapper<TValue, TMappedValue> mapper)
        {
            // Properties made by this factory are subscribed but never stored. Unhooking the
            // handler and disposing them is left to the caller.
            property = new MappedViewModelPrincipalProperty<TPrincipal, TValue, TMappedValue>(principalHolder, pExpression, label, toolTip, mapper);
            property.PropertyChanged += propertyChangedEventHandler;
        }

        /// <summary>
        /// Create a property of type <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> with the specified property mappings from the holder and the view model, the specified label, tooltip and mapper object.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <typeparam name="TMappedValue">The range type of the mapper object.</typeparam>
        /// <param name="pExpression">The lambda expression that identifies the property of the principal in the holder that will back the new property.</param>
        /// <param name="mExpression">The lambda expression that identifies the name of the property that this object operation will be exposed in the holder view model.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="mapper">The object that maps instances of type <typeparamref name="TValue"/> to instances of type <typeparamref name="TMappedValue"/>, and back.</param>
        public void CreateProperty<TValue, TMappedValue>(Expression<Func<TPrincipal, object>> pExpression, Expression<Func<TModel, object>> mExpression, string label, string toolTip, out MappedViewModelPrincipalProperty<TPrincipal, TValue, TMappedValue> property, Mapper<TValue, TMappedValue> mapper)
        {
            // The property is exposed under the model-side name taken from mExpression, not the
            // principal's property name. For example, with x => x.Level and m => m.DisplayLevel,
            // the property is named "DisplayLevel".
            property = new MappedViewModelPrincipalProperty<TPrincipal, TValue, TMappedValue>(principalHolder, pExpression, TypeUtil.GetPropertyName(mExpression), label, toolTip, mapper);
            property.PropertyChanged += propertyChangedEventHandler;
        }

        /// <summary>
        /// Create a property of type <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> with the specfided principal property mapping from the holder, the specified label, tooltip and list of value choices for display in a user interface.
        /// </summary>
        /// <typeparam name="TValue">The actual type of the property.</typeparam>
        /// <param name="pExpression">The lambda expression that identifies the property of the principal in the holder that will back the new property.</param>
        /// <param name="label">The label of the property.</param>
        /// <param name="toolTip">The tooltip of the property.</param>
        /// <param name="property">The new property.</param>
        /// <param name="valueChoices">The list of value choices.</param>
        public void CreateProperty<TValue>(Expression<Func<TPrincipal, object>> pExpression, string label, string toolTip, out ViewModelPrincipalProperty<TPrincipal, TValue> property, IEnumerable<TValue> valueChoices)
        {
            // valueChoices may be null here, unlike the ViewModelProperty overload.
            property = new ViewModelPrincipalProperty<TPrincipal, TValue>(principalHolder, pExpression, label, toolTip, valueChoices);
            property.PropertyChanged += propertyChangedEventHandler;
        }
    }
}
