/*
 * Declares a single settable flag telling whether an object is enabled.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IEnabled
    {
        bool IsEnabled { get; set; }
    }
}
