using System;
using System.Threading;

using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GalvoTor.Facades
{
    /// <summary>
    /// Creating and releasing the port and the streams that join it to a facade.
    /// </summary>
    public partial class FacadeConnector
    {
        /// <summary>
        /// Creates the virtual port at once. Bytes the port receives are read from FacadeStream;
        /// bytes written to FacadeStream go out through the port. When no port can be created
        /// (no free name, or no virtual port driver on the machine), LastSerialPortName is null.
        /// </summary>
        public FacadeConnector(int channel, bool manuallySetSerialPort, string lastSerialPortName)
        {
            this.manuallySetSerialPort = manuallySetSerialPort;
            LastSerialPortName = lastSerialPortName;
            producerStream = new BlockingStream();
            consumerStream = new BlockingStream();
            facadeStream = new CouplingStream(consumerStream, producerStream);

            try
            {
                vsPort = CreateSerialPort();
            }
            catch (Exception exception)
            {
                logger.Error(exception, "The data port of channel " + channel + " could not be created.");
                LastSerialPortName = null;
                return;
            }

            vsPort.OnRxChar += VsPortOnRxChar;
            consumerThread = new Thread(ConsumerThreadEntryPoint) { IsBackground = true, Name = "Data port " + channel };
            consumerThread.Start();
        }

        public void Dispose()
        {
            consumerThread = null;
            if (vsPort != null)
            {
                vsPort.OnRxChar -= VsPortOnRxChar;
                vsPort.DeletePort();
            }

            producerStream.Dispose();
            consumerStream.Dispose();
        }
    }
}
