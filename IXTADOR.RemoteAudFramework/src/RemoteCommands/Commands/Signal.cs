/*
 * Wraps a SignalType value.
 */
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class Signal
    {
        public SignalType SignalType { get; set; }
    }
}
