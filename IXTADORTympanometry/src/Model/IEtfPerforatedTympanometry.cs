/*
 * Declares the settings and results of the perforated tube-function test as one flat set of
 * properties: a millisecond time axis, a pressure ceiling, the numbered event fields and a cursor,
 * plus a batch Add for curve points. Unlike the other test contracts here, it does not derive from
 * ITympanometry.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// Contract for the perforated tube-function test with three numbered open and close events,
    /// each with its time and pressure.
    /// </summary>
    public interface IEtfPerforatedTympanometry
    {
        Millisecond Timebase { get; set; }

        Pressure MaximumPressure { get; set; }

        Millisecond OpenTime1 { get; set; }

        Millisecond CloseTime1 { get; set; }

        Pressure OpenPressure1 { get; set; }

        Pressure ClosePressure1 { get; set; }

        Millisecond OpenTime2 { get; set; }

        Millisecond CloseTime2 { get; set; }

        Pressure OpenPressure2 { get; set; }

        Pressure ClosePressure2 { get; set; }

        Millisecond OpenTime3 { get; set; }

        Millisecond CloseTime3 { get; set; }

        Pressure OpenPressure3 { get; set; }

        Pressure ClosePressure3 { get; set; }

        /// <summary>
        /// The cursor X is a time and its Y a pressure, matching the units of the open and close
        /// time and pressure fields.
        /// </summary>
        Millisecond CursorXValue { get; set; }

        Pressure CursorYValue { get; set; }

        void Add(IEnumerable<XyPair> pairs);
    }
}
