namespace ValbeLia.IxtadorSuiteCore.Domain.Tympanometry.Tympanometers;

using System;
using System.Windows;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.Instruments.Common;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

using TympanometerEntity = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry;

/// <summary>
/// Decorates the tympanometer to marshal event to the main thread.
/// The moment events are fired from outside the main thread
///  the whole process may collapse on the IRouteModel_TelephonePartsRequestEvent -eventhandler.
/// This may be caused by WPF veriison differences.
/// </summary>
public class TympanometerProxy : ITympanometer<TympanometerEntity>
{
    private readonly ITympanometer<TympanometerEntity> tympanometer;

    /// <summary>
    /// Create instance of the object.
    /// Use the factory method to create
    ///  the proxy instance.
    /// </summary>
    /// <param name="tympanometer"></param>
    private TympanometerProxy(ITympanometer<TympanometerEntity> tympanometer)
    {
        this.tympanometer = tympanometer.VerifyMandatoryArgument("tympanometer");
        // Subscribes to the wrapped instrument for the proxy's lifetime. Events raised on any
        // thread are re-raised through the application dispatcher below.
        tympanometer.PropertyChanged += this.OnTympanometerPropertyChanged;
        tympanometer.IoActivityEvent += this.OnTympanometerIoActivityEvent;
        tympanometer.InstrumentErrorMessage += this.OnTympanometerInstrumentErrorMessage;
    }

    /// <inheritdoc/>
    public event System.ComponentModel.PropertyChangedEventHandler? PropertyChanged;

    /// <inheritdoc/>
    public event Action<object, System.EventArgs>? IoActivityEvent;

    /// <inheritdoc/>
    public event Action<int, EventArgs>? InstrumentErrorMessage;

    /// <inheritdoc/>
    public bool IsEnabled => tympanometer.IsEnabled;

    /// <inheritdoc/>
    public Version FirmwareVersion => tympanometer.FirmwareVersion;

    /// <inheritdoc/>
    public ShortText SerialNumber => tympanometer.SerialNumber;

    /// <inheritdoc/>
    public ShortText Description => tympanometer.Description;

    /// <inheritdoc/>
    public ITestBattery TympanometryTestBattery => tympanometer.TympanometryTestBattery;

    /// <inheritdoc/>
    public TympanometerTypes TympanometerType => tympanometer.TympanometerType;

    /// <inheritdoc/>
    public ReadDataType ReadDataType => tympanometer.ReadDataType;

    /// <summary>
    /// Proxy method for the tympanometer.
    /// </summary>
    /// <param name="sender">Tympanometer creating the event.</param>
    /// <param name="e">Argument of the event.</param>
    private void OnTympanometerPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // With no subscriber there is nothing to marshal, so no dispatcher work is queued.
        if (this.PropertyChanged != null)
        {
            // BeginInvoke queues the delegate and returns at once, so the instrument thread never
            // waits for the user interface thread. The proxy is passed as sender in place of the
            // instrument.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(this.PropertyChanged, this, e);
        }
    }

    private void OnTympanometerIoActivityEvent(object sender, System.EventArgs e)
    {
        if (this.IoActivityEvent != null)
        {
            // Unlike property changes, the original sender is forwarded here rather than the
            // proxy.
            System.Windows.Application.Current.Dispatcher.BeginInvoke(this.IoActivityEvent, sender, e);
        }
    }

    private void OnTympanometerInstrumentErrorMessage(int code, EventArgs e)
    {
        if (this.InstrumentErrorMessage != null)
        {
            System.Windows.Application.Current.Dispatcher.BeginInvoke(this.InstrumentErrorMessage, code, e);
        }
    }

    public static ITympanometer<TympanometerEntity>? CreateProxy(ITympanometer<TympanometerEntity>? tympanometer)
    {
        if (tympanometer == null)
        {
            return null;
        }

        // Instruments that also implement IControllable get the subclass, so their control calls
        // stay reachable through the proxy. All others get the plain wrapper.
        if (tympanometer is IControllable)
        {
            return new ControllableTympanometerProxy(tympanometer);
        }

        return new TympanometerProxy(tympanometer);
    }

    /// <summary>
    /// Proxy containing controlling methods.
    /// </summary>
    private class ControllableTympanometerProxy : TympanometerProxy, IControllable
    {
        private readonly IControllable iControllable;

        public ControllableTympanometerProxy(ITympanometer<TympanometerEntity>? tympanometer)
            : base(tympanometer)
        {
            this.iControllable = (tympanometer as IControllable).VerifyMandatoryArgument("tympanometer");
        }

        /// <inheritdoc/>
        public ReadDataType ReadType { get; set; }

        /// <inheritdoc />
        public void RequestTests()
        {
            // The request runs on a pool thread and returns immediately, so a caller on the user
            // interface thread is not held up by instrument I/O. The queueing result is discarded;
            // a request that throws is reported through InstrumentErrorMessage.
            _ = System.Threading.ThreadPool.QueueUserWorkItem(c =>
            {
                try
                {
                    this.iControllable.RequestTests();
                }
                catch (Exception)
                {
                    this.OnTympanometerInstrumentErrorMessage((int)SpiritInstrumentErrorTypes.SpiritInstrumentComError, null);
                }
            });
        }
    }
}
