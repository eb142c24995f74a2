using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    /// <inheritdoc />
    /// <summary>
    /// Provides common properties and methods for Audiometer.
    /// </summary>
    public abstract class Audiometer : NotifyPropertyChanged, IAudiometer
    {
        /// <summary>
        /// Each name is taken from a property expression, so it follows any rename of the property
        /// it refers to.
        /// </summary>
        public static readonly string IsEnabledPropertyName = TypeUtil.GetPropertyName<Audiometer>(x => x.IsEnabled);
        public static readonly string TestBatteryPropertyName = TypeUtil.GetPropertyName<Audiometer>(x => x.TestBattery);
        public static readonly string AudiometerTypePropertyName = TypeUtil.GetPropertyName<Audiometer>(x => x.AudiometerType);
        public static readonly string SerialNumberPropertyName = TypeUtil.GetPropertyName<Audiometer>(x => x.SerialNumber);
        public static readonly string DescriptionPropertyName = TypeUtil.GetPropertyName<Audiometer>(x => x.Description);

        /// <inheritdoc />
        /// <summary>
        /// Event which is raised when any I/O activity occurs on the communication port
        /// </summary>
        public event Action<object, EventArgs> IoActivityEvent;

        /// <summary>
        /// Event that is raised when the audiometer report an internal instrument issue.
        /// param: instrument error code per audiometer protocol
        /// param: event arguments that specifies the error
        /// </summary>
        public event Action<int, EventArgs> InstrumentErrorMessage;

        /// <inheritdoc />
        /// <summary>
        /// Indicates whether the Audiometer is enabled.
        /// (When an Audiometer is acting as an Observer, some methods
        /// are irrelevant and should be disabled.)
        /// </summary>
        public virtual bool IsEnabled { get; }

        /// <inheritdoc />
        /// <summary>
        /// The type of data acquisition session to use when eliciting data.
        /// For example, if we want a simple audiogram we would look for
        /// ReadDataType.AcquireData, or if we just wanted volume control settings,
        /// ReadDataType.VolumeControlSettings.
        /// </summary>
        public ReadDataType ReadDataType { get; set; }

        /// <inheritdoc />
        /// <summary>
        /// Battery or collection of tests that are run to produce data.
        /// </summary>
        public abstract ITestBattery TestBattery { get; }

        /// <inheritdoc />
        /// <summary>
        /// Audiometer type constant identifying the type of device.
        /// </summary>
        public abstract AudiometerType AudiometerType { get; }

        /// <inheritdoc />
        /// <summary>
        /// The physical serial number of the bounded Device instance.
        /// </summary>
        public abstract ShortText SerialNumber { get; }

        /// <inheritdoc />
        /// <summary>
        /// The description of the instance.  Note this is NOT the name of the device, it
        /// is a description entered by the user to identify the instance.
        /// </summary>
        public abstract ShortText Description { get; }

        /// <inheritdoc />
        public abstract Version FirmwareVersion { get; }

        /// <inheritdoc />
        public abstract void Dispose();

        /// <inheritdoc />
        /// <summary>
        /// Raises the IoActivityEvent.
        /// Called by derived class whenever I/O activity occurs on the communication port.
        /// </summary>
        /// <param name="sender">Source of the event</param>
        /// <param name="e">A System.EventArgs that contains non-specific event data.</param>
        protected void RaiseIoActivityEvent(object sender, EventArgs e)
        {
            // The null-conditional call means raising the event with no subscribers does nothing
            // and does not throw.
            IoActivityEvent?.Invoke(sender, e);
        }

    }
}
