/*
 * Lets a component be told to leave design mode.
 */
namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IEndDesignMode
    {
        void EndDesignMode();
    }
}
