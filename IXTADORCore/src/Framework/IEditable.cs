/*
 * Declares a single settable flag telling whether an object may be edited.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IEditable
    {
        bool IsEditable { get; set; }
    }
}
