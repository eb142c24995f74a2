/*
 * Holds a single value of TValue that can be read and replaced.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IValueHolder<TValue>
    {
        TValue Value { get; set; }
    }
}
