using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;

using ValbeLia.IxtadorCore.Util;

using NLog;

using VSPortLib;

namespace ValbeLia.GalvoTor.Facades
{
    public partial class FacadeConnector : IDisposable
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly VSPortAx vsPort;
        private readonly BlockingStream producerStream;
        private readonly BlockingStream consumerStream;
        private readonly CouplingStream facadeStream;
        private Thread consumerThread;

        private readonly bool manuallySetSerialPort;

        /// <summary>
        /// Get a stream that can be used to exchange data with the instrument GUI
        /// </summary>
        public Stream FacadeStream
        {
            get
            {
                return facadeStream;
            }
        }

        /// <summary>
        /// The port might not close/open reliably in all cases.  Our workaround is to rename
        /// the port to the next one that should work and reopen it under the new name.
        /// </summary>
        public string LastSerialPortName { get; set; }

        private void VsPortOnRxChar(int byteCount)
        {
            // InCount is read again after each batch, so bytes that arrive during a write are
            // drained in the same callback instead of waiting for the next RxChar event.
            while(vsPort.InCount > 0)
            {
                byte[] bytesReceived = vsPort.ReadArray(vsPort.InCount) as byte[];

                // If no bytes were read from the serial port, this is erroneous, so return early.
                if(bytesReceived == null || bytesReceived.Length == 0)
                {
                    return;
                }

                // Write the data we received from the serial port into the producer stream
                producerStream.Write(bytesReceived, 0, bytesReceived.Length);
            }
        }

        private void ConsumerThreadEntryPoint()
        {
            int consecutiveErrors = 0;

            // The loop runs until consumerThread is set to null elsewhere; it has no other way to
            // end except the error limit.
            while (consumerThread != null)
            {
                try
                {
                    byte[] buff = new byte[256];
                    // The buffer is 256 bytes, so a longer message reaches the port as several
                    // WriteArray calls.
                    int bytesRead = consumerStream.Read(buff, 0, buff.Length);
                    if(bytesRead > 0)
                    {
                        byte[] writeBuffer = new byte[bytesRead];
                        Array.Copy(buff, writeBuffer, writeBuffer.Length);

                        // Data read while the port is closed is dropped rather than queued.
                        if (vsPort.IsOpened)
                            vsPort.WriteArray(writeBuffer);

                        consecutiveErrors = 0;
                    }
                }
                catch(Exception ex)
                {
                    logger.Error("The thread reading from the stream and writing to the serial port failed with the message: " + ex.Message);

                    // The counter is reset after each good transfer, so only four errors in a row
                    // stop the thread.
                    consecutiveErrors += 1;

                    if (consecutiveErrors > 3)
                    {
                        logger.Error(string.Format("Failed to write to Dataport:  {0}", ex));
                        break;
                    }
                    continue;
                }
            }
        }

        private static IEnumerable<string> FindAvailableSerialPortNames()
        {
            List<string> ports = new List<string>();
            string[] availablePorts = SerialPort.GetPortNames();

            // Names are tried from COM4 to COM98, skipping any the system already reports, and the
            // search stops at ten; when few are free, fewer are returned.
            for (int i = 4; i < 99; ++i)
            {
                string testPortName = string.Format("COM{0}", i);
                bool portExists = availablePorts.Contains(testPortName);
                if (!portExists)
                {
                    ports.Add(testPortName);
                    if (ports.Count >= 10)
                    {
                        return ports;
                    }
                }
            }

            return ports;
        }

        private VSPortAx CreateSerialPort()
        {
            VSPortAx createdPort = (VSPortAx)Activator.CreateInstance(Marshal.GetTypeFromCLSID(new Guid("E0947E75-CDA3-445F-A577-14A3D40EFCAB")));

            createdPort.ResetBus();

            // Find any unused serial port
            List<string> portNames = new List<string>(FindAvailableSerialPortNames());

            if (!manuallySetSerialPort)
            {
                // The last working name is moved to the front so a re-created port tends to keep
                // the same COM name that the instrument software already knows.
                if (portNames.Contains(LastSerialPortName))
                {
                    portNames.Remove(LastSerialPortName);
                    portNames.Insert(0, LastSerialPortName);
                }
            }
            else
            {
                // If the port has been manually set by the user, we limit the choice of ports to the ones already set by the user...
                portNames.Clear();
                portNames.Add(LastSerialPortName);
            }

            // If the port hasn't already been created, it means we are calling ourselves for the very first time.
            // In this case, loop through the list of available COM ports and try to create them.
            // Stop trying as soon as we find a COM port that is created successfully.
            if (!createdPort.IsCreated)
            {
                foreach(string name in portNames)
                {
                    // The first name that CreatePort accepts wins and is recorded so the next call
                    // prefers it.
                    if(createdPort.CreatePort(name))
                    {
                        LastSerialPortName = name;
                        break;
                    }
                }
                
                // If after going through the list of available COM ports, a COM
                // port hasn't been found that is available, so fail
                if(!createdPort.IsCreated)
                {
                    throw new Exception("Unable to find a suitable name for a serial port.");
                }
            }

            logger.Info("Created serial port " + LastSerialPortName + ".");

            // Settings are applied only after the port exists; they set 9600 baud, 8 data bits and
            // 1 stop bit.
            createdPort.Baudrate = 9600;
            createdPort.Parity = 0;
            createdPort.Databits = 8;
            createdPort.StopBits = 1;
            createdPort.ControlHandShake = 26;
            createdPort.FlowReplace = 128;

            return createdPort;
        }
    }
}
