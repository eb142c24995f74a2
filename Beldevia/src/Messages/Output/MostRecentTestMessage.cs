/*
 * Builds an outbound record of type 9 for one audiometric test result and writes it as text. The
 * constructor creates every field through one shared field factory, and Encode lets the base
 * Message write first and then has that same factory write the fields. Nested encoders turn ears,
 * frequencies and masking stimuli into one- or two-character codes. The frequency encoder adds a
 * "12" code that stands only for the distinct HighFrequency8000Hertz object, both when writing and
 * when reading.
 */
using System.IO;
using System.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using ValbeLia.Instruments.Legacy.Messages.Output;

namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
    public class MostRecentTestMessage : Message
    {
        /// <summary>
        /// Passed to the base Message constructor as this record's type number.
        /// </summary>
        private const int RecordTypeValue = 9;

        private readonly Field<int>         idNumberField;
        private readonly Field<Ear>         earField;
        private readonly Field<Hertz>       frequencyField;

        private readonly Field<Measurement> airConductionMeasurementField;
        private readonly Field<Measurement> airConductionMaskingMeasurementField;

        private readonly Field<Measurement> boneConductionMeasurementField;
        private readonly Field<Measurement> boneConductionMaskingMeasurementField;
        private readonly Field<BoneVibrator> boneCalibrationTypeField;

        private readonly Field<Measurement> soundFieldMeasurementField;

        private readonly Field<Measurement> speechMeasurementField;
        private readonly Field<Measurement> speechMaskingMeasurementField;
        private readonly Field<Stimulus>    speechMaskingTypeField;
        private readonly Field<int>         speechNumberPresentedField;
        private readonly Field<int>         speechNumberCorrectField;

        /// <summary>
        /// Every field below is created through this one factory, and Encode later asks the same
        /// factory to write them, so the Create calls in the constructor must have run before
        /// Encode is used.
        /// </summary>
        private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

        public MostRecentTestMessage() : base(RecordTypeValue)
        {
            // The 4, 0 and 9999 pair a width with a range: 9999 is the largest four-digit value.
            fieldFactory.Create(out idNumberField, 4, 0, 9999);
            
            // The constraint is built from EarEncoder's domain values, so only the ears that
            // encoder maps, Right and Left, are accepted; Left is the starting value.
            fieldFactory.Create(out earField, EarEncoder.Instance, EarFieldConstraint, Ear.Left);
            // Frequencies are limited to those FrequencyEncoder maps, and the default is the first
            // of its domain values.
            fieldFactory.Create(out frequencyField, FrequencyEncoder.Instance, FrequencyFieldConstraint, FrequencyDefaultValue);

            fieldFactory.Create(out airConductionMeasurementField, false, null);
            // Masking levels use the encoder's MaskingInstance rather than the encoder the plain
            // measurement fields get.
            fieldFactory.Create(out airConductionMaskingMeasurementField, Encoders.MeasurementEncoder.MaskingInstance);

            fieldFactory.Create(out boneConductionMeasurementField, false, null);
            fieldFactory.Create(out boneConductionMaskingMeasurementField, Encoders.MeasurementEncoder.MaskingInstance);
            fieldFactory.Create(out boneCalibrationTypeField, true, Enumeration<BoneVibrator>.DefaultValue);

            fieldFactory.Create(out soundFieldMeasurementField, false, null);

            fieldFactory.Create(out speechMeasurementField, false, null);
            fieldFactory.Create(out speechMaskingMeasurementField, Encoders.MeasurementEncoder.MaskingInstance);
            fieldFactory.Create(out speechMaskingTypeField, StimulusEncoder.Instance, SpeechMaskingTypeFieldConstraint, SpeechMaskingTypeDefaultValue);
            // Two-digit counts, so presented and correct both range from 0 to 99.
            fieldFactory.Create(out speechNumberPresentedField, 2, 0, 99);
            fieldFactory.Create(out speechNumberCorrectField, 2, 0, 99);
        }

        /// <summary>
        /// The base Message writes first, then the fields follow.
        /// </summary>
        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);

            fieldFactory.Encode(textWriter);
        }

        /// <summary>
        /// These statics read the nested encoders' Instance fields, so each encoder's table must
        /// already be filled when they are read.
        /// </summary>
        private static readonly Hertz                    FrequencyDefaultValue = FrequencyEncoder.Instance.DomainValues.First();
        private static readonly IConstraint<Hertz>       FrequencyFieldConstraint = new MustEqualOneOf<Hertz>(FrequencyEncoder.Instance.DomainValues);

        private static readonly Stimulus                 SpeechMaskingTypeDefaultValue = StimulusEncoder.Instance.DomainValues.First();
        private static readonly IConstraint<Stimulus>    SpeechMaskingTypeFieldConstraint = new MustEqualOneOf<Stimulus>(StimulusEncoder.Instance.DomainValues);

        private static readonly IConstraint<Ear>          EarFieldConstraint = new MustEqualOneOf<Ear>(EarEncoder.Instance.DomainValues);

        /// <summary>
        /// Maps each ear to a single character: '2' for Right, '3' for Left.
        /// </summary>
        private class EarEncoder : OneCharEncoder<Ear>
        {
            private EarEncoder()
            {
                Add('2', Ear.Right);
                Add('3', Ear.Left);
            }

            public static readonly EarEncoder Instance = new EarEncoder();
        }
        
        /// <summary>
        /// Two-character frequency codes; single-digit codes carry a leading space, so 500 Hz is
        /// written as " 2". "12" is not in the table and is handled by the Encode and Decode
        /// overrides, while "21" maps to null.
        /// </summary>
        private class FrequencyEncoder : FixedStringEncoder<Hertz>
        {
            private const string HighFrequency8000HertzEncodedValue = ("12");

            public static readonly FrequencyEncoder Instance = new FrequencyEncoder();

            private FrequencyEncoder() : base(2)
            {
                Add(" 0", FrequencyUtil.F125);
                Add(" 1", FrequencyUtil.F250);
                Add(" 2", FrequencyUtil.F500);
                Add(" 3", FrequencyUtil.F750);
                Add(" 4", FrequencyUtil.F1000);
                Add(" 5", FrequencyUtil.F1500);
                Add(" 6", FrequencyUtil.F2000);
                Add(" 7", FrequencyUtil.F3000);
                Add(" 8", FrequencyUtil.F4000);
                Add(" 9", FrequencyUtil.F6000);
                Add("10", FrequencyUtil.F8000);
                Add("11", FrequencyUtil.F12000);
                Add("13", FrequencyUtil.F9000);
                Add("14", FrequencyUtil.F10000);
                Add("15", FrequencyUtil.F11200);
                Add("16", FrequencyUtil.F12500);
                Add("17", FrequencyUtil.F14000);
                Add("18", FrequencyUtil.F16000);
                Add("19", FrequencyUtil.F18000);
                Add("20", FrequencyUtil.F20000);
                Add("21", null);
            }

            /// <summary>
            /// With a null writer nothing is written.
            /// </summary>
            public override void Encode(TextWriter textWriter, Hertz domainValue)
            {
                if (textWriter == null)
                {
                    return;
                }

                // When encoutering a high-frequency value of 8000Hz, we must
                // override the default value from the enun/dictionary encoder.
                // This is because the Beldevia measurement has an enum for this
                // and the frequency has a distinct enum for it.
                if (ReferenceEquals(MostRecentTestMessage.HighFrequency8000Hertz, domainValue))
                {
                    // Writes "12" directly because the table holds no entry that base.Encode could
                    // turn into that code.
                    textWriter.Write(HighFrequency8000HertzEncodedValue);
                }
                else
                {
                    // Any other Hertz, including a separate object that also holds 8000 Hz, is
                    // encoded through the table, since the check above compares references and not
                    // values.
                    base.Encode(textWriter, domainValue);
                }
            }

            /// <summary>
            /// Returns null when there is no reader; otherwise the lookup runs first and its raw
            /// key is checked afterwards.
            /// </summary>
            public override Hertz Decode(TextReader textReader)
            {
                if (textReader == null)
                {
                    return null;
                }

                // Do the normal frequency decoding.
                Hertz decodedFrequency = base.Decode(textReader);
                
                // If the decoded value matches a BELDEVIA-format 8000Hz
                // special value, we have to override the normal decoding.        
                if (false == HighFrequency8000HertzEncodedValue.Equals(lastKeyRead))
                {
                    // For example, " 4" gives back the table's F1000 value unchanged.
                    return decodedFrequency;
                }
                else
                {
                    // A raw "12" gives the shared HighFrequency8000Hertz object, so encoding it
                    // again produces "12".
                    return MostRecentTestMessage.HighFrequency8000Hertz;
                }
            }

            /// <summary>
            /// Records the raw key while base.Decode reads it, so Decode can check the key after
            /// the lookup. The key is stored on the single shared Instance, so Decode must read it
            /// straight after base.Decode returns.
            /// </summary>
            protected override string ReadKey(TextReader reader)
            {
                lastKeyRead = base.ReadKey(reader);
                return lastKeyRead;
            }

            // String read raw from the text supplied by the reader.
            private string lastKeyRead = string.Empty;  
        }

        /// <summary>
        /// Its reference identity is what marks a frequency for the "12" code when encoding.
        /// </summary>
        public readonly static Hertz HighFrequency8000Hertz  = new Hertz(8000d);

        /// <summary>
        /// Two-character masking-stimulus codes; " 0" maps to null, and " 1" to " 4" map to the
        /// four named stimuli.
        /// </summary>
        public sealed class StimulusEncoder : FixedStringEncoder<Stimulus>
        {
            public static readonly StimulusEncoder Instance = new StimulusEncoder();

            private StimulusEncoder() : base(2)
            {
                Add(" 0", null);
                Add(" 1", Stimulus.WhiteNoise);
                Add(" 2", Stimulus.SpeechNoise);
                Add(" 3", Stimulus.ExtA);
                Add(" 4", Stimulus.ExtB);
            }
       }
    }
}
