using System;
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using System.Threading;

namespace ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Audiometers
{
    /// <summary>
    /// A proxy to a real audiometer that ensures the vent Handlers will execute on the UI thread.
    /// </summary>
    public class AudiometerProxy : IAudiometer
    {
        ///<summary>
        /// A proxy to the self test interface that will be called for Controllable audiometers.
        ///</summary>
        private class ControllableAudiometerProxy : AudiometerProxy, IControllable
        {
            /// <summary>
            /// A reference to the controllable audiometer.
            /// </summary>
            private readonly IControllable iControllable;

            /// <summary>
            /// Constructor.
            /// </summary>
            /// <param name="audiometer">The audiometer to proxy to</param>
            public ControllableAudiometerProxy(IAudiometer audiometer)
                : base(audiometer)
            {
                // CreateProxy only builds this for devices that implement IControllable, so the
                // cast succeeds on that path.
                iControllable = ArgumentUtil.VerifyMandatoryArgument(audiometer as IControllable, "audiometer");
            }

            #region IControllable Members

            /// <summary>
            /// Forward the request to the controllable audiometer on a worker thread.
            /// </summary>
            public void RequestTests()
            {
                // Queued so the caller, often the UI thread, is not held up while the device runs
                // its self-tests. This returns before the request reaches the device, and any
                // results come back through the proxied events.
                ThreadPool.QueueUserWorkItem(c => iControllable.RequestTests());
            }
            #endregion
        }
        /// <summary>
        /// The audiometer to proxy to.
        /// </summary>
        private readonly IAudiometer audiometer;
        /// <summary>
        /// An even for any changes to the properties of the underlying audiometer.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// An even for any IO activity between the underlying audiometer and the environment.
        /// </summary>
        public event Action<object, EventArgs> IoActivityEvent;
        /// <summary>
        /// Proxy for the InstrumentErrorMessage
        /// </summary>
        public event Action<int, EventArgs> InstrumentErrorMessage;
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="audiometer"></param>
        private AudiometerProxy(IAudiometer audiometer)
        {
            this.audiometer = ArgumentUtil.VerifyMandatoryArgument(audiometer, "audiometer");
            // These subscriptions give the underlying audiometer a reference to this proxy, which
            // keeps it alive.
            audiometer.PropertyChanged += OnAudiometerPropertyChanged;
            audiometer.IoActivityEvent += OnAudiometerIoActivityEvent;
            audiometer.InstrumentErrorMessage += OnAudiometerInstrumentErrorMessage;
        }
        #region Implementation of IDevice


        /// <summary>
        /// Is the device enabled
        /// </summary>
        public bool IsEnabled
        {
            // Values are read from the device on every call and on the caller's thread, with no
            // caching.
            get { return audiometer.IsEnabled; }
        }

        /// <summary>
        /// Firmware reported
        /// </summary>
        public Version FirmwareVersion
        {
            get { return audiometer.FirmwareVersion; }
        }

        /// <summary>
        /// Serial number
        /// </summary>
        public ShortText SerialNumber
        {
            get { return audiometer.SerialNumber; }
        }

        /// <summary>
        /// Device description
        /// </summary>
        public ShortText Description
        {
            get
            {
                return audiometer.Description;
            }
        }
        /// <summary>
        /// Battery that currently running
        /// </summary>
        public ITestBattery TestBattery
        {
            get
            {
                return audiometer.TestBattery;
            }
        }

        /// <summary>
        /// Type of audiometer
        /// </summary>
        public AudiometerType AudiometerType
        {
            get
            {
                return audiometer.AudiometerType;
            }
        }

        /// <summary>
        /// Read data
        /// </summary>
        public ReadDataType ReadDataType
        {
            get { return audiometer.ReadDataType; }
        }

        #endregion

        /// <summary>
        /// Property change event handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAudiometerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the proxy's own subscribers are checked. With none, nothing is queued.
            // BeginInvoke returns at once, so the device thread never waits for UI handlers. It
            // needs Application.Current to be set.
            if (PropertyChanged != null)
            {
                //pass the proxy as the sender.
                Application.Current.Dispatcher.BeginInvoke(PropertyChanged, new object[] { this, e });
            }

        }

        /// <summary>
        /// Handles onAudiometerIoActivity
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAudiometerIoActivityEvent(object sender, EventArgs e)
        {
            if (IoActivityEvent != null)
            {
                // Unlike PropertyChanged, this passes the original sender on, so handlers see the
                // underlying audiometer rather than the proxy.
                Application.Current.Dispatcher.BeginInvoke(IoActivityEvent, new[] { sender, e });

            }
        }
        /// <summary>
        /// Handles the instrument error message of the underlying audiometer.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="e"></param>
        private void OnAudiometerInstrumentErrorMessage(int errorCode, EventArgs e)
        {
            if (InstrumentErrorMessage != null)
            {
                Application.Current.Dispatcher.BeginInvoke(InstrumentErrorMessage, new object[] { errorCode, e });
            }
        }
        /// <summary>
        /// Factory method that creates a proxy based on the audiometer implementing IControllable
        /// </summary>
        /// <param name="audiometer">The audiometer to proxy to.</param>
        /// <returns>A new proxy if audiometer is not null otherwise null</returns>
        public static IAudiometer CreateProxy(IAudiometer audiometer)
        {
            // A null audiometer gives a null proxy rather than an exception.
            if(audiometer == null)
            {
                return null;
            }
            // The subclass is chosen here so that the proxy implements IControllable only when the
            // device does. Callers can then test the proxy itself for remote control.
            return audiometer is IControllable ? new ControllableAudiometerProxy(audiometer) : new AudiometerProxy(audiometer);
        }
    }
}
