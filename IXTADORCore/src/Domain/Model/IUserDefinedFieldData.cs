/*
 * Declares one user-defined field entry: key, label, value and enabled flag.
 */
namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IUserDefinedFieldData
    {
        string FieldKey { get; set; }

        string Label { get; set; }

        string Value { get; set; }

        bool IsEnabled { get; set; }
    }
}
