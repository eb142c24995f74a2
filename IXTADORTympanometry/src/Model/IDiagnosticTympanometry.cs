/*
 * Describes a diagnostic tympanometry test that holds several curves of type TLine, each bound to
 * IDiagnosticLine, along with test-wide settings such as start pressure, baseline and gradient
 * status. Lines is read-only, so curves enter and leave only through Add and Remove.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    public interface IDiagnosticTympanometry<TLine> : ITympanometry where TLine : IDiagnosticLine
    {
        OnOff AutoSequence { get; set; }

        Pressure StartPressure { get; set; }

        OnOff BaselineStatus { get; set; }

        BaselineConfiguration BaselineConfiguration { get; set; }

        OnOff OrigBaselineStatus { get; set; }

        GradientStatus GradientStatus { get; set; }

        double EarCanalVolumeOrC1 { get; set; }

        Pressure CursorXValue { get; set; }

        IEnumerable<TLine> Lines { get; }

        /// <summary>
        /// Unit, the volume label, pressure rate, sweep direction and pressure range have only
        /// getters here, unlike the matching settable members on IDiagnosticLine.
        /// </summary>
        Unit Unit { get; }

        string EarCanalVolumeOrC1Label { get; }

        PressureRate PressureRate { get; }

        SweepDirection SweepDirection { get;  }

        PressureRange PressureRange { get;  }

        AdmittanceStatus AdmittanceStatus { get; set; }

        bool Add(TLine diagnosticLine);

        bool Remove(TLine diagnosticLine);
    }
}
