/*
 * Prism pub-sub event whose payload is a tuple of an int, a string and an int.
 */
using Microsoft.Practices.Prism.PubSubEvents;
using System;

namespace IXTADOR.RemoteAudFramework.Events
{
    public class CommandQueryReturnExecuted : PubSubEvent<Tuple<int, string, int>>
    {
    }
}
