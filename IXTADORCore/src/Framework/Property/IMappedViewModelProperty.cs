/*
 * A view-model property that also exposes a covariant mapped form of its value.
 */
using ValbeLia.IxtadorCore.Framework.Property;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public interface IMappedViewModelProperty<TValue, out TMappedValue> : IViewModelProperty<TValue>
    {
        TMappedValue MappedValue { get; }
    }
}
