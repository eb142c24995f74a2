/*
 * Prism pub-sub event whose subscribers receive a single bool payload when it is published.
 */
using Microsoft.Practices.Prism.PubSubEvents;

namespace IXTADOR.RemoteAudFramework.Events
{
    public class PlaybackEndedEvent : PubSubEvent<bool>
    {
    }
}
