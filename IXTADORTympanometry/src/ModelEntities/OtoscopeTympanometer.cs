using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOtoscopy.Domain.Model;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Base class for Otoscope tympanometer 
    /// </summary>
    public abstract class OtoscopeTympanometer : NotifyPropertyChanged, IOtoscopeTympanometer<Otoscopy>
    {
        #region Public Event Declarations

        /// <summary>
        /// The event that is raised to indicate I/O activity on the device.
        /// </summary>
        public event Action<object, EventArgs> IoActivityEvent;

        /// <summary>
        /// The event that is raised to indicate Device/Framework specific Error messages.
        /// </summary>
        public event Action<int, EventArgs> InstrumentErrorMessage;

        #endregion

        #region Public Static Fields

        /// <summary>
        /// Computed once from the property expression, so renaming the property changes this key
        /// too instead of leaving a stale string.
        /// </summary>
        public static readonly string IsEnabledPropertyName =
            TypeUtil.GetPropertyName<OtoscopeTympanometer>(x => x.IsEnabled);

        public static readonly string TestBatteryPropertyName =
            TypeUtil.GetPropertyName<OtoscopeTympanometer>(x => x.OtoscopeTestBattery);

        public static readonly string SerialNumberPropertyName =
            TypeUtil.GetPropertyName<OtoscopeTympanometer>(x => x.SerialNumber);

        public static readonly string DescriptionPropertyName =
            TypeUtil.GetPropertyName<OtoscopeTympanometer>(x => x.Description);

        #endregion

        #region Public Abstract Properties

        /// <summary>
        /// Whether the device is enabled; its name is published as IsEnabledPropertyName.
        /// </summary>
        public abstract bool IsEnabled { get; }

        /// <summary>
        /// The test battery.
        /// </summary>
        public abstract ITestBattery OtoscopeTestBattery { get; }

        /// <summary>
        /// The type of the tympamometer (via the TympanometerType enum)
        /// </summary>
        public abstract TympanometerTypes TympanometerType { get; }

        /// <summary>
        /// The serial number of the device.
        /// </summary>
        public abstract ShortText SerialNumber { get; }

        /// <summary>
        /// The description of the device.
        /// </summary>
        public abstract ShortText Description { get; }

        /// <summary>
        /// The version of the firmware running on the device.
        /// </summary>
        public abstract Version FirmwareVersion { get; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Type of Read needed for the device.
        /// </summary>
        public ReadDataType ReadDataType { get; set; }

        /// <summary>
        /// whether to perform operations on the TEST data port.
        /// </summary>
        public bool TestDataPort { get; set; }

        #endregion

        #region IDisposable Implementation

        private bool disposed;

        /// <summary>
        /// Releases the instance and suppresses finalization.
        /// </summary>
        public void Dispose()
        {
            // Passing true marks that the call comes from Dispose rather than from finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Child classes can override this method to perform 
        /// clean-up logic, such as releasing unmanaged resources.
        /// </summary>
        /// <param name="disposing">flag indicating whether the instance is disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            // Repeat calls return here, so the clean-up below runs at most once per instance.
            if (this.disposed)
                return;

            // The base class holds nothing to release and only records that disposal happened.
            this.disposed = true;
            
        }

        #endregion

        #region IInstrumentTest

        protected void RaiseIoActivityEvent(object sender, EventArgs e)
        {
            // The ?. operator reads the delegate once, so an unsubscribe between the check and the
            // call cannot cause a null call, and with no subscribers this does nothing.
            this.IoActivityEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// The integer error code and arguments go to subscribers unchanged, and nothing happens
        /// when no one is subscribed.
        /// </summary>
        protected void PostInstrumentError(int message, EventArgs e)
        {
            this.InstrumentErrorMessage?.Invoke(message, e);
        }
        #endregion
    }
}
