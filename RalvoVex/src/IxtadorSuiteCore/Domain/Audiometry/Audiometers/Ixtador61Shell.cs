/*
 * Wraps an Ixtador61Locator driver built on the shared ComPortManager instance and re-raises its
 * test battery, connection status and data-received notifications as this object's own events.
 * Each constructor sets the test-data-port flag on this shell and on the manager before it creates
 * the driver. RequestTestData and Dispose pass straight to the driver.
 */
using System;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Audiometers.Beldevia;
using ValbeLia.Instruments.Audiometers.Model;
using ValbeLia.Instruments.Common;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Audiometers
{
    public class Ixtador61Shell
    {
        public event AudiometerTestBatteryChangeHandler TestBatteryChanged;
        public event Action DataReceived;
        public event InstrumentConnectionHandler ConnectionStatusChanged;
        
        public string Description => driver.Description;
        private readonly Ixtador61Locator driver;
        /// <summary>
        /// Leaves the flag false in both places and does not pass a flag to the driver.
        /// </summary>
        public Ixtador61Shell(Func<BoneVibrator> specificBoneConductor)
        {
            TestDataPort = false;
            // ComPortManager.Instance is shared, so this write affects every other user of that
            // instance.
            ComPortManager.Instance.TestDataPort = false;
            driver = new Ixtador61Locator(
                ComPortManager.Instance,
                OnTestBatteryChangedEvent,
                OnConnectionStatusChanged,
                specificBoneConductor);
            driver.DataReceived += OnDataReceived;
        }

        public bool TestDataPort { get; set; } = false;

        /// <summary>
        /// Does the same wiring as the other constructor, but applies paramTestDataPort to the
        /// manager and passes it to the driver.
        /// </summary>
        public Ixtador61Shell(Func<BoneVibrator> specificBoneConductor, bool paramTestDataPort)
        {
            TestDataPort = paramTestDataPort;
            ComPortManager.Instance.TestDataPort = paramTestDataPort;
            driver = new Ixtador61Locator(
                ComPortManager.Instance,
                OnTestBatteryChangedEvent,
                OnConnectionStatusChanged,
                specificBoneConductor,
                paramTestDataPort);
            driver.DataReceived += OnDataReceived;
        }


        /// <summary>
        /// Each handler uses ?. so that a notification with no subscribers is simply dropped.
        /// </summary>
        private void OnTestBatteryChangedEvent(ITestBattery testBattery)
        {
            TestBatteryChanged?.Invoke(testBattery);
        }

        private void OnDataReceived()
        {
            DataReceived?.Invoke();
        }

        private void OnConnectionStatusChanged(ConnectionStatus connectionStatus)
        {
            ConnectionStatusChanged?.Invoke(connectionStatus);
        }
      
      

        public void RequestTestData()
        {
            driver.RequestTestData();
        }

        /// <summary>
        /// Only this call releases the driver.
        /// </summary>
        public void Dispose()
        {
            driver.Dispose();
        }
    }


}
