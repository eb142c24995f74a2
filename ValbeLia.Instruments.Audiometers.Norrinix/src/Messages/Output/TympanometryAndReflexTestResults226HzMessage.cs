using System;
using System.Collections.Generic;
using System.IO;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
using ValbeLia.Instruments.Legacy.Messages;
using ValbeLia.Instruments.Legacy.Messages.Encoders;
using PressureEncoder = ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders.PressureEncoder;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
    /// <summary>
    /// Concrete output message for the response that contains the results of a tympanometry and acoustic reflex test at 226 Hz.  In the original
    /// device API, this was referred to as the "T" frame message.
    /// </summary>
    public class TympanometryAndReflexTestResults226HzMessage : OutputMessage
    {
        /// <summary>
        /// Upper bound on compliance samples in the record; fewer may be turned into measurement
        /// points when the end index says so.
        /// </summary>
        private const int NumberOfMeasurements = 88;

        /// <summary>
        /// Only left or right is accepted for the ear side; the field starts at Ear.DefaultValue.
        /// </summary>
        private static readonly IConstraint<Ear> EarSideConstraint = new MustEqualOneOf<Ear>(new[] { Ear.Left, Ear.Right });
        private static readonly IEncoder<Volume> VolumeEncoder = new VolumeEncoder(4);
        private static readonly IEncoder<Volume> TwoByteVolumeEncoder = new VolumeEncoder(2);
        private static readonly IEncoder<Pressure> PressureEncoder = new PressureEncoder(-1);
        private static readonly IEncoder<int> TwoCharacterHexadecimalEncoder = new HexadecimalEncoder(2, false);

        private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();

        private Field<Ear> earField;

        private Field<Volume> earCanalVolumeField;

        private Field<Volume> peakComplianceVolumeField;

        private Field<Pressure> peakPressureField;

        private Field<Pressure> gradientPressureField;

        private Field<int> endIndexField;

        private Field<int> slowIndexField;

        private Field<int> fastIndexField;

        private List<Field<Volume>> volumeReadingFields;

        private Field<Volume> complianceAxisScaleField;

        private Field<int> numberOfReflexTestsField;

        private Field<string> junkField;

        private Field<List<ReflexTest>> reflexTestsField;

        private readonly List<MeasurementPoint> measurementPoints;

        /// <summary>
        /// Initializes a new instance of the <see cref="TympanometryAndReflexTestResults226HzMessage"/> class.
        /// </summary>
        public TympanometryAndReflexTestResults226HzMessage()
            : base(RecordType.TympanometryReflex226Hz)
        {
            // The same helper serves both constructors so that the field list, and therefore the
            // decode order, is identical in each.
            this.CtorHelper();
            this.measurementPoints = new List<MeasurementPoint>();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TympanometryAndReflexTestResults226HzMessage"/> class for decoding given
        /// data from a <see cref="TextReader"/>.
        /// </summary>
        /// <param name="reader">Reader from which encoded data is taken to be decoded.</param>
        public TympanometryAndReflexTestResults226HzMessage(TextReader reader)
            : base(reader)
        {
            this.CtorHelper();
            // Fields decode in exactly the order CtorHelper created them, so reordering the Create
            // calls changes how the record is read.
            this.fieldFactory.Decode(reader);

            // enrich the probe (measurement) points
            this.measurementPoints = new List<MeasurementPoint>();
            IEnumerator<Field<Volume>> enumerator = this.volumeReadingFields.GetEnumerator();
            // The end index is the last valid sample, so the count is end + 1, capped at the 88
            // slots. With the default of -1 this gives zero points and the constructor returns
            // early.
            int numberOfVolumeReadingsDelivered = Math.Min(this.endIndexField.Value + 1, this.volumeReadingFields.Count);
            for (int i = 0; i < numberOfVolumeReadingsDelivered; i++)
            {
                // MoveNext is always true here because the count never exceeds the list size.
                enumerator.MoveNext();
                this.measurementPoints.Add(new MeasurementPoint { Compliance = enumerator.Current.Value });
            }

            // find the peak compliance (peak of the graph)
            int peakComplianceIndex = -1;
            // Starting from MinValue lets the first sample become the peak. The strict comparison
            // keeps the earliest index when several samples tie for the peak.
            double highestCompliance = double.MinValue;
            for (var i = 0; i < numberOfVolumeReadingsDelivered; i++)
            {
                var complianceValue = this.measurementPoints[i].Compliance.Value;
                if (complianceValue <= highestCompliance)
                {
                    continue;
                }

                highestCompliance = complianceValue;
                peakComplianceIndex = i;
            }

            // Reached only when no samples were delivered; measurement points stay empty and carry
            // no pressures.
            if (peakComplianceIndex == -1)
            {
                return;
            }

            // now accumulate pressure values from the peak point on down, using the Slow index to 
            // determine the rate of accumulation to the left of the peak, and the Fast index, the rate to the right of
            // the peak
            Pressure currentPressure = this.peakPressureField.Value ?? new Pressure(0);
            // A -400 peak pressure with the peak at the first sample is rewritten to 200 on the
            // message. The curve is then built from 200 at the peak.
            if (currentPressure.Value == -400 && peakComplianceIndex == 0)
            {
                this.peakPressureField.Value = new Pressure(200);
                currentPressure = new Pressure(200);
            }

            // The peak sample anchors the pressure axis, and every other point is stepped outward
            // from it.
            this.measurementPoints[peakComplianceIndex].Pressure = currentPressure;

            int slowIndexValue = this.slowIndexField.Value;
            // A value of 255 means no slow index was given; using the peak index makes every point
            // to the left step by 12.
            if (slowIndexValue == 255)
            {
                slowIndexValue = peakComplianceIndex;
            }

            // Walking left, pressure rises: 12 per step at or below the slow index, 3 above it.
            // For example, with the peak at 5, slow index 2 and peak pressure 0, indices 4..0 get
            // 3, 6, 18, 30, 42.
            for (var i = peakComplianceIndex - 1; i > -1; i--)
            {
                currentPressure = new Pressure(currentPressure.Value + (i <= slowIndexValue ? 12 : 3));
                this.measurementPoints[i].Pressure = currentPressure;
            }

            // The right-hand walk restarts from the peak field, which may hold the 200 written
            // above; the peak point used the same value in that case.
            currentPressure = this.peakPressureField.Value ?? new Pressure(0);
            int fastIndexValue = this.fastIndexField.Value;
            // A value of 255 means no fast index was given; using the peak index makes every point
            // to the right step by 12.
            if (fastIndexValue == 255)
            {
                fastIndexValue = peakComplianceIndex;
            }

            // Walking right, pressure falls: 3 per step up to the fast index, 12 beyond it. For
            // example, with the peak at 0, fast index 2 and pressure 0, indices 1..3 get -3, -6,
            // -18.
            for (var i = peakComplianceIndex + 1; i < numberOfVolumeReadingsDelivered; i++)
            {
                currentPressure = new Pressure(currentPressure.Value - (i <= fastIndexValue ? 3 : 12));
                this.measurementPoints[i].Pressure = currentPressure;
            }
        }

        /// <summary>
        /// Gets the ear side for which these results are associated.
        /// </summary>
        public Ear EarSide
        {
            get
            {
                return this.earField.Value;
            }

            set
            {
                this.earField.Value = value;
            }
        }

        /// <summary>
        /// Gets the volume of the ear canal for which the results are associated.
        /// </summary>
        public Volume EarCanalVolume
        {
            get
            {
                return this.earCanalVolumeField.Value;
            }

            set
            {
                this.earCanalVolumeField.Value = value;
            }
        }

        /// <summary>
        /// Gets the volume of the peak compliance.
        /// </summary>
        public Volume PeakComplianceVolume
        {
            get
            {
                return this.peakComplianceVolumeField.Value;
            }

            set
            {
                this.peakComplianceVolumeField.Value = value;
            }
        }

        /// <summary>
        /// Gets the peak pressure.
        /// </summary>
        public Pressure PeakPressure
        {
            get
            {
                // Substitutes 0 when the decoded peak pressure is null.
                return this.peakPressureField.Value ?? new Pressure(0);
            }

            set
            {
                this.peakPressureField.Value = value;
            }
        }

        /// <summary>
        /// Gets the gradient pressure at which the compliance measurements were taken with respect to this equipment.
        /// </summary>
        public Pressure GradientPressure
        {
            get
            {
                return this.gradientPressureField.Value;
            }

            set
            {
                this.gradientPressureField.Value = value;
            }
        }

        /// <summary>
        /// Gets the volume plateau readings.
        /// </summary>
        public IEnumerable<MeasurementPoint> MeasurementPoints
        {
            get
            {
                return this.measurementPoints;
            }
        }

        /// <summary>
        /// Gets the compliance axis scale (from the response).
        /// </summary>
        public Volume ComplianceAxisScale
        {
            get
            {
                return this.complianceAxisScaleField.Value;
            }

            set
            {
                this.complianceAxisScaleField.Value = value;
            }
        }

        /// <summary>
        /// Gets the reflex test results.
        /// </summary>
        public IEnumerable<ReflexTest> ReflexTests
        {
            get
            {
                List<ReflexTest> reflexTests = this.reflexTestsField.Value;
                // The reported count is clamped to between 0 and the four decoded slots, so a
                // wrong count can never overrun the list.
                int numberOfReflexTests = Math.Max(0, Math.Min(this.numberOfReflexTestsField.Value, reflexTests.Count));
                return reflexTests.GetRange(0, numberOfReflexTests);
            }
        }

        public override void Encode(TextWriter textWriter)
        {
            base.Encode(textWriter);
            this.fieldFactory.Encode(textWriter);
        }

        public override bool Equals(object obj)
        {
            var other = obj as TympanometryAndReflexTestResults226HzMessage;
            return other != null && base.Equals(other) && this.fieldFactory.Equals(other.fieldFactory);
        }

        private void CtorHelper()
        {
            // populate fields
            this.fieldFactory.Create(out this.earField, EarSideConstraint, Ear.DefaultValue);
            this.fieldFactory.Create(out this.earCanalVolumeField, VolumeEncoder);
            this.fieldFactory.Create(out this.peakComplianceVolumeField, VolumeEncoder);
            this.fieldFactory.Create(out this.peakPressureField, PressureEncoder);
            this.fieldFactory.Create(out this.gradientPressureField, PressureEncoder);
            // Hex-decoded indexes default to -1. Slow and fast are limited to 0xFF, which leaves
            // room for the 255 marker.
            this.fieldFactory.Create(out this.endIndexField, TwoCharacterHexadecimalEncoder, int.MinValue, int.MaxValue, -1);
            this.fieldFactory.Create(out this.slowIndexField, TwoCharacterHexadecimalEncoder, int.MinValue, 0xFF, -1);
            this.fieldFactory.Create(out this.fastIndexField, TwoCharacterHexadecimalEncoder, int.MinValue, 0xFF, -1);

            // there is a loop on these
            this.volumeReadingFields = new List<Field<Volume>>();
            for (var i = 0; i < NumberOfMeasurements; i++)
            {
                this.fieldFactory.Create(out Field<Volume> volumeReadingField, TwoByteVolumeEncoder);
                this.volumeReadingFields.Add(volumeReadingField);
            }

            this.fieldFactory.Create(out this.complianceAxisScaleField, AxisScaleEncoder.Instance);
            this.fieldFactory.Create(out this.numberOfReflexTestsField, TwoCharacterHexadecimalEncoder, int.MinValue, int.MaxValue, 0);
            // Two characters between the reflex-test count and the tests are read only to keep the
            // positions aligned.
            this.fieldFactory.Create(out this.junkField, 2);
            // Four reflex tests are always read, whatever the count field says.
            this.fieldFactory.Create(out this.reflexTestsField, 4, textReader => new ReflexTest(textReader));
        }

        /// <summary>
        /// Acoustic reflex test results.
        /// </summary>
        public class ReflexTest : IEncodable
        {
            private static readonly IEncoder<Volume> FourByteVolumeEncoder = new VolumeEncoder(4);

            private Field<PackedBitField> packedBitField;

            private Field<Volume> baselineAverageField;

            private Field<Volume> reflexAverageField;

            private Field<List<ReflexComplianceMeasurement>> reflexComplianceMeasurementsField;

            private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();

            /// <summary>
            /// Initializes a new instance of the <see cref="ReflexTest"/> class for decoding given
            /// data from a <see cref="TextReader"/>.
            /// </summary>
            /// <param name="reader">Reader from which encoded data is taken to be decoded.</param>
            public ReflexTest(TextReader reader)
            {
                this.CtorHelper();
                this.fieldFactory.Decode(reader);
                List<ReflexComplianceMeasurement> reflexCompliance = this.reflexComplianceMeasurementsField.Value;
                // A zero in the tenth sample is treated as padding and removed. A zero ninth
                // sample is then removed as well, so a test keeps 10, 9 or 8 samples.
                if (reflexCompliance[9].Compliance.Value != 0)
                {
                    return;
                }

                reflexCompliance.RemoveAt(9);
                if (reflexCompliance[8].Compliance.Value == 0)
                {
                    reflexCompliance.RemoveAt(8);
                }
            }

            /// <summary>
            /// Gets the frequency at which this reflex test was applied.
            /// </summary>
            public Hertz Frequency
            {
                get
                {
                    PackedBitField bitField = this.packedBitField.Value;
                    return bitField?.Frequency;
                }
            }

            /// <summary>
            /// Gets the intensity level of the test signal.
            /// </summary>
            public Decibel IntensityLevel
            {
                get
                {
                    PackedBitField bitField = this.packedBitField.Value;
                    return bitField?.IntensityLevel;
                }
            }

            /// <summary>
            /// Gets the result of the reflex test.
            /// </summary>
            public ReflexTestResults ReflexResult
            {
                get
                {
                    PackedBitField bitField = this.packedBitField.Value;
                    // A missing bit field reports NoData rather than null.
                    return bitField?.ReflexResult ?? ReflexTestResults.NoData;
                }
            }

            /// <summary>
            /// Gets a value indicating whether this is an ipsilateral reflex test; i.e. the signal test was generated on the same side on which
            /// the reflex was measured.  
            /// </summary>
            public bool IsIpsi
            {
                get
                {
                    PackedBitField bitField = this.packedBitField.Value;
                    return bitField != null && bitField.IsIpsi;
                }
            }

            /// <summary>
            /// Gets the baseline average.
            /// </summary>
            public Volume BaselineAverage
            {
                get
                {
                    return this.baselineAverageField.Value;
                }
            }

            /// <summary>
            /// Gets the reflex average.
            /// </summary>
            public Volume ReflexAverage
            {
                get
                {
                    return this.reflexAverageField.Value;
                }
            }

            /// <summary>
            /// Gets the reflex compliance volumes.
            /// </summary>
            public IEnumerable<ReflexComplianceMeasurement> ReflexComplianceMeasurements
            {
                get
                {
                    return this.reflexComplianceMeasurementsField.Value;
                }
            }

            /// <summary>
            /// Forces the implementing class to encode its state into the given text stream.
            /// </summary>
            /// <param name="textWriter">TextWriter to which this object is to be encoded.</param>
            public void Encode(TextWriter textWriter)
            {
                throw new NotSupportedException();
            }

            public override bool Equals(object obj)
            {
                var other = obj as ReflexTest;
                return other != null && this.fieldFactory.Equals(other.fieldFactory);
            }

            private void CtorHelper()
            {
                this.fieldFactory.Create(out this.packedBitField, PackedBitFieldEncoder.Instance);
                this.fieldFactory.Create(out this.baselineAverageField, FourByteVolumeEncoder);
                this.fieldFactory.Create(out this.reflexAverageField, FourByteVolumeEncoder);
                this.fieldFactory.Create(out this.reflexComplianceMeasurementsField, 10, reader => new ReflexComplianceMeasurement(reader));
            }

            /// <summary>
            /// Defines the packed bit values for use by <see cref="ReflexTest"/>.
            /// </summary>
            public class PackedBitField
            {
                /// <summary>
                /// Gets or sets the intensity level.
                /// </summary>
                /// <value>
                /// The intensity level.
                /// </value>
                public Decibel IntensityLevel { get; set; }

                /// <summary>
                /// Gets or sets the reflex result.
                /// </summary>
                /// <value>
                /// The reflex result.
                /// </value>
                public ReflexTestResults ReflexResult { get; set; }

                /// <summary>
                /// Gets or sets the frequency.
                /// </summary>
                /// <value>
                /// The frequency.
                /// </value>
                public Hertz Frequency { get; set; }

                /// <summary>
                /// Gets or sets a value indicating whether this instance is ipsi.
                /// </summary>
                /// <value>
                ///   <c>true</c> if this instance is ipsi; otherwise, <c>false</c>.
                /// </value>
                public bool IsIpsi { get; set; }

                public override bool Equals(object obj)
                {
                    var other = obj as PackedBitField;
                    return other != null && Equals(this.IntensityLevel, other.IntensityLevel) && Equals(this.ReflexResult, other.ReflexResult) &&
                           Equals(this.Frequency, other.Frequency) && this.IsIpsi == other.IsIpsi;
                }
            }

            /// <summary>
            /// Encodes the <see cref="PackedBitField" /> and its component fields as text output.
            /// </summary>
            public class PackedBitFieldEncoder : IEncoder<PackedBitField>
            {
                /// <summary>
                /// The instance
                /// </summary>
                public static readonly PackedBitFieldEncoder Instance = new PackedBitFieldEncoder();

                private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(2, false);

                private static readonly Hertz[] Frequencies = { FrequencyUtil.F500, FrequencyUtil.F1000, FrequencyUtil.F2000, FrequencyUtil.F4000 };

                private static readonly IDictionary<Hertz, Decibel[]> IntensityLevels = new Dictionary<Hertz, Decibel[]>
                {
                    [FrequencyUtil.F500] = new[] { new Decibel(80), new Decibel(90), new Decibel(100) },
                    [FrequencyUtil.F1000] = new[] { new Decibel(85), new Decibel(95), new Decibel(105) },
                    [FrequencyUtil.F2000] = new[] { new Decibel(85), new Decibel(95), new Decibel(105) },
                    [FrequencyUtil.F4000] = new[] { new Decibel(80), new Decibel(90), new Decibel(100) },
                };

                /// <summary>
                /// Gets the (fixed) number of characters delivered by the encoded object.
                /// </summary>
                public int NumberOfCharacters
                {
                    get
                    {
                        return Encoder.NumberOfCharacters;
                    }
                }

                /// <summary>
                /// Encodes the given object to the given TextWriter.
                /// </summary>
                /// <param name="textWriter">TextWriter containing encoded data of the object, if any.</param>
                /// <param name="value">The value.</param>
                public void Encode(TextWriter textWriter, PackedBitField value)
                {
                    throw new NotSupportedException();
                }

                /// <summary>
                /// Decodes the given TextWriter, constructing an instance of the a packed bit field of type <see cref="PackedBitField" />.
                /// </summary>
                /// <param name="textReader">TextReader containing encoded data that is to be decoded into an object.</param>
                /// <returns>PackedBitField</returns>
                public PackedBitField Decode(TextReader textReader)
                {
                    if (textReader == null)
                    {
                        return null;
                    }

                    int bits = Encoder.Decode(textReader);

                    // Bit layout: bits 0-1 are intensity, 2-3 the result, 4-5 the frequency, and
                    // bit 6 ipsi (0) or contra (1). For example, 0x25 gives intensity 1, result 1
                    // and 2000 Hz, so 95 dB ipsi with a reflex detected.
                    int reflexResultIndex = (bits & 0xC) >> 2;
                    // An intensity code of 3 is clamped to the highest level so the three-entry
                    // table is never overrun.
                    int intensityIndex = Math.Min(2, bits & 3);
                    int frequencyIndex = (bits & 0x30) >> 4;
                    int ipsiContraIndex = (bits & 0x40) >> 6;

                    Hertz frequency = Frequencies[frequencyIndex];
                    Decibel intensity = IntensityLevels[frequency][intensityIndex];
                    ReflexTestResults reflexResults = ReflexTestResults.NoData;

                    // (0xC - 0xF) indicates reversal, which we will assume has occured in the response
                    switch (reflexResultIndex)
                    {
                        // A result code of 3 matches no case and stays NoData.
                        case 0:
                            reflexResults = ReflexTestResults.NotTested;
                            break;
                        case 1:
                            reflexResults = ReflexTestResults.RefexDetected;
                            break;
                        case 2:
                            reflexResults = ReflexTestResults.NoReflex;
                            break;
                    }

                    bool isIpsi = ipsiContraIndex == 0;

                    // units were packaged as <reflexResult><frequency><intensity><ipsi/contra>, all encoded into a two-char hexadecimal value
                    return new PackedBitField
                    {
                        Frequency = frequency,
                        IntensityLevel = intensity,
                        IsIpsi = isIpsi,
                        ReflexResult = reflexResults
                    };
                }
            }

            /// <summary>
            /// Reflex compliance measurement volume point.
            /// </summary>
            public class ReflexComplianceMeasurement : IEncodable
            {
                private static readonly ReflexComplianceVolumeEncoder reflexComplianceVolumeEncoder = new ReflexComplianceVolumeEncoder();

                private Field<Volume> complianceVolumeField;

                private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();

                /// <summary>
                /// Initializes a new instance of the <see cref="ReflexComplianceMeasurement"/> class for decoding given
                /// data from a <see cref="TextReader"/>.
                /// </summary>
                /// <param name="reader">Reader from which encoded data is taken to be decoded.</param>
                public ReflexComplianceMeasurement(TextReader reader)
                {
                    this.CtorHelper();
                    this.fieldFactory.Decode(reader);
                }

                /// <summary>
                /// Gets the compliance.
                /// </summary>
                public Volume Compliance
                {
                    get
                    {
                        return this.complianceVolumeField.Value;
                    }

                    set
                    {
                        this.complianceVolumeField.Value = value;
                    }
                }

                /// <summary>
                /// Forces the implementing class to encode its state into the given text stream.
                /// </summary>
                /// <param name="textWriter">TextWriter to which this object is to be encoded.</param>
                public void Encode(TextWriter textWriter)
                {
                    throw new NotSupportedException();
                }

                public override bool Equals(object obj)
                {
                    var other = obj as ReflexComplianceMeasurement;
                    return other != null && this.fieldFactory.Equals(other.fieldFactory);
                }

                private void CtorHelper()
                {
                    this.fieldFactory.Create(out this.complianceVolumeField, reflexComplianceVolumeEncoder);
                }
            }
        }

        /// <summary>
        /// Encodes and decodes compliance axis scales.  The possible encodings are "0F" for a scale of 1.5ml and "1E" for a scale of 3ml.
        /// </summary>
        public sealed class AxisScaleEncoder : FixedStringEncoder<Volume>
        {
            /// <summary>
            /// The instance
            /// </summary>
            public static readonly AxisScaleEncoder Instance = new AxisScaleEncoder();

            private AxisScaleEncoder()
                : base(2)
            {
                this.Add("0F", new Volume(1.5));
                this.Add("1E", new Volume(3d));
            }
        }
    }
}
