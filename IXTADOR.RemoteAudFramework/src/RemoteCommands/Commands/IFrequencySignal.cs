using System.Xml.Serialization;
using IXTADOR.RemoteAudFramework.Models;
using IXTADOR.RemoteAudFramework.enums;
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    /// <summary>
    /// A tone signal that can be checked against what the remote test logic allows on a channel.
    /// </summary>
    public interface IFrequencySignal
    {
        /// <summary>
        ///     The type of frequency signal.
        /// </summary>
        SignalType Signal { get; set; }

        bool IsPulsed { get; set; }

        /// <summary>
        ///     The frequency of the frequency signal.
        /// </summary>
        /// <remarks>
        ///     This value is serialized to an attribute "frequency" as an integer value.
        /// </remarks>
        [XmlAttribute("frequency")]
        int frequency { get; set; }

        /// <summary>
        /// Checks the frequency against the given logic and channel before the signal is used.
        /// </summary>
        bool CheckForValidFrequency(RemoteTestLogic remoteTestLogic, Channel channel);
    }
}
