/*
 * Models one ear's test battery and writes it as a fixed sequence of text fields. TestBattery owns
 * four parts: pure-tone data per frequency plus a bone vibrator calibration, a speech test, SISI
 * data per frequency and alternate data per frequency. The per-frequency parts hold one entry for
 * each of 12 low and 9 high frequencies, all created up front so that every slot is written even
 * when unset. Each data class creates its fields through its own field factory and encodes by
 * asking that factory to write them. The pure-tone masking fields switch encoder depending on
 * whether the matching test ear value is set.
 */
namespace ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	using ValbeLia.GaldaLin.Domain;
	using ValbeLia.GaldaLin.Domain.Model;
	using ValbeLia.IxtadorCore.Domain.Communication;
	using ValbeLia.IxtadorCore.Domain.Model;
	using ValbeLia.IxtadorCore.Framework.Constraints;
	using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.Encoders;
	using ValbeLia.Instruments.Legacy.Messages;
	using ValbeLia.Instruments.Legacy.Messages.Encoders;
	using ValbeLia.Instruments.Legacy.Messages.Output;

    public partial class TestBatteryDataMessage
	{
		#region Nested Classes (1)

		/// <summary>
		/// Holds one ear's results. The four parts are read-only references created with the
		/// battery, so callers fill them in place rather than replacing them.
		/// </summary>
		public class TestBattery : IEncodable
		{
			#region Constructors (1)

			public TestBattery()
			{
			}

			#endregion

			#region Fields (4)

			private readonly LowAndHighFrequencyMeasurements<AlternateData> alternateTest = new LowAndHighFrequencyMeasurements<AlternateData>();

			private readonly PureToneTest pureToneTest = new PureToneTest();

			private readonly LowAndHighFrequencyMeasurements<SisiData> sisiTest = new LowAndHighFrequencyMeasurements<SisiData>();

			private readonly SpeechTest speechTest = new SpeechTest();
			
			#endregion

			#region Properties (4)

			public LowAndHighFrequencyMeasurements<AlternateData> AlternateTestPart
			{
				get
				{
					return this.alternateTest;
				}
			}

			public PureToneTest PureToneTestPart
			{
				get
				{
					return this.pureToneTest;
				}
			}

			public LowAndHighFrequencyMeasurements<SisiData> SisiTestPart
			{
				get
				{
					return this.sisiTest;
				}
			}

			public SpeechTest SpeechTestPart
			{
				get
				{
					return this.speechTest;
				}
			}

			#endregion

			#region Methods (1)

			// Public Methods (1) 

			public void Encode(TextWriter textWriter)
			{
				// The output order is pure tone, speech, SISI, then alternate. This differs from
				// the field order above and fixes where each part sits in the written text.
				this.pureToneTest.Encode(textWriter);
				this.speechTest.Encode(textWriter);
				this.sisiTest.Encode(textWriter);
				this.alternateTest.Encode(textWriter);
			}

			#endregion

			#region Classes (8)

			/// <summary>
			/// Maps masking stimuli to two-character codes. " 0" stands for a null stimulus, so an
			/// unset masking type still encodes. Only the SpeechTest masking type field uses this
			/// encoder.
			/// </summary>
			private class MaskingEncoder : FixedStringEncoder<Stimulus>
			{
				#region Constructors (1)

				private MaskingEncoder()
					: base(2)
				{
					this.Add(" 0", null);
					this.Add(" 1", Stimulus.WhiteNoise);
					this.Add(" 2", Stimulus.SpeechNoise);
					this.Add(" 3", Stimulus.ExtA);
					this.Add(" 4", Stimulus.ExtB);
				}

				#endregion

				#region Fields (1)

				public static readonly MaskingEncoder Instance = new MaskingEncoder();

				#endregion
			}

			/// <summary>
			/// Holds the pure-tone results at one frequency: air and bone conduction for the test
			/// ear and the masking ear, plus sound field.
			/// </summary>
			public class PureToneData : IEncodable
			{
				#region Constructors (1)

				public PureToneData()
				{
					this.fieldFactory.Create(out this.airConductionTestEarField);
					// The masking field's encoder reads AirConductionTestEar each time it is used.
					// The test ear field is created on the line before, so that read always finds
					// a field behind it.
					this.fieldFactory.Create(out this.airConductionMaskingEarField, new PureToneMaskingEncoder(() => AirConductionTestEar));
					this.fieldFactory.Create(out this.boneConductionTestEarField);
					this.fieldFactory.Create(out this.boneConductionMaskingEarField, new PureToneMaskingEncoder(() => BoneConductionTestEar));
					this.fieldFactory.Create(out this.soundFieldField);
				}

				#endregion

				#region Properties (5)

				public Measurement AirConductionMaskingEar
				{
					get
					{
						return this.airConductionMaskingEarField.Value;
					}

					set
					{
						this.airConductionMaskingEarField.Value = value;
					}
				}

				public Measurement AirConductionTestEar
				{
					get
					{
						return this.airConductionTestEarField.Value;
					}

					set
					{
						this.airConductionTestEarField.Value = value;
					}
				}

				public Measurement BoneConductionMaskingEar
				{
					get
					{
						return this.boneConductionMaskingEarField.Value;
					}

					set
					{
						this.boneConductionMaskingEarField.Value = value;
					}
				}

				public Measurement BoneConductionTestEar
				{
					get
					{
						return this.boneConductionTestEarField.Value;
					}

					set
					{
						this.boneConductionTestEarField.Value = value;
					}
				}

				public Measurement SoundField
				{
					get
					{
						return this.soundFieldField.Value;
					}

					set
					{
						this.soundFieldField.Value = value;
					}
				}

				#endregion

				#region Fields (6)

				private readonly Field<Measurement> airConductionMaskingEarField;

				private readonly Field<Measurement> airConductionTestEarField;

				private readonly Field<Measurement> boneConductionMaskingEarField;

				private readonly Field<Measurement> boneConductionTestEarField;

				private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

				private readonly Field<Measurement> soundFieldField;
				#endregion

				#region Methods (1)

				public void Encode(TextWriter textWriter)
				{
					this.fieldFactory.Encode(textWriter);
				}

				#endregion
			}

			/// <summary>
			/// Encodes a masking-ear measurement with the plain measurement encoder while the
			/// associated test ear value is null, and with the masking variant once that value is
			/// set. The delegate is called on every access, so the choice follows the current test
			/// ear value, not the value at construction.
			/// </summary>
			public class PureToneMaskingEncoder : IEncoder<Measurement>
			{
				#region Constructors (1)

				public PureToneMaskingEncoder(Func<Measurement> associatedMeasurement)
				{
					this.associatedMeasurement = associatedMeasurement;
				}

				#endregion

				#region Properties (1)

				public int NumberOfCharacters
				{
					get
					{
						int retVal;

						// NumberOfCharacters, Decode and Encode all make this same null test. They
						// agree on the width only while the test ear value stays the same between
						// the calls.
						if (this.associatedMeasurement() == null)
						{
							retVal = MeasurementEncoder.Instance.NumberOfCharacters;
						}
						else
						{
							retVal = MeasurementEncoder.MaskingInstance.NumberOfCharacters;
						}

						return retVal;
					}
				}

				#endregion

				#region Methods (3)

				// Public Methods (3) 

				public Measurement Decode(TextReader textReader)
				{
					Measurement retVal;

					if (this.associatedMeasurement() == null)
					{
						retVal = MeasurementEncoder.Instance.Decode(textReader);
					}
					else
					{
						retVal = MeasurementEncoder.MaskingInstance.Decode(textReader);
					}

					return retVal;
				}

				public void Encode(TextWriter textWriter, Measurement value)
				{
					if (this.associatedMeasurement() == null)
					{
						MeasurementEncoder.Instance.Encode(textWriter, value);
					}
					else
					{
						MeasurementEncoder.MaskingInstance.Encode(textWriter, value);
					}
				}

				#endregion

				#region Fields (1)

				private readonly Func<Measurement> associatedMeasurement;

				#endregion
			}

			/// <summary>
			/// Holds the pure-tone data at all 21 frequencies, followed by one bone vibrator
			/// calibration field, which defaults to Forehead.
			/// </summary>
			public class PureToneTest : LowAndHighFrequencyMeasurements<PureToneData>
			{
				#region Constructors (1)

				public PureToneTest()
				{
					// This factory holds only the calibration field, separate from the
					// per-frequency data the base class owns, so the calibration field can be
					// written after all of that data.
					this.fieldFactory.Create(out this.boneVibratorField, false, DefaultBoneVibratorCalibrationValue);
				}

				#endregion

				#region Properties (1)

				public BoneVibrator BoneVibratorCalibration
				{
					get
					{
						return this.boneVibratorField.Value;
					}

					set
					{
						this.boneVibratorField.Value = value;
					}
				}

				#endregion

				#region Fields (3)

				private static readonly BoneVibrator DefaultBoneVibratorCalibrationValue = BoneVibrator.Forehead;

				private readonly Field<BoneVibrator> boneVibratorField;

				private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

				#endregion

				#region Methods (1)

				// Public Methods (1) 

				public override void Encode(TextWriter textWriter)
				{
					base.Encode(textWriter);
					// A null calibration is replaced with Forehead before writing. The property
					// keeps that value afterwards, so encoding changes the object's state.
					if (this.boneVibratorField.Value == null)
					{
						this.boneVibratorField.Value = DefaultBoneVibratorCalibrationValue;
					}

					// This runs after base.Encode, so the calibration follows all 21 pure-tone
					// entries in the output.
					this.fieldFactory.Encode(textWriter);
				}

				#endregion
			}

			public class SpeechTest
			{
				#region Constants

				/// <summary>
				/// Two hexadecimal characters reach 255, so the speech count bound of 100 can be
				/// written, as 64, where two decimal characters would stop at 99.
				/// </summary>
				private static readonly HexadecimalEncoder HexEncoder = new HexadecimalEncoder(2, true);

				#endregion

				#region Constructors (1)

				public SpeechTest()
				{
					this.fieldFactory.Create(out this.testEarThresholdField);
					this.fieldFactory.Create(out this.maskingEarThresholdField);
					this.fieldFactory.Create(out maskingTypeField, MaskingEncoder.Instance);
					// Counts are bounded from 0 to 100 and start at 0. The hexadecimal encoder
					// leaves room for 100.
					this.fieldFactory.Create(out this.numberPresentedField, HexEncoder, 0, 100, 0);
					this.fieldFactory.Create(out this.numberCorrectField, HexEncoder, 0, 100, 0);
				}

				#endregion

				#region Properties (5)

				/// <summary>
				/// Backed by the masking ear threshold field; the property name is used as it
				/// stands.
				/// </summary>
				public Measurement MaskingingEarThreshold
				{
					get
					{
						return this.maskingEarThresholdField.Value;
					}

					set
					{
						this.maskingEarThresholdField.Value = value;
					}
				}

				public int NumberCorrect
				{
					get
					{
						return this.numberCorrectField.Value;
					}

					set
					{
						this.numberCorrectField.Value = value;
					}
				}

				public int NumberPresented
				{
					get
					{
						return this.numberPresentedField.Value;
					}

					set
					{
						this.numberPresentedField.Value = value;
					}
				}

				public Stimulus MaskingType
				{
					get
					{
						return this.maskingTypeField.Value;
					}

					set
					{
						this.maskingTypeField.Value = value;
					}
				}

				public Measurement TestEarThreshold
				{
					get
					{
						return this.testEarThresholdField.Value;
					}

					set
					{
						this.testEarThresholdField.Value = value;
					}
				}

				#endregion

				#region Fields (6)

				private readonly Field<Measurement> testEarThresholdField;

				private readonly Field<Measurement> maskingEarThresholdField;

				private readonly Field<Stimulus> maskingTypeField;

				private readonly Field<int> numberPresentedField;

				private readonly Field<int> numberCorrectField;

				private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

				#endregion

				#region Methods (1)

				// Internal Methods (1) 

				internal void Encode(TextWriter textWriter)
				{
					this.fieldFactory.Encode(textWriter);
				}

				#endregion
			}

			/// <summary>
			/// Holds the SISI results at one frequency: the test ear threshold, the pulse height,
			/// the presented count and the response count.
			/// </summary>
			public class SisiData : IEncodable
			{
				#region Constructors (1)

				public SisiData()
				{
					this.fieldFactory.Create(out this.testEarThresholdField);
					this.fieldFactory.Create(
						out this.pulseHeightField,
						PulseHeightEncoder.Instance,
						PulseHeightConstraint,
						DefaultPulseHeightValue);
					// The width is 2 and the upper bound is 100 - 1 = 99, the largest value two
					// decimal characters can hold. The hex-encoded speech counts, by contrast,
					// allow 100.
					this.fieldFactory.Create(out this.numberPresentedField, 2, 0, 100 - 1, 0);
					this.fieldFactory.Create(out this.numberCorrectField, 2, 0, 100 - 1, 0);
				}

				#endregion

				#region Properties (4)

				/// <summary>
				/// Reads and writes the field named numberCorrectField.
				/// </summary>
				public int NumberOfResponses
				{
					get
					{
						return this.numberCorrectField.Value;
					}

					set
					{
						this.numberCorrectField.Value = value;
					}
				}

				public int NumberPresented
				{
					get
					{
						return this.numberPresentedField.Value;
					}

					set
					{
						this.numberPresentedField.Value = value;
					}
				}

				public Decibel PulseHeightField
				{
					get
					{
						return this.pulseHeightField.Value;
					}

					set
					{
						this.pulseHeightField.Value = value;
					}
				}

				public Measurement TestEarThresholdField
				{
					get
					{
						return this.testEarThresholdField.Value;
					}

					set
					{
						this.testEarThresholdField.Value = value;
					}
				}

				#endregion

				#region Fields (7)

				/// <summary>
				/// The default is whichever value PulseHeightEncoder lists first among its domain
				/// values.
				/// </summary>
				private static readonly Decibel DefaultPulseHeightValue = PulseHeightEncoder.Instance.DomainValues.First();

				/// <summary>
				/// Restricts the pulse height to the decibel values this encoder has codes for, so
				/// any value that passes the constraint can be encoded.
				/// </summary>
				private static readonly IConstraint<Decibel> PulseHeightConstraint =
					new MustEqualOneOf<Decibel>(PulseHeightEncoder.Instance.DomainValues);

				private readonly Field<int> numberCorrectField;

				private readonly Field<int> numberPresentedField;

				private readonly Field<Decibel> pulseHeightField;

				private readonly Field<Measurement> testEarThresholdField;

				private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();
				#endregion

				#region Methods (1)

				// Public Methods (1) 

				public void Encode(TextWriter textWriter)
				{
					this.fieldFactory.Encode(textWriter);
				}

				#endregion

				#region Classes (1)

				/// <summary>
				/// Pulse height codes. The code number rises as the decibel value falls; for
				/// example, " 2" is 1 dB and " 0" is 5 dB.
				/// </summary>
				private class PulseHeightEncoder : FixedStringEncoder<Decibel>
				{
					#region Constructors (1)

					private PulseHeightEncoder()
						: base(2)
					{
						this.Add(" 0", new Decibel(5));
						this.Add(" 1", new Decibel(2));
						this.Add(" 2", new Decibel(1));
					}

					#endregion

					#region Fields (1)

					public static readonly PulseHeightEncoder Instance = new PulseHeightEncoder();

					#endregion
				}

				#endregion
			}

			/// <summary>
			/// Holds the alternate test results at one frequency: the test ear and masking ear
			/// thresholds.
			/// </summary>
			public class AlternateData : IEncodable
			{
				#region Constructors (1)

				public AlternateData()
				{
					this.fieldFactory.Create(out this.testEarThresholdField);
					this.fieldFactory.Create(out this.maskingEarThresholdField);
				}

				#endregion

				#region Fields (3)

				private readonly Field<Measurement> maskingEarThresholdField;

				private readonly Ixtador61OutputFieldFactory fieldFactory = new Ixtador61OutputFieldFactory();

				private readonly Field<Measurement> testEarThresholdField;
				#endregion

				#region Methods (1)

				// Public Methods (1) 

				public void Encode(TextWriter textWriter)
				{
					this.fieldFactory.Encode(textWriter);
				}

				#endregion
			}

			/// <summary>
			/// Holds one TValue per frequency for two fixed frequency lists and writes them all.
			/// The new() constraint lets every slot be filled at construction.
			/// </summary>
			public class LowAndHighFrequencyMeasurements<TValue> where TValue : IEncodable, new()
			{
				#region Constants

				/// <summary>
				/// Twelve low frequencies, from 125 Hz to 12 kHz. The order of this array, not the
				/// dictionary's order, sets the encoding order.
				/// </summary>
				private static readonly Hertz[] LowFrequencies = new[]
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
					FrequencyUtil.F8000,
					FrequencyUtil.F12000
				};

				/// <summary>
				/// Nine high frequencies, from 8 kHz to 20 kHz. 8000 Hz is also in the low list,
				/// but it lives in a separate dictionary, so it gets two independent entries and is
				/// written twice.
				/// </summary>
				private static readonly Hertz[] HighFrequencies = new[]
				{
					FrequencyUtil.F8000,
					FrequencyUtil.F9000,
					FrequencyUtil.F10000,
					FrequencyUtil.F11200,
					FrequencyUtil.F12500,
					FrequencyUtil.F14000,
					FrequencyUtil.F16000,
					FrequencyUtil.F18000,
					FrequencyUtil.F20000
				};

				#endregion

				#region Constructors (1)

				public LowAndHighFrequencyMeasurements()
				{
					this.lowFrequencyMeasurements = new Dictionary<Hertz, TValue>();
					foreach (Hertz frequency in LowFrequencies)
					{
						// Every slot is created up front, so a lookup for a listed frequency never
						// finds a missing entry, and Encode always writes 12 + 9 = 21 entries.
						this.lowFrequencyMeasurements.Add(frequency, new TValue());
					}

					this.highFrequencyMeasurements = new Dictionary<Hertz, TValue>();
					foreach (Hertz frequency in HighFrequencies)
					{
						this.highFrequencyMeasurements.Add(frequency, new TValue());
					}
				}

				#endregion

				#region Fields (2)

				private readonly Dictionary<Hertz, TValue> highFrequencyMeasurements;

				private readonly Dictionary<Hertz, TValue> lowFrequencyMeasurements;
				#endregion

				#region Methods (3)

				public TValue HighFrequencyMeasurement(Hertz frequency)
				{
					TValue retVal;

					// A null frequency returns default(TValue), which is null for class types such
					// as the data classes above. A frequency not equal to any key makes the
					// indexer throw KeyNotFoundException.
					if (frequency == null)
					{
						retVal = default(TValue);
					}
					else
					{
						retVal = this.highFrequencyMeasurements[frequency];
					}

					return retVal;
				}

				public virtual void Encode(TextWriter textWriter)
				{
					// Iterates the static arrays rather than the dictionaries, so the written
					// order is the list order: 12 low entries, then 9 high ones.
					foreach (Hertz frequency in LowFrequencies)
					{
						this.lowFrequencyMeasurements[frequency].Encode(textWriter);
					}

					foreach (Hertz frequency in HighFrequencies)
					{
						this.highFrequencyMeasurements[frequency].Encode(textWriter);
					}
				}

				public TValue LowFrequencyMeasurement(Hertz frequency)
				{
					TValue retVal;

					// Follows the same rules as HighFrequencyMeasurement, applied to the low
					// frequency list.
					if (frequency == null)
					{
						retVal = default(TValue);
					}
					else
					{
						retVal = this.lowFrequencyMeasurements[frequency];
					}

					return retVal;
				}

				#endregion
			}

			#endregion
		}

		#endregion
	}
}
