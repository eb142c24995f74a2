/*
 * Declares an object exposing a read-only moniker string.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IMoniker
    {
        string Moniker { get; }
    }
}
