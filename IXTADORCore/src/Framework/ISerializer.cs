/*
 * Receives named values of any type; its Name can only be set.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface ISerializer
    {
        string Name { set; }
        void WriteValue<TValue>(string name, TValue value);
    }
}
