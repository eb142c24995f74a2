/*
 * Looks up an application resource by name, returning an object.
 */
namespace Ixtador.Audiogram.Converters
{
    public interface IApplicationResourceResolver
    {
        object TryFindResource(string resourceName);
    }
}
