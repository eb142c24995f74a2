/*
 * Chooses the frequency-signal implementation for the connected instrument. One instrument type
 * gets a specialised signal built from a feature-license check; every other instrument gets the
 * default FrequencySignal.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    internal class FrequencySignalCommandFactory
    {
        public static IFrequencySignal CreateFrequencySignal(IDeviceManager manager)
        {
            if (manager.DeviceSource.DeviceInformation.Instrument == ValbeLia.Instruments.Common.Instrument.Pello)
            {
                return new PelloFrequencySignal(manager.RemoteAud.CheckFeatureLicense("PelloHighFreq"));
            }

            return new FrequencySignal();
        }
    }
}
