/*
 * Declares a generic handler that takes a sender and ChangedEventArgs of T.
 */
namespace Ixtador.Wpf
{

    public delegate void ChangeEventHandler<T>(object sender, ChangedEventArgs<T> e);


}
