using System;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework.Constraints;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// Class that encapsulates a single property in a View Model.
    /// It is intended to be used in conjunction with <see cref="ViewModelPropertyFactory"/> for its creation needs.
    /// Additionally, <see cref="ViewModelPropertyFactory"/> helps to control the exposure of data in this class to
    /// views.
    /// </summary>
    /// <typeparam name="TValue">The type of the value in this property.</typeparam>
    /// <remarks>Other types of view model properties derived from this type are allowed. Use <see cref="MappedViewModelProperty{TValue,TMappedValue}"/> when a mapping bteween two types is required.</remarks>
    public class ViewModelProperty<TValue> : EditableValueHolder<TValue>, IViewModelProperty<TValue>
    {
        /// <summary>
        /// Both names are resolved once per closed generic type from the lambdas, so renaming Label
        /// or ToolTip keeps the event names in step.
        /// </summary>
        private static readonly string LabelPropertyName = TypeUtil.GetPropertyName<ViewModelProperty<TValue>>(x => x.Label);
        private static readonly string ToolTipPropertyName = TypeUtil.GetPropertyName<ViewModelProperty<TValue>>(x => x.ToolTip);
        /// <summary>
        /// Holds the logical name. The same instance is re-raised for every notification that goes
        /// through the virtual RaisePropertyChangedEvent overload.
        /// </summary>
        private readonly PropertyChangedEventArgs propertyNameChangedEventArgs;
        /// <summary>
        /// The list of values when this property is being displayed in a user interface.
        /// The view will allow the user to choose one of values in this list.
        /// </summary>
        protected List<TValue> valueChoices;
        private string label;
        private string toolTip;
        /// <summary>
        /// Set only by a notification named ValuePropertyName, and cleared only by ResetIsChanged.
        /// </summary>
        private bool isChanged;
        /// <summary>
        /// Stays null when the property is built by a constructor that takes no constraint.
        /// </summary>
        private readonly IConstraint<TValue> constraint;

        /// <summary>
        /// Create a ViewModelProperty object using the specified arguments.
        /// </summary>
        /// <param name="propertyName">The name of the logical property this object is representing.</param>
        /// <param name="label">The user interface label corresponding to the property.</param>
        /// <param name="toolTip">The tooltip corresponding to the property.</param>
        /// <param name="initialValue">The default value of the property. When <see langword="null"/>, the default value is <c>default(<typeparamref name="TValue"/>)</c>.</param>
        /// <param name="isEditable"><see langword="true"/> when the object is editable with respect to its <see cref="Value"/> property, otherwise <see langword="false"/>.</param>
        public ViewModelProperty(string propertyName, string label, string toolTip, TValue initialValue = default, bool isEditable = true) : base(propertyName, initialValue, isEditable)
        {
            this.label = ArgumentUtil.VerifyMandatoryArgument(label, "label");
            this.toolTip = ArgumentUtil.VerifyMandatoryArgument(toolTip, "toolTip");
            // The event args are built once and reused for every notification that is routed
            // through Name.
            this.propertyNameChangedEventArgs = new PropertyChangedEventArgs(ArgumentUtil.VerifyMandatoryArgument(propertyName, "propertyName"));
            // A new property starts unchanged, whatever its initial value.
            this.isChanged = false;
        }

        /// <summary>
        /// Create a ViewModelProperty object using the specified arguments.
        /// </summary>
        /// <param name="propertyName">The name of the logical property this object is representing.</param>
        /// <param name="label">The user interface label corresponding to the property.</param>
        /// <param name="toolTip">The tooltip corresponding to the property.</param>
        /// <param name="valueChoices">The list of values the view may allow a user to choose from. <see langword="null"/> is not valid.</param>
        /// <param name="initialValue">The default value of the property. When <see langword="null"/>, the default value is <c>default(<typeparamref name="TValue"/>)</c>.</param>
        public ViewModelProperty(string propertyName, string label, string toolTip, IEnumerable<TValue> valueChoices, TValue initialValue = default) : this(propertyName, label, toolTip, initialValue)
        {
            // valueChoices must not be null. It is copied into a list, so later changes to the
            // caller's sequence don't affect the choices, and Dispose can clear the copy. The
            // initial value is not checked against the choices.
            ArgumentUtil.VerifyMandatoryArgument(valueChoices, "valueChoices");
            this.valueChoices = valueChoices.ToList();
        }

        /// <summary>
        /// Create a ViewModelProperty object using the specified arguments.
        /// </summary>
        /// <param name="propertyName">The name of the logical property this object is representing.</param>
        /// <param name="label">The user interface label corresponding to the property.</param>
        /// <param name="toolTip">The tooltip corresponding to the property.</param>
        public ViewModelProperty(string propertyName, string label, string toolTip, IConstraint<TValue> constraint) : this(propertyName, label, toolTip, ConstraintUtil.Verify(constraint, default(TValue)), true)
        {
            // The initial value has already gone through ConstraintUtil.Verify in the chained
            // call. The field is set afterwards and applies to later writes to Value.
            this.constraint = constraint;
        }

        /// <summary>
        /// Create a ViewModelProperty object using the specified arguments.
        /// </summary>
        /// <param name="propertyName">The name of the logical property this object is representing.</param>
        /// <param name="label">The user interface label corresponding to the property.</param>
        /// <param name="toolTip">The tooltip corresponding to the property.</param>
        /// <param name="initialValue">The default value of the property. When <see langword="null"/>, the default value is <c>default(<typeparamref name="TValue"/>)</c>.</param>
        public ViewModelProperty(string propertyName, string label, string toolTip, IConstraint<TValue> constraint, TValue initialValue) : this(propertyName, label, toolTip, ConstraintUtil.Verify(constraint, initialValue), true)
        {
            // Same as above: the initial value was verified in the chained call, and this field
            // governs later writes.
            this.constraint = constraint;
        }

        /// <summary>
        /// Return the label of this property.
        /// </summary>
        public string Label
        {
            get => label;
            set
            {
                // An unchanged label raises no event. The string comparison is ordinal.
                if (label == value)
                {
                    return;
                }
                label = value;
                // The string overload goes straight to the raise, not through the virtual
                // override. Listeners therefore see "Label", not Name, and isChanged is not
                // touched.
                RaisePropertyChangedEvent(LabelPropertyName);
            }
        }

        /// <summary>
        /// Return the tooltip of this property.
        /// </summary>
        public string ToolTip
        {
            get => toolTip;
            set
            {
                // An unchanged tooltip raises no event.
                if (toolTip == value)
                {
                    return;
                }
                toolTip = value;
                RaisePropertyChangedEvent(ToolTipPropertyName);
            }
        }

        /// <summary>
        /// Return the list of value choices of this property in a user interface.
        /// </summary>
        public IEnumerable<TValue> ValueChoices { get => valueChoices; set => valueChoices = value.ToList(); }

        /// <summary>
        /// Return the logical name of this property. This property must distinctly identify this property.
        /// </summary>
        public string Name => propertyNameChangedEventArgs.PropertyName;

        /// <summary>
        /// Return <see langword="false"/>.
        /// </summary>
        public bool IsEmpty => false;

        /// <summary>
        /// The value of the property.
        /// Set only when <see cref="Property.EditableValueHolder{TValue}.IsEditable"/> is <see langword="true"/>.
        /// This property must not be <see langword="null"/>.
        /// <see cref="Label"/>, <see cref="ToolTip"/> and <see cref="ValueChoices"/> are associated with this value.
        /// </summary>
        /// <exception cref="ArgumentNullException">The specified value was <see langword="null"/>.</exception>
        public override TValue Value
        {
            get => base.Value;
            set
            {
                // A write while the property is not editable is dropped silently. The constraint
                // is not evaluated and no event is raised.
                if (!IsEditable)
                {
                    return;
                }

                // The value goes through ConstraintUtil.Verify first, and whatever that returns is
                // what gets stored.
                base.Value = ConstraintUtil.Verify(constraint, value);
            }
        }

        /// <summary>
        /// Call this method to forward a <see cref="PropertyChangedEventArgs"/> - supplied by this caller - to listeners.
        /// <seealso cref="PropertyChanged"/>
        /// </summary>
        /// <param name="propertyChangedEventArgs">The object whose <see cref="PropertyChangedEventArgs.PropertyName"/> will be used to gain access to setter method of the specified property.</param>
        /// <remarks>This method overrides its counterpart in <see cref="EditableValueHolder{TValue}"/> and places a different instance of <see cref="PropertyChangedEventArgs"/> on the event queue. This original instance provided by the caller is thrown away in favor of the one maintained internally to ensure that there is no logical name conflict. See <see cref="Name"/>.</remarks>
        protected override void RaisePropertyChangedEvent(PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only a notification named ValuePropertyName marks the property as changed.
            if (ValuePropertyName == propertyChangedEventArgs.PropertyName)
            {
                isChanged = true;
            }
            // Whatever the incoming name, the event goes out under Name. For example, an
            // IsEditable change on a property named "Volume" reaches listeners as "Volume".
            base.RaisePropertyChangedEvent(propertyNameChangedEventArgs);
        }

        /// <summary>
        /// Notify whether this property has been changed since the most recent call to <see cref="ResetIsChanged"/>.
        /// </summary>
        /// <returns>Return <see langword="true"/> when the value has been changed, otherwise return <see langword="false"/>.</returns>
        public bool IsChanged()
        {
            // The property's own flag is checked first. Otherwise, a value that is a sequence of
            // IChanged counts as changed when any non-null element is changed. An empty sequence
            // counts as unchanged.
            if (isChanged)
            {
                return true;
            }
            return (Value is IEnumerable<IChanged> clones) && clones.Any(element => element != null && element.IsChanged());
        }

        /// <summary>
        /// Clear the changed status of this property. See <see cref="IsChanged"/>.
        /// </summary>
        public void ResetIsChanged()
        {
            // Elements are reset as well, so IsChanged returns false until the next change.
            isChanged = false;
            if ((Value is IEnumerable<IChanged> clones))
            {
                foreach (var element in clones.Where(element => element != null))
                {
                    element.ResetIsChanged();
                }
            }
        }

        /// <summary>
        /// Dispose of resources of other types. Specifically, dispose the <see langword="IDisposable"/> items, if any,
        /// in <see cref="valueChoices"/>.
        /// </summary>
        public virtual void Dispose()
        {
            // The property owns its choices and disposes every disposable one. Clearing afterwards
            // makes a second Dispose a no-op. Properties built without choices hold null here.
            if (valueChoices != null)
            {
                foreach (var obj in valueChoices)
                {
                    if (obj is IDisposable disposable)
                    {
                        disposable.Dispose();
                    }
                }
                valueChoices.Clear();
            }
        }
    }
}
