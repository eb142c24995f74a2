using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    /// <summary>
    /// A table of one ear's threshold or decay results; the type argument picks threshold or decay.
    /// </summary>
    public interface IReflexTableViewModel<TReflexTympanometry>
        where TReflexTympanometry : ReflexTympanometry
    {
    }
}
