/*
 * Returns a value of the caller's chosen type, looked up by name.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IValueProvider
    {
        T GetValue<T>(string name);
    }
}
