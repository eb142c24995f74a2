/*
 * Exposes a principal object, either untyped or as a covariant typed value.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IPrincipalAccessor
    {
        object Principal { get; }
    }

    public interface IPrincipalAccessor<out TPrincipal>
    {
        TPrincipal Principal { get; }
    }
}
