/*
 * An option that also carries an integer position for ordering.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IOrderedOption : IOption
    {
        int Position { get; }
    }
}
