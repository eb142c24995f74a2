using ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Linq.Expressions;

namespace GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    /// Represents measurement conditions used for an automated audiometry measurement.
    /// </summary>
    public class AudMeasurementConditions
    {

        /// <summary>
        /// Plain auto-properties with no change tracking or serialization; each value is whatever
        /// the caller last assigned, and the two doubles start at zero.
        /// </summary>
        public Ear EarSide { get; set; }

        public SignalType StimulusSignalType { get; set; }

        public SignalOutputType StimulusOutputType { get; set; }

        public HearingCondition HearingCondition { get; set; }

        public SignalType MaskingSignalType { get; set; }

        public SignalOutputType MaskingSignalOutput { get; set; }

        /// <summary>
        /// Gets or sets the Pure Tone Average (PTA).
        /// </summary>
        public double PtaValue { get; set; }

        /// <summary>
        /// Gets or sets the Speech Intelligibility Index (SII).
        /// </summary>
        public double SiiValue { get; set; }

        /// <summary>
        /// The speech type is held alongside the pure-tone values; nothing here checks that it
        /// matches the other settings.
        /// </summary>
        public SpeechType SpeechType { get; set; }

    }


}
