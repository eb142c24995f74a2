/*
 * Frequency signal that turns away frequencies above 8000 unless allowHf was passed as true.
 */
using IXTADOR.RemoteAudFramework.enums;
using IXTADOR.RemoteAudFramework.Models;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands
{
    internal class PelloFrequencySignal : FrequencySignal
    {
        private bool hasHfLicense;

        public PelloFrequencySignal(bool allowHf) : base()
        {
            this.hasHfLicense = allowHf;
        }

        internal override bool DoCheckFrequency(RemoteTestLogic remoteTestLogic, Channel channel)
        {
            // The limit is exclusive: 8000 passes on to the base check, while 10000 without the
            // license returns false before RemoteTestLogic is asked.
            if (!hasHfLicense && this.frequency > 8000)
            {
                return false;
            }

            return base.DoCheckFrequency(remoteTestLogic, channel);
        }
    }
}
