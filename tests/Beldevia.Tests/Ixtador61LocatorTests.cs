using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using ValbeLia.Instruments.Audiometers.Beldevia;
using ValbeLia.IxtadorCore.Util;
using Xunit;

namespace Beldevia.Tests
{
    public class Ixtador61LocatorTests
    {
        /// <summary>
        /// A port manager that takes every serial-port registration and offers no port.
        /// </summary>
        private class PortManager : IComPortManager
        {
            public readonly List<string> Unregistered = new List<string>();

            public bool TestDataPort { get; set; }
            public bool Register(string registrationMoniker, Func<Stream, string, bool> offer, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, bool dtrEnable) => false;
            public bool Register(string registrationMoniker, Func<SerialPort, bool> serialPortoffer, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, bool dtrEnable) => true;
            public bool Register(string registrationMoniker, Func<SerialPort, bool> serialPortoffer, string reservedPortName, int baudRate, int writeTimeOut, int readTimeOut) => false;
            public bool Register(string registrationMoniker, Action<Stream> offer, string reservedPortName, int baudRate, int dataBits, Parity parity, StopBits stopBits, Handshake handshake, bool dtrEnable) => false;
            public bool Unregister(string registrationMoniker)
            {
                Unregistered.Add(registrationMoniker);
                return true;
            }
            public string[] GetPortNames() => new string[0];
            public void RequestToExcludeSpecificPort(string portName) { }
            public void ShuttingDown() { }
            public void SetTestDataPort(bool testDataPort) { }
            public void Dispose() { }
        }

        [Fact]
        public void ADisposedLocatorGivesUpItsRegistration()
        {
            var portManager = new PortManager();
            var locator = new Ixtador61Locator(portManager, battery => { }, status => { }, () => null);

            locator.Dispose();

            // Else the manager keeps offering ports to the disposed locator, whose offer callback then
            // waits for an answer that no thread gives, and a new locator cannot register its moniker.
            Assert.Equal(new[] { "Beldevia" }, portManager.Unregistered);
        }
    }
}
