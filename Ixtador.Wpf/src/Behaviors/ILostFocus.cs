/*
 * Declares a single OnLostFocus callback through which implementers handle losing focus.
 */
namespace Ixtador.Wpf.Behaviors
{
    public interface ILostFocus
    {
        void OnLostFocus();

    }

}
