/*
 * Models a 1000 Hz tympanometry and acoustic reflex record as a fixed sequence of encoded fields.
 * Each constructor first runs CtorHelper to register every field with the message's own
 * OutputFieldFactory. The reading constructor then decodes them and pairs the pressure and volume
 * readings into MeasurementPoints. Reflex results arrive as nested ReflexTest records, each with a
 * packed byte, two averages and up to ten compliance samples, and these nested types refuse to
 * encode.
 */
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
using System;
using System.Collections.Generic;
using System.IO;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
	public class TympanometryAndReflexTestResults1000HzMessage : OutputMessage
	{
		public TympanometryAndReflexTestResults1000HzMessage()
			: base(RecordType.TympanometryReflex1000Hz)
		{
			CtorHelper();
			// MeasurementPoints is filled only by the reading constructor, so a message built here
			// always exposes an empty sequence.
			measurementPoints = new List<MeasurementPoint>();
		}

		public TympanometryAndReflexTestResults1000HzMessage(TextReader reader)
			: base(reader)
		{
			CtorHelper();

			// Decode can only fill fields that CtorHelper has already registered, so the helper
			// call must come first.
			fieldFactory.Decode(reader);

			measurementPoints = new List<MeasurementPoint>();

			var pressureEnumerator = pressureReadingFields.GetEnumerator();
			var volumeEnumerator = volumeReadingFields.GetEnumerator();
			// The end index names the last valid reading and is capped at the 200 slots: 49 yields
			// 50 points, -1 yields none, 199 or more yields all 200. Both reading lists hold 200
			// fields, so MoveNext never runs past their end.
			for (var i = 0; i <= Math.Min(NumberOfMeasurements - 1, endIndexField.Value); ++i)
			{
				pressureEnumerator.MoveNext();
				volumeEnumerator.MoveNext();

				measurementPoints.Add(new MeasurementPoint
				{
					Pressure = pressureEnumerator.Current.Value,
					Compliance = volumeEnumerator.Current.Value
				});
			}
		}

		/// <summary>
		/// Registers all fields in a fixed sequence, all volume readings before all pressure
		/// readings; Decode and Encode use what is registered here, so adding, removing or
		/// reordering a Create call changes the layout the factory handles.
		/// </summary>
		void CtorHelper()
		{
			fieldFactory.Create(out earField, EarSideConstraint, Enumeration<Ear>.DefaultValue);
			fieldFactory.Create(out earCanalVolumeField, VolumeEncoder);
			fieldFactory.Create(out peakComplianceVolumeField, VolumeEncoder);
			fieldFactory.Create(out peakPressureField, PressureEncoder);
			fieldFactory.Create(out gradientPressureField, GradientPressureEncoder);
			// Read as two hexadecimal characters and bounded by NumberOfMeasurements; a value of
			// -1 makes the reading loop add no points.
			fieldFactory.Create(out endIndexField, TwoCharacterHexadecimalEncoder, -1, NumberOfMeasurements, -1);
			volumeReadingFields = new List<Field<Volume>>();
			for (var i = 0; i < NumberOfMeasurements; i++) //HARDCODED 200
			{
				fieldFactory.Create(out Field<Volume> readingFieldVolume, VolumeEncoder);
				volumeReadingFields.Add(readingFieldVolume);
			}

			pressureReadingFields = new List<Field<Pressure>>();
			for (var i = 0; i < NumberOfMeasurements; i++) //HARDCODED 200
			{
				fieldFactory.Create(out Field<Pressure> readingFieldPressure, PressureEncoder);
				pressureReadingFields.Add(readingFieldPressure);
			}

			fieldFactory.Create(out complianceAxisScaleField, AxisScaleEncoder.Instance);
			fieldFactory.Create(out numberOfReflexTestsField, TwoCharacterHexadecimalEncoder, 0, 99, 0);
			// Four ReflexTest records are registered regardless of the reported count, each built
			// by the ReflexTest reading constructor.
			fieldFactory.Create(out reflexTestsField, 4, textReader => new ReflexTest(textReader));
		}

		public Ear EarSide
		{
			get => earField.Value;
			set => earField.Value = value;
		}

		public Volume EarCanalVolume
		{
			get => earCanalVolumeField.Value;
			set => earCanalVolumeField.Value = value;
		}

		public Volume PeakComplianceVolume
		{
			get => peakComplianceVolumeField.Value;
			set => peakComplianceVolumeField.Value = value;
		}

		public Pressure PeakPressure
		{
			// Unlike the other properties, a missing peak pressure reads as 0 instead of null.
			get => peakPressureField.Value ?? new Pressure(0);
			set => peakPressureField.Value = value;
		}

		public Pressure GradientPressure
		{
			get => gradientPressureField.Value;
			set => gradientPressureField.Value = value;
		}

		public IEnumerable<MeasurementPoint> MeasurementPoints => measurementPoints;

		public Volume ComplianceAxisScale
		{
			get => complianceAxisScaleField.Value;
			set => complianceAxisScaleField.Value = value;
		}

		/// <summary>
		/// Only the first numberOfReflexTestsField of the four decoded tests are exposed, so a
		/// count of 2 yields tests 0 and 1.
		/// </summary>
		public IEnumerable<ReflexTest> ReflexTests => reflexTestsField.Value.GetRange(0, numberOfReflexTestsField.Value);

		public override void Encode(TextWriter textWriter)
		{
			base.Encode(textWriter);
			fieldFactory.Encode(textWriter);
		}

		/// <summary>
		/// Covers the base message and every registered field value, compared through the two field
		/// factories.
		/// </summary>
		public override bool Equals(object obj) =>
			obj is TympanometryAndReflexTestResults1000HzMessage other && base.Equals(other) && fieldFactory.Equals(other.fieldFactory);




		public class ReflexTest : IEncodable
		{
			public ReflexTest(TextReader reader)
			{
				CtorHelper();
				fieldFactory.Decode(reader);

				List<ReflexComplianceMeasurement> reflexComplianceMeasures = reflexComplianceMeasurementsField.Value;
				// Only the last two of the ten samples are trimmed, and index 8 is checked only
				// after index 9 was removed: zeros at 8 and 9 leave 8 samples, while a zero at 8
				// alone keeps all 10.
				if (reflexComplianceMeasures[9].Compliance.Value == 0)
				{
					reflexComplianceMeasures.RemoveAt(9);

					if (reflexComplianceMeasures[8].Compliance.Value == 0)
					{
						reflexComplianceMeasures.RemoveAt(8);
					}
				}
			}

			void CtorHelper()
			{
				fieldFactory.Create(out packedBitField, PackedBitFieldEncoder.Instance);
				fieldFactory.Create(out baselineAverageField, VolumeEncoder);
				fieldFactory.Create(out reflexAverageField, VolumeEncoder);
				fieldFactory.Create(out reflexComplianceMeasurementsField, 10, reader => new ReflexComplianceMeasurement(reader));
			}

			/// <summary>
			/// These tolerate a null packed value, which the decoder returns for a null reader;
			/// ReflexResult then falls back to NoData and IsIpsi to false.
			/// </summary>
			public Hertz Frequency => packedBitField.Value?.Frequency;
			public Decibel IntensityLevel => packedBitField.Value?.IntensityLevel;
			public ReflexTestResults ReflexResult => (packedBitField.Value?.ReflexResult) ?? ReflexTestResults.NoData;
			public bool IsIpsi => (packedBitField.Value?.IsIpsi).GetValueOrDefault();

			public Volume BaselineAverage => baselineAverageField.Value;
			public Volume ReflexAverage => reflexAverageField.Value;
			public IEnumerable<ReflexComplianceMeasurement> ReflexComplianceMeasurements => reflexComplianceMeasurementsField.Value;

			/// <summary>
			/// Like the 226 Hz record, this record is only ever read from the instrument.
			/// </summary>
			public void Encode(TextWriter textWriter)
			{
				throw new NotSupportedException();
			}

			public override bool Equals(object obj) => obj is ReflexTest other && fieldFactory.Equals(other.fieldFactory);




			/// <summary>
			/// One compliance sample with its own field factory and a shared static volume encoder;
			/// it can be decoded and edited but not encoded.
			/// </summary>
			public class ReflexComplianceMeasurement : IEncodable
			{
				private static readonly ReflexComplianceVolumeEncoder reflexComplianceVolumeEncoder = new ReflexComplianceVolumeEncoder();

				public ReflexComplianceMeasurement(TextReader reader)
				{
					CtorHelper();
					fieldFactory.Decode(reader);
				}

				private void CtorHelper()
				{
					fieldFactory.Create(out complianceVolumeField, reflexComplianceVolumeEncoder);
				}

				public Volume Compliance
				{
					get => complianceVolumeField.Value;
					set => complianceVolumeField.Value = value;
				}

				public void Encode(TextWriter textWriter)
				{
					throw new NotSupportedException();
				}

				public override bool Equals(object obj) => obj is ReflexComplianceMeasurement other && fieldFactory.Equals(other.fieldFactory);

				private Field<Volume> complianceVolumeField;
				private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();
			}



			public class PackedBitField
			{
				public Decibel IntensityLevel { get; set; }
				public ReflexTestResults ReflexResult { get; set; }
				public Hertz Frequency { get; set; }
				public bool IsIpsi { get; set; }

				public override bool Equals(object obj) =>
					obj is PackedBitField other && Equals(IntensityLevel, other.IntensityLevel) && Equals(ReflexResult, other.ReflexResult) &&
					Equals(Frequency, other.Frequency) && IsIpsi == other.IsIpsi;
			}



			public class PackedBitFieldEncoder : IEncoder<PackedBitField>
			{
				public static readonly PackedBitFieldEncoder Instance = new PackedBitFieldEncoder();

				public int NumberOfCharacters => Encoder.NumberOfCharacters;

				public void Encode(TextWriter textWriter, PackedBitField value)
				{
					throw new NotSupportedException();
				}

				/// <summary>
				/// Splits one value into bit groups: bits 0-1 intensity, 2-3 result, 4-5 frequency,
				/// 6 ipsi. For example, 87 gives intensity 3 clamped to 1, result 1, frequency 1
				/// and ipsi bit 1, which decodes to 1000 Hz at 95 dB, RefexDetected, IsIpsi false.
				/// </summary>
				public PackedBitField Decode(TextReader textReader)
				{
					if (textReader == null)
					{
						return null;
					}

					int value = Encoder.Decode(textReader);
					int reflexResultId = (value & 12) >> 2;
					// The intensity index is clamped to 1, so raw values 1, 2 and 3 all map to index
					// 1.
					int intensityLevelId = Math.Min(1, value & 3);
					int frequencyId = (value & 48) >> 4;
					int isIpsiId = (value & 64) >> 6;

					Hertz frequency = Frequencies[frequencyId];
					// Intensity depends on frequency: index 0 or 1 picks the lower or higher level
					// listed for that frequency in IntensityLevels.
					Decibel intensityLevel = IntensityLevels[frequency][intensityLevelId];

					// Result id 3 has no case and keeps NoData.
					ReflexTestResults reflexResult = ReflexTestResults.NoData;
					switch (reflexResultId)
					{
						case 0:
							reflexResult = ReflexTestResults.NotTested;
							break;

						case 1:
							reflexResult = ReflexTestResults.RefexDetected;
							break;

						case 2:
							reflexResult = ReflexTestResults.NoReflex;
							break;
					}


					// A cleared bit 6 means ipsilateral, so the flag is inverted here.
					bool isIpsi = isIpsiId == 0;

					return new PackedBitField
					{
						Frequency = frequency,
						IntensityLevel = intensityLevel,
						IsIpsi = isIpsi,
						ReflexResult = reflexResult
					};
				}

				private static readonly HexadecimalEncoder Encoder = new HexadecimalEncoder(2, false);

				/// <summary>
				/// Indexed by the two frequency bits, so every id from 0 to 3 is valid.
				/// </summary>
				private static readonly Hertz[] Frequencies = { FrequencyUtil.F500, FrequencyUtil.F1000, FrequencyUtil.F2000, FrequencyUtil.F4000 };

				/// <summary>
				/// Every entry of Frequencies has a key here with two levels, so the lookup in
				/// Decode cannot miss.
				/// </summary>
				private static readonly IDictionary<Hertz, Decibel[]> IntensityLevels = new Dictionary<Hertz, Decibel[]>
				{
					{FrequencyUtil.F500, new[] {new Decibel(80.0), new Decibel(90.0)}},
					{FrequencyUtil.F1000, new[] {new Decibel(85.0), new Decibel(95.0)}},
					{FrequencyUtil.F2000, new[] {new Decibel(85.0), new Decibel(95.0)}},
					{FrequencyUtil.F4000, new[] {new Decibel(80.0), new Decibel(90.0)}}
				};
			}



			private Field<PackedBitField> packedBitField;
			private Field<Volume> baselineAverageField;
			private Field<Volume> reflexAverageField;
			private Field<List<ReflexComplianceMeasurement>> reflexComplianceMeasurementsField;
			private readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();
		}

		public sealed class AxisScaleEncoder : FixedStringEncoder<Volume>
		{
			public static readonly AxisScaleEncoder Instance = new AxisScaleEncoder();

			private AxisScaleEncoder()
				: base(2)
			{
				Add("0F", new Volume(5.0));
				Add("1E", new Volume(10.0));
			}
		}



		/// <summary>
		/// Fixed count of pressure and volume reading slots in every record, whatever the end index
		/// says.
		/// </summary>
		const int NumberOfMeasurements = 200;

		static readonly IConstraint<Ear> EarSideConstraint = new MustEqualOneOf<Ear>(Ear.Left, Ear.Right);

		static readonly IEncoder<Volume> VolumeEncoder = new VolumeEncoder(4);

		static readonly IEncoder<Pressure> PressureEncoder = new PressureEncoder();

		static readonly IEncoder<Pressure> GradientPressureEncoder = new PressureEncoder(-1);

		static readonly IEncoder<int> TwoCharacterHexadecimalEncoder = new HexadecimalEncoder(2, false);



		readonly OutputFieldFactory fieldFactory = new OutputFieldFactory();



		private Field<Ear> earField;
		private Field<Volume> earCanalVolumeField;
		private Field<Volume> peakComplianceVolumeField;
		private Field<Pressure> peakPressureField;
		private Field<Pressure> gradientPressureField;
		private Field<int> endIndexField;
		/// <summary>
		/// Entry i of the volume and pressure lists together forms measurement point i.
		/// </summary>
		private List<Field<Volume>> volumeReadingFields;
		private List<Field<Pressure>> pressureReadingFields;
		private Field<Volume> complianceAxisScaleField;
		private Field<int> numberOfReflexTestsField;
		private Field<List<ReflexTest>> reflexTestsField;
		/// <summary>
		/// Built once from the decoded readings; later changes to reading fields do not update it.
		/// </summary>
		private readonly List<MeasurementPoint> measurementPoints;
	}
}
