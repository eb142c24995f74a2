using System;
using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     Extends IXTADOR common <see cref="IDevice" /> with audiometry domain specific aspects.
    /// </summary>
    public interface IAudiometer : IDevice, INotifyPropertyChanged
    {
        /// <summary>
        ///     Notifies the changes to I/O activity.
        /// </summary>
        event Action<object, EventArgs> IoActivityEvent;

        /// <summary>
        ///     Notifies the errors concerning audiometer.
        /// </summary>
        event Action<int, EventArgs> InstrumentErrorMessage;

        /// <summary>
        ///     Gets the test battery.
        /// </summary>
        /// <value>
        ///     The test battery.
        /// </value>
        ITestBattery TestBattery { get; }

        /// <summary>
        ///     Type of the audiometer.
        /// </summary>
        /// <value>
        ///     The type of the audiometer.
        /// </value>
        AudiometerType AudiometerType { get; }
    }
}
