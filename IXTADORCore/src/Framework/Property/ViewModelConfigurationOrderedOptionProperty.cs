namespace ValbeLia.IxtadorCore.Framework.Property
{
    /// <summary>
    /// Identical to <see cref="ViewModelConfigurationOptionProperty"/> except this is specific to an <see cref="OrderedOption"/>.
    /// </summary>
    public class ViewModelConfigurationOrderedOptionProperty : ViewModelConfigurationOptionProperty
    {
        /// <summary>
        /// Create an element with the specified options and a <see cref="IPropertyValueProvider"/>.
        /// Optionally stipulate its visibility as well.
        /// </summary>
        /// <param name="option">The <see cref="OrderedOption"/> being held.</param>
        /// <param name="valueProvider">The value provider.</param>
        /// <param name="isVisible">(Optional) make the element visible.</param>
        public ViewModelConfigurationOrderedOptionProperty(OrderedOption option, IPropertyValueProvider valueProvider, bool isVisible = true) : base(option, valueProvider, isVisible)
        {
        }
        /// <summary>
        /// Get the ordinal position of this <see cref="Option"/> instance.
        /// </summary>
        public int Position => ((OrderedOption) optionHolder.Principal).Position;
    }
}
