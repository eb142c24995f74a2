/*
 * Declares a comparison telling whether another object is of the same kind.
 */
namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IKind
    {
        bool IsSameKind(IKind other);
    }
}
