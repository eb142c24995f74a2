/*
 * Describes one measured curve in a diagnostic tympanometry test. It holds the curve's xy points
 * together with its cursor, admittance, pressure range and rate, sweep direction, peak and
 * gradient. Points are read through XyPairs and changed only through Add and Remove.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    public interface IDiagnosticLine
    {
        double? CursorY { get; set; }

        AdmittanceStatus AdmittanceStatus { get; set; }

        PressureRange PressureRange { get; set; }

        PressureRate PressureRate { get; set; }

        double? PressureRateValue { get; set; }

        double? PeakCompliance { get; set; }

        Pressure PeakPressure { get; set; }

        SweepDirection SweepDirection { get; set; }

        double? Gradient { get; set; }

        IEnumerable<XyPair> XyPairs { get; }

        bool Add(XyPair xyPair);

        void Add(IEnumerable<XyPair> xyPairsToAdd);

        bool Remove(XyPair xyPair);
    }
}
