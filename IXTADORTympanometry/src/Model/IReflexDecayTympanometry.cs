/*
 * Describes a reflex decay test on top of ITympanometry. It carries timing, cursor, stimulus,
 * click rate, pressure and intensity settings and the fifty-percent decay time. It also holds
 * read-only sequences of traces and xy pairs that change only through Add and Remove.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using System.Collections.Generic;

    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;

    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

    public interface IReflexDecayTympanometry : ITympanometry
    {
        OnOff AutoSequence { get; set; }

        Millisecond Timebase { get; set; }

        Millisecond CursorXValue { get; set; }

        double? CursorY { get; set; }

        AdmittanceStatus AdmittanceStatus { get; set; }

        StimulusEarStatus StimulusEarStatus { get; set; }

        Millisecond OnDuration { get; set; }

        Stimulus Activator { get; set; }

        /// <summary>
        /// ClickRate is a double here but an int on IEtfPatulousTympanometry.
        /// </summary>
        double ClickRate { get; set; }

        Pressure Pressure { get; set; }

        IntensityUnit IntensityUnit { get; set; }

        Millisecond FiftyPercentDecayTime { get; set; }

        IEnumerable<Trace> Traces { get; }

        bool Add(Trace trace);



        void Add(IEnumerable<Trace> trace);

        bool Remove(Trace trace);



        IEnumerable<XyPair> XyPairs { get; }

        bool Add(XyPair xyPair);

        void Add(IEnumerable<XyPair> xyPairs);

        bool Remove(XyPair xyPair);


    }
}
