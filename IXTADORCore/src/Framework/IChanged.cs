/*
 * Declares change tracking: query whether something changed, and clear that state.
 */
namespace ValbeLia.IxtadorCore.Framework
{
    public interface IChanged
    {
        bool IsChanged();

        void ResetIsChanged();
    }
}
