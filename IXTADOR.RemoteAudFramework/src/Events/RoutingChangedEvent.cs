using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework.Events
{
    // use this event to notify the audiometer object when ext a/b setting has
    // changed on speaker side commands.
    public class RoutingChangedEvent : PubSubEvent<string>
    {
    }
}
