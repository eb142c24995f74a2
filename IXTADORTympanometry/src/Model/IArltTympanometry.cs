/*
 * Describes the data of one ARLT tympanometry test on top of ITympanometry. It covers timing,
 * cursor, stimulus, pressure and intensity settings, and read-only sequences of traces, xy pairs
 * and latency results. Those sequences are exposed only as enumerables, so they change only
 * through the Add and Remove overloads.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IArltTympanometry : ITympanometry
    {
        Millisecond Timebase { get; set; }

        Millisecond CursorXValue { get; set; }

        double? CursorY { get; set; }

        AdmittanceStatus AdmittanceStatus { get; set; }

        StimulusEarStatus StimulusEarStatus { get; set; }

        Millisecond OnDuration { get; set; }

        Stimulus Activator { get; set; }

        Pressure Pressure { get; set; }

        /// <summary>
        /// XyPairs has no setter; points are changed through Add(XyPair),
        /// Add(IEnumerable&lt;XyPair&gt;) and Remove(XyPair).
        /// </summary>
        IEnumerable<XyPair> XyPairs { get; }

        IntensityUnit IntensityUnit { get; set; }

        IEnumerable<Trace> Traces { get; }

        XyPair PeakPoint { get; set; }

        Millisecond PrestimulusTime { get; }

        int NumberAveraged { get; }

        LatencyMeasurementType MeasurementType { get; set; }

        IEnumerable<LatencyResult> LatencyResults { get; }

        IEnumerable<CalculatedLatencyResult> CalculatedResults { get; }

        /// <summary>
        /// Single-item Add and Remove return bool, while the batch Add overloads return void, so
        /// only single-item calls report an outcome to the caller.
        /// </summary>
        bool Add(Trace trace);

        void Add(IEnumerable<Trace> trace);

        void Add(LatencyResult result);

        void Add(List<LatencyResult> results);

        void Add(CalculatedLatencyResult result);

        void Add(List<CalculatedLatencyResult> results);

        bool Remove(Trace trace);

        bool Add(XyPair xyPair);

        void Add(IEnumerable<XyPair> xyPairs);

        bool Remove(XyPair xyPair);
    }
}
