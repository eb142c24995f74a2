/*
 * Declares a single flag telling whether an object holds no data.
 */
namespace ValbeLia.IxtadorCore.Domain.Model
{
    public interface IEmpty
    {
        bool IsEmpty { get; }
    }
}
