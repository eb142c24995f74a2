/*
 * Declares the contract for a patulous tympanometry test, extending ITympanometry with several
 * things: stimulus settings (auto-sequence switch, stimulus, ear status, on and off durations,
 * click rate); trace and XY-pair collections that are read-only as properties and changed through
 * single and bulk Add and Remove members; and marking and reflex type and result fields.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public interface IPatulousEtfTympanometry : ITympanometry
    {
        OnOff AutoSequence { get; set; }
        Stimulus Stimulus { get; set; }

        StimulusEarStatus StimulusEarStatus { get; set; }
        Millisecond OnDuration { get; set; }
        Millisecond OffDuration { get; set; }
        double ClickRate { get; set; }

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
