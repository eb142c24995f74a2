/*
 * Prism pub-sub event whose subscribers receive a single string payload when it is published.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework.Events
{
    public class CommandExecutingEvent : PubSubEvent<string>
    {
    }
}
