/*
 * Gathers tympanometry results from a TympStar Classic instrument into batches. It registers with
 * the singleton TympStarLocator, and once an instrument is reported it subscribes to that
 * instrument's new-test event and raises Connected. Each arriving test is appended to a shared
 * list and restarts a 5-second timer. When 5 seconds pass with no further test, the list is
 * published as a test battery, and a 10-second timer then clears it. Both timers are
 * System.Timers.Timer instances without a synchronizing object, so their callbacks run on
 * thread-pool threads.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Timers;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Tympanometers.TympStarClassic;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using TympanometryEntity = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry;

namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers
{
    public class TympStarShell
    {
        /// <summary>
        /// Quiet period in milliseconds after the last test before a battery is published.
        /// </summary>
        private readonly System.Timers.Timer waitForTestsTimer = new System.Timers.Timer(5000);
        /// <summary>
        /// Delay in milliseconds after a battery is published before the accumulated tests are
        /// discarded.
        /// </summary>
        private readonly System.Timers.Timer clearNewTestsTimer = new System.Timers.Timer(10000);
        private readonly System.Diagnostics.Stopwatch sw = new System.Diagnostics.Stopwatch();
        private readonly List<TympanometryEntity> newTests;
        private TympStarTympanometer tympanometer;

        public event TympanometerrTestBatteryChangeHandler TestBatteryChanged;
        public event DataRecievedHandler DataReceived;
        public event InstrumentConnectionHandler ConnectionStatusChanged;
        
        public TympStarShell()
        {
            // The parameterless constructor never assigns TestDataPort, so the locator receives
            // the property's default, false.
            TympStarLocator.Instance.TestDataPort = TestDataPort;
            TympStarLocator.Instance.TympStarLocatedEvent += OnTympStarClassicLocated;
            this.waitForTestsTimer.Elapsed += this.waitForTestsTimer_Elapsed;
            this.clearNewTestsTimer.Elapsed += this.OnClearNewTests;
            this.newTests = new List<TympanometryEntity>();
        }

        public TympStarShell(bool testDataPort)
        {
            this.TestDataPort = testDataPort;
            TympStarLocator.Instance.TestDataPort = TestDataPort;
            TympStarLocator.Instance.TympStarLocatedEvent += OnTympStarClassicLocated;
            this.waitForTestsTimer.Elapsed += this.waitForTestsTimer_Elapsed;
            this.clearNewTestsTimer.Elapsed += this.OnClearNewTests;
            this.newTests = new List<TympanometryEntity>();
        }

        public bool TestDataPort { get; set; }

        private void OnTympStarClassicLocated(ITympanometer<TympanometryEntity> tympanometer)
        {
            // A null instrument is reported as Connecting rather than Connected, and no test
            // subscription is made.
            if (tympanometer == null) 
            { 
                this.OnConnectionStatusChanged(ConnectionStatus.Connecting);
                return;
            }

            // The direct cast throws InvalidCastException if the locator reports any other
            // ITympanometer implementation.
            this.tympanometer = (TympStarTympanometer)tympanometer;
            this.tympanometer.NewTestEvent += OnNewTestArrived;
            OnConnectionStatusChanged(ConnectionStatus.Connected);
        }

        private void OnNewTestArrived(TympanometryEntity tympanometry)
        {
            this.sw.Restart();

            // Restarting the wait timer on each test means the battery fires 5 s after the last
            // one: tests at 0, 2 and 4 s produce a single battery at 9 s. Stopping the clear timer
            // keeps the list intact while tests are still arriving.
            this.waitForTestsTimer.Stop();
            this.clearNewTestsTimer.Stop();
            this.newTests.Add(tympanometry);
            if (this.DataReceived != null)
            {
                // Subscribers are told only that data arrived; the test itself is not passed, and
                // the argument is always null.
                this.DataReceived(null);
            }
            this.waitForTestsTimer.Start();
        }

        private void waitForTestsTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            this.sw.Restart();

            this.clearNewTestsTimer.Stop();
            this.waitForTestsTimer.Stop();
            TestBattery<TympanometryEntity> activeBattery = new TestBattery<TympanometryEntity>(this.newTests);

            if (this.TestBatteryChanged != null)
            {
                this.TestBatteryChanged(activeBattery);
            }

            // For a battery published at 9 s, the list is cleared at 19 s. A test arriving before
            // then stops this timer and joins the same list, so the next battery also contains the
            // earlier tests.
            this.clearNewTestsTimer.Start();
        }

        private void OnClearNewTests(object sender, ElapsedEventArgs e)
        {
            this.clearNewTestsTimer.Stop();
            this.sw.Stop();
            this.newTests.Clear();
        }

        public delegate void TympanometerrTestBatteryChangeHandler(ITestBattery tympanometerSession);
        public delegate void DataRecievedHandler(TympanometryEntity tympanometry);

        public string Description => "TympStar";

        public TympStarTympanometer TympStarTympanometer 
        {
            get => this.tympanometer;
            set => this.tympanometer = value; 
        }

        private void OnConnectionStatusChanged(ConnectionStatus connectionStatus)
        {
            if (ConnectionStatusChanged != null)
            {
                ConnectionStatusChanged(connectionStatus);
            }
        }

        public void RequestTestData()
        {
            // Clearing first ensures the next battery holds only the tests that answer this
            // request. The tympanometer must already be located or assigned, because the call goes
            // through the field directly.
            this.newTests.Clear();
            this.tympanometer.RequestTests();
        }

        public void Dispose()
        {
            // Detaching before deactivating keeps the locator's singleton from calling back into
            // this instance later.
            TympStarLocator.Instance.TympStarLocatedEvent -= OnTympStarClassicLocated;
            TympStarLocator.Instance.Deactivate();
        }
    }
}
