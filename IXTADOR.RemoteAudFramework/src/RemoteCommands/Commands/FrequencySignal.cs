/*
 * Frequency part of a channel command, with signal type, pulse flag and frequency. It checks the
 * frequency through RemoteTestLogic for a given channel.
 */
using System.Xml.Serialization;
using IXTADOR.RemoteAudFramework.enums;
using IXTADOR.RemoteAudFramework.Models;
using IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil;
using ZALNERO.Common.GeneralHardware.Audiometer;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    public class FrequencySignal : SubCommand, IFrequencySignal
    {
        public FrequencySignal()
        {
            this.IsPulsed = false;
            this.Signal = default(SignalType);
        }

        public SignalType Signal { get; set; }

        public bool IsPulsed { get; set; }

        [XmlAttribute("frequency")]
        public int frequency { get; set; }

        public bool CheckForValidFrequency(RemoteTestLogic remoteTestLogic, Channel channel)
        {
            return this.DoCheckFrequency(remoteTestLogic, channel);
        }

        /// <summary>
        /// Virtual, so a subclass can add its own checks before it falls back to the
        /// RemoteTestLogic check.
        /// </summary>
        internal virtual bool DoCheckFrequency(RemoteTestLogic remoteTestLogic, Channel channel)
        {
            return remoteTestLogic.CheckForValidFrequency(channel, this.frequency);
        }
    }
}
