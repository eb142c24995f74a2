using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <remarks>
    /// This class is an adornment, NOT a model.
    /// </remarks>
    /// <seealso cref="IFieldLabel"/>
    /// <seealso cref="IUserDefinedFieldData"/>
    public interface IUserDefinedFieldLabel : IFieldLabel
    {
        /// <summary>
        /// Whether the field is shown for entry.
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
