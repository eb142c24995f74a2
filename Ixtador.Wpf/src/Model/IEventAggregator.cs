/*
 * Declares Subscribe, taking any object, and a generic Publish for events of any type.
 */
namespace Ixtador.Wpf.Model
{
    public interface IEventAggregator
    {
        void Subscribe(object subscriber);

        void Publish<TEvent>(TEvent enentToPublish);
    }
}
