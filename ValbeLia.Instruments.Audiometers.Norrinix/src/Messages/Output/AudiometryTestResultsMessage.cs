/*
 * Holds one audiometry results record as a set of fields kept by an OutputFieldFactory. A message
 * is built either blank, tagged RecordType.Audiometry, or from a TextReader, where the base class
 * reads first and the factory then decodes its own fields. CtorHelper must run before decoding so
 * the factory already holds one composite ear/transducer/auto-level field and one measurement
 * field for each supported frequency. Ear side, transducer and the auto-hearing-level flag share
 * that composite field, so each setter builds a new EarHeadphoneAuto that keeps the other two
 * parts. Encode writes the base part and then the fields, and Equals compares both.
 */
using System.Collections.Generic;
using System.IO;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Output;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
    /// <summary>
    /// 19.3 Audiometry Test Results Message
    /// </summary>
    public class AudiometryTestResultsMessage : OutputMessage
    {
        /// <summary>
        /// Eleven frequencies from 125 Hz to 8000 Hz; each gets its own measurement field, and any
        /// other frequency fails the constraint in SetMeasurement and GetMeasurement.
        /// </summary>
        private static readonly Hertz[] SupportedFrequencyValues = new[]
            {
                FrequencyUtil.F125, 
                FrequencyUtil.F250, 
                FrequencyUtil.F500,
                FrequencyUtil.F750,
                FrequencyUtil.F1000,
                FrequencyUtil.F1500,
                FrequencyUtil.F2000,
                FrequencyUtil.F3000,
                FrequencyUtil.F4000,
                FrequencyUtil.F6000,
                FrequencyUtil.F8000
            };

        /// <summary>
        /// Only Left or Right pass the check, so no other Ear value can be stored through EarSide.
        /// </summary>
        private static readonly IConstraint<Ear> EarSideConstraint = new MustEqualOneOf<Ear>(Ear.Left, Ear.Right);
        private static readonly IConstraint<Hertz> SupportedFrequencyConstraint = new MustEqualOneOf<Hertz>(SupportedFrequencyValues);
        private static readonly IConstraint<Transducer> TransducerConstraint = new MustEqualOneOf<Transducer>(Transducer.Phone, Transducer.Insert);
        
        private Field<EarHeadphoneAuto> earHeadphoneAutoField;
        /// <summary>
        /// Keyed by frequency; filled once in CtorHelper, so lookups only succeed for the values in
        /// SupportedFrequencyValues.
        /// </summary>
        private readonly Dictionary<Hertz, Field<Measurement>> measurementFields = new Dictionary<Hertz, Field<Measurement>>();
        private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();

        public AudiometryTestResultsMessage()
            : base(RecordType.Audiometry)
        {
            CtorHelper();
        }

        public AudiometryTestResultsMessage(TextReader reader)
            : base(reader)
        {
            CtorHelper();
            fieldFactory.Decode(reader);
        }

        private void CtorHelper()
        {
            fieldFactory.Create(out earHeadphoneAutoField, false, null);
            foreach (var supportedFrequency in SupportedFrequencies)
            {
                Field<Measurement> field;
                fieldFactory.Create(out field, false, null);
                // Add would throw on a repeated frequency; the supported list holds distinct
                // values.
                measurementFields.Add(supportedFrequency, field);
            }
        }

        public static IEnumerable<Hertz> SupportedFrequencies
        {
            get { return SupportedFrequencyValues; }
        }

        public Transducer Transducer
        {
            get
            {
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                // Null until one of the three setters has stored a composite value.
                return earHeadphoneAuto == null ? null : earHeadphoneAuto.Transducer;
            }
            set
            {
                // The value is checked against the Phone/Insert constraint before the composite
                // field is rebuilt.
                ConstraintUtil.Verify(TransducerConstraint, value);
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                if (earHeadphoneAuto == null)
                {
                    // Supply the other two properties individually.
                    earHeadphoneAutoField.Value = new EarHeadphoneAuto(null, value, false);
                    return;
                }
                // Example: with (Left, Phone, true) stored, setting Insert stores (Left, Insert,
                // true).
                earHeadphoneAutoField.Value = new EarHeadphoneAuto(earHeadphoneAuto.EarSide, value, earHeadphoneAuto.IsAutoHearingLevelActive);
            }
        }

        public Ear EarSide
        {
            get
            {
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                return earHeadphoneAuto == null ? null : earHeadphoneAuto.EarSide;
            }
            set
            {
                ConstraintUtil.Verify(EarSideConstraint, value);
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                if (earHeadphoneAuto == null)
                {
                    // Supply the other two properties individually.
                    earHeadphoneAutoField.Value = new EarHeadphoneAuto(value, null, false);
                    return;
                }
                earHeadphoneAutoField.Value = new EarHeadphoneAuto(value, earHeadphoneAuto.Transducer, earHeadphoneAuto.IsAutoHearingLevelActive);
            }
        }

        public bool IsAutoHearingLevelActive
        {
            get
            {
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                // Reads as false when no composite value exists yet, unlike the other two getters,
                // which return null.
                return earHeadphoneAuto != null && earHeadphoneAuto.IsAutoHearingLevelActive;
            }
            set
            {
                var earHeadphoneAuto = earHeadphoneAutoField.Value;
                if (earHeadphoneAuto == null)
                {
                    // Supply the other two properties individually.
                    earHeadphoneAutoField.Value = new EarHeadphoneAuto(null, null, value);
                    return;
                }
                earHeadphoneAutoField.Value = new EarHeadphoneAuto(earHeadphoneAuto.EarSide, earHeadphoneAuto.Transducer, value);
            }
        }

        public void SetMeasurement(Hertz supportedFrequency, Measurement measurement)
        {
            ConstraintUtil.Verify(SupportedFrequencyConstraint, supportedFrequency);
            // For example, SetMeasurement(FrequencyUtil.F1000, m) fills only the 1000 Hz field;
            // the other frequencies keep their current values.
            measurementFields[supportedFrequency].Value = measurement;
        }

        public Measurement GetMeasurement(Hertz supportedFrequency)
        {
            ConstraintUtil.Verify(SupportedFrequencyConstraint, supportedFrequency);
            return measurementFields[supportedFrequency].Value;
        }

        /// <summary>
        /// The base part is written before the fields, the same order the reader constructor reads
        /// them.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// Two messages are equal only when they are the same type, their base parts are equal and
        /// their field factories compare equal.
        /// </summary>
        public override bool Equals(object obj) =>
            obj is AudiometryTestResultsMessage other && base.Equals(other) && fieldFactory.Equals(other.fieldFactory);
    }
}
