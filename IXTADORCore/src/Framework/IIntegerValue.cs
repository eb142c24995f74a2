/*
 * Declares an object exposing one settable integer value.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IIntegerValue
    {
        int Value { get; set; }
    }
}
