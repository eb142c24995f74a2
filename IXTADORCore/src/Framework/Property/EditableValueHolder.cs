using System.ComponentModel;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <inheritdoc cref="NotifyPropertyChanged"/>
    /// <remarks>An instance of this object may be used as-is or - more likely - be the base class of a more sophisticated design. With this class, set <see cref="IsEditable"/> to <see langword="true" /> to allow the holder a read/write bridge to the value; otherwise, the holder acts like a read-only property.</remarks>
    public class EditableValueHolder<TValue> : ValueHolder<TValue>, IEditable
    {
        /// <summary>
        /// The name of the property that indicates if this object is editable or not.
        /// </summary>
        public const string IsEditablePropertyName = "IsEditable";

        /// <summary>
        /// Changed only through IsEditable, so every change is announced.
        /// </summary>
        private bool isEditable;

        /// <summary>
        /// A single shared instance serves all holders, because the args carry only the name.
        /// </summary>
        private static readonly PropertyChangedEventArgs IsEditableChangedEventArgs = new PropertyChangedEventArgs(IsEditablePropertyName);

        /// <summary>
        /// Create an object with the specified value and editable statuses.
        /// </summary>
        /// <param name="propertyName">The logical name of the property.</param>
        /// <param name="initialValue">The initial value of the property.</param>
        /// <param name="isEditable"><see langword="true" /> when the object is editable, otherwise <see langword="false"/>.</param>
        public EditableValueHolder(string propertyName, TValue initialValue = default, bool isEditable = true) : base(propertyName, initialValue)
        {
            this.isEditable = isEditable;
        }

        /// <summary>
        /// The value of the property. Set only when <see cref="IsEditable"/> is <see langword="true"/>.
        /// </summary>
        public override TValue Value
        {
            get =>  base.Value;
            set{
                // A write while the holder is not editable is ignored, with no exception and no
                // event. The setter gives callers no way to tell that it had no effect.
                if (!isEditable)
                {
                    return;
                }

                base.Value = value;
            }
        }

       /// <summary>
        /// The editable state of the object. The object must be editable to allow the value to be set.
        /// </summary>
        public bool IsEditable
        {
            get => isEditable;
            set
            {
                // No event is raised when the state is unchanged.
                if (isEditable == value)
                {
                    return;
                }

                isEditable = value;
                // This goes through the virtual overload, so a subclass such as ViewModelProperty
                // can rename the event.
                RaisePropertyChangedEvent(IsEditableChangedEventArgs);
            }
        }
    }
}
