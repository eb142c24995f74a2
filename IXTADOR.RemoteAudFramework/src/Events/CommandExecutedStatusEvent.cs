using Microsoft.Practices.Prism.PubSubEvents;
using System;

namespace IXTADOR.RemoteAudFramework.Events
{
    /// <summary>
    ///     Subscribed by RemoteAudFacade to return command execution statuses from the framework on timer events
    /// </summary>
    public class CommandExecutedStatusEvent : PubSubEvent<Tuple<int, int>>
    {
    }
}
