/*
 * Switches a connected device into a service mode and then reconnects to it. The constructor
 * registers a receiver for event 0xA70B that sets gotShutdownEvent. StartCalibrationMode resets
 * that event, sends command 0xA706 with an XML frame and waits for the event. It then disconnects
 * and polls Connect with the serial read after sending.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.IO;
using System.Threading;
using ZALNERO.Common.CommonTools.CollectionTools;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Spirit.SpiritHardware
{
    internal class DratelioCommunication
    {
        private readonly IStandardCommunication communication;
        /// <summary>
        /// Manual-reset, so a signal that arrives before WaitOne starts is not lost.
        /// </summary>
        private readonly ManualResetEvent gotShutdownEvent = new ManualResetEvent(false);

        public DratelioCommunication(IStandardCommunication communication)
        {
            this.communication = communication;
            communication.SetEventReceiver(0xA70B, (id, parameters, additionalData, l) =>
            {
                gotShutdownEvent.Set();
                Trace.WriteLine("Got 0xA70B at " + DateTime.Now.ToLongTimeString());
            });
        }

        /// <summary>
        /// In case of a Dratelio device, bring it into service mode
        /// and use the USB connection as a service USB connection
        /// </summary>
        public bool StartCalibrationMode()
        {
            // Returns false without contacting the device unless the machine's DNS domain name
            // ends with the fixed suffix, ignoring case.
            if (!IPGlobalProperties.GetIPGlobalProperties().DomainName.EndsWith(".corp.example", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            
            gotShutdownEvent.Reset();

            byte[] dataPackage = GetDataPackage();

            var size = dataPackage.Length;
            Parameters parameters = new Parameters();
            parameters.Write(size);
            long oldSerial;
            using (var stream = new MemoryStream(dataPackage))
            {
                communication.SendCommand(0xA706, ref parameters, stream, size);
            }
            Trace.WriteLine("DratelioCommunication: Sent CalibrationInitialize message " + DateTime.Now.ToLongTimeString());
            oldSerial = communication.Serial;

            // If the event does not arrive within 20 seconds, the link is left as it is and false
            // is returned.
            if (!gotShutdownEvent.WaitOne(20000))
            {
                return false;
            }

            Trace.WriteLine("DratelioCommunication: Disconnecting " + DateTime.Now.ToLongTimeString());
            communication.Disconnect();
            // Ten attempts one second apart, about ten seconds in all.
            for (int i = 0; i < 10; i++)
            {
                Thread.Sleep(1000);
                Trace.WriteLine("DratelioCommunication: Trying to connect");
                if (communication.Connect(oldSerial))
                {
                    return true;
                }
            }
            Trace.WriteLine("DratelioCommunication: No conection");

            return false;
        }

        private static byte[] GetDataPackage()
        {
            const string package = "<CalibrationInitialize/>";
            // The frame is a four-byte length, one zero byte and the UTF-8 text; the 24-character
            // ASCII payload gives 24 + 5 = 29, which is the frame's full length.
            int dataSize = package.Length + 5;
            return new[] {BitConverter.GetBytes(dataSize), new byte[1], Encoding.UTF8.GetBytes(package)}.Concat().ToArray();
        }
    }
}
