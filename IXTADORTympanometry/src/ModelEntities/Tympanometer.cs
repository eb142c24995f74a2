/*
 * Abstract base for a tympanometer instrument. Subclasses supply the identity and state members:
 * enabled flag, test battery, type, serial number, description and firmware version. It also holds
 * the ReadDataType setting, a set of notification property names, and two events that subclasses
 * raise through protected helpers.
 */
using System;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework.Property;

using ValbeLia.IxtadorTympanometry.Domain.Model;

using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public abstract class Tympanometer : NotifyPropertyChanged, ITympanometer<Tympanometry>
    {
        /// <summary>
        /// Each name is resolved once, when the type is initialized, from a property expression, so
        /// it can be matched against change notifications without a literal string.
        /// </summary>
        public static readonly string IsEnabledPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.IsEnabled);
        public static readonly string TestBatteryPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.TympanometryTestBattery);
        public static readonly string SerialNumberPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.SerialNumber);
        public static readonly string DescriptionPropertyName = TypeUtil.GetPropertyName<Tympanometer>(x => x.Description);

        public event Action<object, EventArgs> IoActivityEvent;
        public event Action<int, EventArgs> InstrumentErrorMessage;

        public ReadDataType ReadDataType { get; set; }
        public abstract bool IsEnabled { get; }
        public abstract ITestBattery TympanometryTestBattery { get; }
        public abstract TympanometerTypes TympanometerType { get; }
        public abstract ShortText SerialNumber { get; }
        public abstract ShortText Description { get; }
        public abstract Version FirmwareVersion { get; }

        private bool disposed;

        /// <summary>
        /// Runs the virtual overload with disposing set to true, then tells the garbage collector
        /// to skip finalization for this object.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes every call after the first return without effect.
            if (disposed)
                return;

            disposed = true;
        }

        protected void RaiseIoActivityEvent(object sender, EventArgs e)
        {
            // The null-conditional call reads the delegate once, so with no subscribers nothing
            // happens.
            IoActivityEvent?.Invoke(sender, e);
        }

        /// <summary>
        /// The error is passed on to subscribers as an integer message code together with the event
        /// args.
        /// </summary>
        protected void PostInstrumentError(int message, EventArgs e)
        {
            InstrumentErrorMessage?.Invoke(message, e);
        }
    }
}
