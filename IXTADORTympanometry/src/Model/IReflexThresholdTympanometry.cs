/*
 * Declares the reflex threshold test: stimulus, timing and pressure settings, the hearing-level
 * range, a cursor and a trace mark. Recorded traces and curve points are exposed read-only and
 * changed only through the Add and Remove overloads. For each collection, Add for one item and
 * Remove return a bool, and Add for a batch returns nothing.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    /// <summary>
    /// Contract for the reflex threshold test; the hearing level is stepped between
    /// StartHearingLevel and StopHearingLevel.
    /// </summary>
    public interface IReflexThresholdTympanometry : ITympanometry
    {
        OnOff AutoSequence { get; set; }

        Millisecond Timebase { get; set; }

        Millisecond CursorXValue { get; set; }

        /// <summary>
        /// CursorY is nullable, unlike CursorXValue, so an unset Y cursor can be told apart from a
        /// cursor at zero.
        /// </summary>
        double? CursorY { get; set; }

        AdmittanceStatus AdmittanceStatus { get; set; }

        StimulusEarStatus StimulusEarStatus { get; set; }

        Execution Timing { get; set; }

        Millisecond OnDuration { get; set; }

        /// <summary>
        /// OnDuration and OffDuration use Millisecond, the same unit as Timebase and CursorXValue,
        /// so they share the trace's time axis.
        /// </summary>
        Millisecond OffDuration { get; set; }

        OnOff ThresholdSeek { get; set; }

        /// <summary>
        /// Null means no minimum change is set.
        /// </summary>
        double? MinimumChange { get; set; }

        Decibel StartHearingLevel { get; set; }

        Decibel StopHearingLevel { get; set; }

        Stimulus Activator { get; set; }

        double ClickRate { get; set; }

        Pressure Pressure { get; set; }

        IntensityUnit IntensityUnit { get; set; }

        /// <summary>
        /// Null means no trace is marked.
        /// </summary>
        int? TraceMark { get; set; }

        TraceType TraceType { get; set; }

        IEnumerable<Trace> Traces { get; }

        bool Add(Trace trace);

        void Add(IEnumerable<Trace> trace);

        bool Remove(Trace trace);

        IEnumerable<XyPair> XyPairs { get; }

        bool Add(XyPair xyPair);

        void Add(IEnumerable<XyPair> xyPairs);

        bool Remove(XyPair xyPair);

        bool Marked { get; set; }

        ReflexTypes ReflexType { get; set; }

        ReflexTestResults ReflexResult { get; set; }
    }
}
