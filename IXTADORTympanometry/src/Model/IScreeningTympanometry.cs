/*
 * Contract for a screening tympanometry test: it extends ITympanometry with start pressure,
 * baseline and gradient settings, ear canal volume, a cursor position, reflex data and a set of
 * diagnostic lines.
 */
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public interface IScreeningTympanometry<TLine> : ITympanometry

        where TLine : IDiagnosticLine
    {
        Pressure StartPressure { get; set; }
        OnOff BaselineStatus { get; set; }
        BaselineConfiguration BaselineConfiguration { get; set; }
        OnOff OrigBaselineStatus { get; set; }
        GradientStatus GradientStatus { get; set; }
        double EarCanalVolumeOrC1 { get; set; }
        string EarCanalVolumeOrC1Label { get; }
        Pressure CursorXValue { get; set; }
        /// <summary>
        /// Lines has no setter, so through this interface lines change only via Add and Remove,
        /// each reporting a bool outcome.
        /// </summary>
        bool Add(TLine diagnosticLine);
        bool Remove(TLine diagnosticLine);
        IEnumerable<TLine> Lines { get; }
        IEnumerable<ScreenerReflexData> ScreeningReflexs { get; }
        ScreeningStimulusEarStatus StimulusEarStatus { get; set; }
    }
}
