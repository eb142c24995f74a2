/*
 * Picks the transducer command type for the connected instrument. Two instrument types get the
 * specialised transducer built with the manager's high-frequency calibration flag; every other
 * instrument gets the default TransducerCommand.
 */
using IXTADOR.RemoteAudFramework.IXTADOR.RemoteConnection;

namespace IXTADOR.RemoteAudFramework.RemoteCommands.Commands.CommandUtil
{
    internal class TransducerCommandFactory
    {
        public static ITransducerCommand CreateTransducerCommand(IDeviceManager manager)
        {
            if (manager.DeviceSource.DeviceInformation.Instrument == ValbeLia.Instruments.Common.Instrument.Pello ||
                manager.DeviceSource.DeviceInformation.Instrument == ValbeLia.Instruments.Common.Instrument.SpiritPello)
            {
                return new PelloTransducer(manager.IsHighFreqCalibrated);
            }

            return new TransducerCommand();
            
        }
    }
}
