/*
 * Contract for a tympanometer device: events for I/O activity and integer instrument error codes,
 * plus its test battery and type.
 */
using System;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// The out parameter makes this covariant, so a device for a derived test type fits where a
    /// Tympanometry device is expected.
    /// </summary>
    public interface ITympanometer<out TTympanometryTest> : IDevice
        where TTympanometryTest : Tympanometry
    {
        event Action<object, EventArgs> IoActivityEvent;
        event Action<int, EventArgs> InstrumentErrorMessage;


        ITestBattery TympanometryTestBattery { get; }
        TympanometerTypes TympanometerType { get; }
    }
}
