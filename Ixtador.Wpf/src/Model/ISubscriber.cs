/*
 * Generic contract whose implementers handle events of type T through OnEvent.
 */
namespace Ixtador.Wpf.Model
{
    public interface ISubscriber<T>
    {
        void OnEvent(T e);
    }
}
