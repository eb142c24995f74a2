/*
 * Turns a HIMSAAudiometricStandard session into suite Test objects: threshold, most-comfortable
 * and uncomfortable-level audiograms come through ExtractAudiometry, and Weber points come through
 * the separate ExtractWeberTest. ExtractAudiometry stores the session in a static field that every
 * private extraction step reads. The prioritize and split steps write filtered arrays back onto
 * that same session object, so the caller's input is changed. Each audiogram passes through
 * ExtractMeasurementConditions, which builds a SuiteSoundAudiometry or rejects it, and then
 * through ExtractTonePoints, which fills in its points. Failures are logged as warnings and drop
 * the affected test or group instead of propagating, except on the Weber path.
 */
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using DomainSoundAudiometry = ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities.SuiteSoundAudiometry;
using System.Reflection;
using ValbeLia.GaldaLin.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
	internal static class NoahToSuitePureTone
	{
		private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

		/// <summary>
		/// Session being converted by the current ExtractAudiometry call; all private extraction
		/// methods read it and some replace its arrays, so it must be assigned before any of them
		/// runs.
		/// </summary>
		private static HIMSAAudiometricStandard currentNoahSession;
		
		/// <summary>
		/// Assigns the shared session first, then appends pure-tone, MCL and UCL results in that
		/// order; each group catches its own failures, so one failing group only contributes an
		/// empty list.
		/// </summary>
		public static IEnumerable<Test> ExtractAudiometry(HIMSAAudiometricStandard noahSession)
		{
			var tests = new List<Test>();
			currentNoahSession = noahSession;
			tests.AddRange(ExtractPureToneTests());
			tests.AddRange(ExtractMclTests());
			tests.AddRange(ExtractUclTests());

			return tests;
		}
		
		/// <summary>
		/// Returns null for an output code that has no ear or conduction mapping, for bilateral
		/// air-conduction hearing levels, or when any exception is thrown; otherwise returns a test
		/// with no points yet.
		/// </summary>
		private static DomainSoundAudiometry ExtractMeasurementConditions(AudioMetricMeasurementConditions_Type measurementConditions, TestType testType, MeasurementType measurementType)
		{
			DomainSoundAudiometry soundAudiometry = null;
			try
			{
				// Each lookup table is a tuple list, and FirstOrDefault takes the value of the
				// first tuple whose key equals the code, or null when no key matches.
				var ear = AudiometryDataConverter.EarMap.Where(tuple => object.Equals(tuple.Item1, measurementConditions.StimulusSignalOutput)).Select(tuple => tuple.Item2).FirstOrDefault();
				if (ear == null)
				{
					Logger.Warn("Unknown SignalOutput_Type, could not determine ear side; skipping test");
					return null;
				};
				var conductionType = AudiometryDataConverter.ConductionTypeMap.Where(tuple => object.Equals(tuple.Item1, measurementConditions.StimulusSignalOutput)).Select(tuple => tuple.Item2).FirstOrDefault();
				if (conductionType == null)
				{
					Logger.Warn("Unknown SignalOutput_Type, could not determine conduction type; skipping test");
					return null;
				}
				// Unlike ear and conduction, unmapped assist, stimulus or masking codes do not
				// reject the test; they pass through as the lookup default. The masking signal is
				// looked up in the same StimulusMap as the stimulus signal.
				var assistMode = AudiometryDataConverter.AssistMap.Where(tuple => object.Equals(tuple.Item1, measurementConditions.HearingInstrument_1_Condition)).Select(tuple => tuple.Item2).FirstOrDefault();
				var signalType = AudiometryDataConverter.StimulusMap.Where(tuple => object.Equals(tuple.Item1, measurementConditions.StimulusSignalType)).Select(tuple => tuple.Item2).FirstOrDefault();
				var maskingType = AudiometryDataConverter.StimulusMap.Where(tuple => object.Equals(tuple.Item1, measurementConditions.MaskingSignalType)).Select(tuple => tuple.Item2).FirstOrDefault();
				var measurementPurpose = measurementType;
				// Binaural outputs switch each of the three measurement types to its bilateral
				// variant; any other measurement type keeps its value.
				if (AudiometryDataConverter.IsBinaural(measurementConditions.StimulusSignalOutput))
				{
					if (measurementType.Equals(ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel))
					{
						measurementPurpose = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral;
					}
					else if (measurementType.Equals(ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevel))
					{
						measurementPurpose = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.MostComfortableLevelBilateral;
					}
					else if (measurementType.Equals(ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevel))
					{
						measurementPurpose = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.UncomfortableLevelBilateral;
					}

					// A binaural test is stored under the right ear, which also decides which
					// tone-average list it uses later.
					ear = Ear.Right;
				}

				// A bilateral hearing level over air conduction is dropped here without a warning.
				// Bilateral MCL and UCL tests, and bilateral hearing levels over other media,
				// still continue.
				if (!(measurementPurpose.Equals(ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral) && conductionType.Equals(ConductionType.Air)))
				{
					soundAudiometry = new DomainSoundAudiometry(testType)
					{
						Ear = ear,
						Assist = assistMode,
						TransmissionMedium = conductionType,
						Purpose = measurementPurpose,
						SignalType = signalType,
						MaskingSignalType = maskingType,
						OriginatingAudiometer = AudiometerType.Unknown,
						AllowMaskedUnmaskedCohabit = false
					};
						
					// The same tone notes are copied onto every test built here, including MCL and
					// UCL tests.
					if(currentNoahSession.ToneNotes != null)
					{
						soundAudiometry.InstrumentDescription = currentNoahSession.ToneNotes != null ? new ShortText(currentNoahSession.ToneNotes.AudiometerMakeModel) : null;
						soundAudiometry.InstrumentSerialNumber = currentNoahSession.ToneNotes != null ? new ShortText(currentNoahSession.ToneNotes.AudiometerSerialNumber) : null;
						// The calibration date is only copied when its Specified flag is set, so
						// an unset date is never written.
						if (currentNoahSession.ToneNotes?.AudiometerLastCalibrationSpecified ?? false)
						{
							soundAudiometry.InstrumentCalibrationDate = currentNoahSession.ToneNotes.AudiometerLastCalibration;
						}
					}
				}
			}
			catch (Exception e)
			{
				// Any failure rejects only this audiogram; callers treat the null exactly like an
				// unmapped output.
				Logger.Warn(e, $"{MethodBase.GetCurrentMethod()} failed; skipping");
				soundAudiometry = null;
			}

			return soundAudiometry;
		}

		/// <summary>
		/// True only for the four left-side air, bone, free-field and insert outputs; binaural
		/// outputs are neither left nor right.
		/// </summary>
		private static bool IsLeftOutput(SignalOutput_Type outputType)
		{
			return ObjectUtil.EqualsOneOf(outputType, SignalOutput_Type.AirConductorLeft, SignalOutput_Type.BoneConductorLeft, SignalOutput_Type.FreeFieldLeft, SignalOutput_Type.InsertPhoneLeft);
		}

		private static bool IsRightOutput(SignalOutput_Type outputType)
		{
			return ObjectUtil.EqualsOneOf(outputType, SignalOutput_Type.AirConductorRight, SignalOutput_Type.BoneConductorRight, SignalOutput_Type.FreeFieldRight, SignalOutput_Type.InsertPhoneRight);
		}

		/// <summary>
		/// Returns an empty list when the session has no threshold audiograms or when any step
		/// throws.
		/// </summary>
		private static IEnumerable<Test> ExtractPureToneTests()
		{
			var outputTests = new List<Test>();
			if(currentNoahSession.ToneThresholdAudiogram == null)
			{
				return outputTests;
			}
			try
			{
				// Prioritizing runs first so that only the surviving audiograms get split; both
				// steps replace the session's array.
				PrioritizeToneTests();

				// Splitting happens for every audiogram as soon as any audiogram uses masking;
				// audiograms without masking pass through the split unchanged.
				if (IsMaskingUsed())
				{
					currentNoahSession.ToneThresholdAudiogram = SplitMaskedUnmaskedTonePoints();
				}
				foreach (var audiogram in currentNoahSession.ToneThresholdAudiogram.Where(x => x.TonePoints.Any()))
				{
					var measurementConditions = ExtractMeasurementConditions(audiogram.AudMeasurementConditions, TestType.PureToneLowFrequency, MeasurementType.HearingLevel);
					if (measurementConditions != null)
					{
						measurementConditions.Add(ExtractTonePoints(audiogram.TonePoints, audiogram.AudMeasurementConditions, measurementConditions));
						// Averages need the points just added, so this call must follow the Add
						// above.
						ExtractPureToneAverageFrequencies(measurementConditions);
						outputTests.Add(measurementConditions);
					}
				}
				// Runs after every test is built so that bone tests from split or separate
				// audiograms can be merged.
				CombineBoneDuplicates(outputTests);
			}
			catch (Exception e)
			{
				Logger.Warn(e, $"{MethodBase.GetCurrentMethod()} failed; skipping");
				// One failure discards every pure-tone test already built, not just the faulty
				// one.
				outputTests.Clear();
			}

			return outputTests;
		}

		/// <summary>
		/// Flattens the per-audiogram splits, so one audiogram can become zero, one or two entries.
		/// </summary>
		private static HIMSAAudiometricStandardToneThresholdAudiogram[] SplitMaskedUnmaskedTonePoints()
		{
			var singleMeasurementConditionAudiograms = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
			foreach (var audiogram in currentNoahSession.ToneThresholdAudiogram.ToArray())
			{
				singleMeasurementConditionAudiograms.AddRange(SplitMaskedUnmaskedTonePoints(audiogram));
			}

			return singleMeasurementConditionAudiograms.ToArray();
		}

		private static IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> SplitMaskedUnmaskedTonePoints(HIMSAAudiometricStandardToneThresholdAudiogram audiogram)
		{
			// Known frequencies become integer strings, e.g. 1000.0 becomes "1000". Points are
			// matched by exact string comparison, so a point whose frequency text is not in this
			// list is left out of both halves.
			var frequenciesAsStrings = FrequencyUtil.SortedFullFrequencies.Select(frequency => Convert.ToInt32((double) frequency).ToString()).ToList();
			var outputAudiograms = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
			if (!IsMaskingUsed(audiogram))
			{
				outputAudiograms.Add(audiogram);
				return outputAudiograms;
			}
			var unmaskedTonePoints = new List<TonePoints_Type>();
			// Arrays are fixed snapshots, so TonePoints is reassigned after every Add below;
			// without that, the Any checks at the end would see empty arrays.
			var unmaskedAudiogram = new HIMSAAudiometricStandardToneThresholdAudiogram
			{
				AudMeasurementConditions = audiogram.AudMeasurementConditions, 
				TonePoints = unmaskedTonePoints.ToArray()
			};
			var maskedTonePoints = new List<TonePoints_Type>();
			var maskedAudiogram = new HIMSAAudiometricStandardToneThresholdAudiogram
			{
				AudMeasurementConditions = audiogram.AudMeasurementConditions, 
				TonePoints = maskedTonePoints.ToArray()
			};
			foreach (var frequency in frequenciesAsStrings)
			{
				// Only the first matching point per frequency is kept in each half. In the masked
				// test, && binds tighter than ||, so a point matches if it has a masking level or
				// an additional masking point at this frequency.
				var unmaskedTonePoint = audiogram.TonePoints.FirstOrDefault(t => t.StimulusFrequency.Equals(frequency) && t.MaskingLevelSpecified.Equals(false));
				var maskedTonePoint = audiogram.TonePoints.FirstOrDefault(t => t.MaskingLevelSpecified.Equals(true) && t.StimulusFrequency.Equals(frequency) || t.AdditionalMaskingPoint != null && t.StimulusFrequency.Equals(frequency));
				if (maskedTonePoint != null)
				{
					var point = new TonePoints_Type();
					// For example, a "1000" point with StimulusLevel 40, no masking level, and an
					// additional point with levels 55 and 70 yields an unmasked point at 40 and a
					// new masked point at 55 with masking 70 at 1000 Hz.
					if (maskedTonePoint.AdditionalMaskingPoint != null)
					{
						point.StimulusFrequency = maskedTonePoint.StimulusFrequency;
						point.StimulusLevel = maskedTonePoint.AdditionalMaskingPoint.AdditionalStimulusLevel;
						point.MaskingFrequency = maskedTonePoint.StimulusFrequency;
						point.MaskingLevel = maskedTonePoint.AdditionalMaskingPoint.AdditionalMaskingLevel;
						point.TonePointStatus = maskedTonePoint.AdditionalMaskingPoint.AdditionalMaskingPointStatus;
						point.MaskingLevelSpecified = true;
						point.AdditionalMaskingPoint = null;
					}
					else
					{
						// A point with a plain masking level is reused as the same object, not
						// copied.
						point = maskedTonePoint;
					}
					maskedTonePoints.Add(point);
					maskedAudiogram.TonePoints = maskedTonePoints.ToArray();
				}

				if (unmaskedTonePoint != null)
				{
					// The copy leaves masking level, frequency and flag at their defaults, so the
					// unmasked half never reports masking.
					var point = new TonePoints_Type
					{
						StimulusFrequency = unmaskedTonePoint.StimulusFrequency,
						StimulusLevel = unmaskedTonePoint.StimulusLevel,
						TonePointStatus = unmaskedTonePoint.TonePointStatus,
						AdditionalMaskingPoint = null
					};
					
					unmaskedTonePoints.Add(point);
					unmaskedAudiogram.TonePoints = unmaskedTonePoints.ToArray();
				}
			}

			// The unmasked audiogram comes before the masked one; both share the original
			// measurement-conditions object, and an empty half is dropped.
			if (unmaskedAudiogram.TonePoints.Any())
			{
				outputAudiograms.Add(unmaskedAudiogram);
			}
			if (maskedAudiogram.TonePoints.Any())
			{
				outputAudiograms.Add(maskedAudiogram);
			}

			return outputAudiograms;
		}

		private static bool IsMaskingUsed(HIMSAAudiometricStandardToneThresholdAudiogram audiogram)
		{
			// True if any point has an additional masking point or a masking level.
			return audiogram.TonePoints.Where(t => t.AdditionalMaskingPoint != null || t.MaskingLevelSpecified.Equals(true)).Any();
		}

		private static bool IsMaskingUsed()
		{
			// Checks additional masking points across all non-empty audiograms first, then masking
			// levels; the result is true when either kind appears anywhere.
			if (!currentNoahSession.ToneThresholdAudiogram.Where(t => t.TonePoints.Any()).Any(audiogram => audiogram.TonePoints.Any(tonePoint => tonePoint.AdditionalMaskingPoint != null)))
			{
				return currentNoahSession.ToneThresholdAudiogram.Where(t => t.TonePoints.Any()).Any(audiogram => audiogram.TonePoints.Any(tonePoint => tonePoint.MaskingLevelSpecified.Equals(true)));
			}

			return true;
		}

		/// <summary>
		/// Merges bone tests that IsSameKind reports as matching into the first of them, then moves
		/// all bone tests to the end of the list. Example: bone tests A, B, C, where A matches C,
		/// become A (now holding C's details) and then B, after the non-bone tests.
		/// </summary>
		private static void CombineBoneDuplicates(List<Test> tests)
		{
			var boneAudiograms = new List<SoundAudiometry>();
			boneAudiograms.AddRange(tests.Where(t => t is SoundAudiometry && (t as SoundAudiometry).TransmissionMedium.Equals(ConductionType.Bone)).Select(t => t as SoundAudiometry));
			if (!boneAudiograms.Any())
			{
				return;
			}
			bool completed = false;
			int upperIndex = 0;
			while (!completed)
			{
				SoundAudiometry baseAudiogram = boneAudiograms[upperIndex];
				var subsequentAudiometries = new List<SoundAudiometry>();
				subsequentAudiometries.AddRange(boneAudiograms);
				// Compares the base with every other remaining bone test, including ones before it
				// in the list.
				subsequentAudiometries.Remove(baseAudiogram);
				int lowerIndex = 0;
				while (lowerIndex < subsequentAudiometries.Count)
				{
					SoundAudiometry subsequentAudiogram = subsequentAudiometries[lowerIndex];
					if (baseAudiogram.IsSameKind(subsequentAudiogram))
					{
						baseAudiogram.Add(subsequentAudiogram.TestDetails);
						// A merged test leaves the working list, so it can never become a base
						// itself or be merged twice.
						boneAudiograms.Remove(subsequentAudiogram);
						subsequentAudiometries.Remove(subsequentAudiogram);
					}
					else
					{
						lowerIndex++;
					}
				}
				upperIndex++;
				// The list shrinks during merging, so the end condition is checked against its
				// current count.
				if (upperIndex > boneAudiograms.Count - 1)
				{
					completed = true;
				}
			}

			// Removes the original bone entries from tests, then adds back the merged ones; the
			// base objects were changed in place.
			tests.RemoveAll(test =>
			{
				var sa = test as SoundAudiometry;
				return (sa != null && sa.TransmissionMedium.Equals(ConductionType.Bone));
			});
			tests.AddRange(boneAudiograms);
		}

		/// <summary>
		/// Drops insert-phone audiograms when an air-conductor audiogram exists for the same side,
		/// and drops audiograms not weighted in HL. The air check looks at the list as filtered so
		/// far, so the result can depend on array order.
		/// </summary>
		private static void PrioritizeToneTests()
		{
			var cleanedupList = new List<HIMSAAudiometricStandardToneThresholdAudiogram>(currentNoahSession.ToneThresholdAudiogram);
			foreach (var tonesTest in currentNoahSession.ToneThresholdAudiogram)
			{
				if (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneRight && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorRight)
					|| tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneLeft && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorLeft)
					|| (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneBinaural && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorBinaural)))
				{
					cleanedupList.Remove(tonesTest);
				}

				// This applies to every audiogram, air or insert, so non-HL measurements never
				// reach conversion.
				if (!tonesTest.AudMeasurementConditions.StimulusdBWeighting.Equals(dBweighting_Type.HL))
				{
					cleanedupList.Remove(tonesTest);
				}
			}
			// Replaces the session's array with the filtered one.
			currentNoahSession.ToneThresholdAudiogram = cleanedupList.ToArray();
		}

		/// <summary>
		/// Same flow as the pure-tone extraction, but without the HL filter, masking split,
		/// averages or bone merging; any failure empties the MCL group.
		/// </summary>
		private static IEnumerable<Test> ExtractMclTests()
		{
			var measurementConditions = new List<Test>();
			if(currentNoahSession.MostComfortableLevel == null)
			{
				return measurementConditions;
			}
			try
			{
				PrioritizeMclTests();
				foreach (var audiogram in currentNoahSession.MostComfortableLevel.Where(x => x.TonePoints.Any()))
				{
					var soundAudiometry = ExtractMeasurementConditions(audiogram.AudMeasurementConditions, TestType.PureToneLowFrequency, MeasurementType.MostComfortableLevel);
					if (soundAudiometry != null)
					{
						soundAudiometry.Add(ExtractTonePoints(audiogram.TonePoints, audiogram.AudMeasurementConditions, soundAudiometry));
						measurementConditions.Add(soundAudiometry);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Warn(e, $"{MethodBase.GetCurrentMethod()} failed; skipping");
				measurementConditions.Clear();
			}

			return measurementConditions;
		}

		/// <summary>
		/// Same insert-versus-air rule as the tone version, with no weighting filter.
		/// </summary>
		private static void PrioritizeMclTests()
		{
			var cleanedupList = new List<HIMSAAudiometricStandardMostComfortableLevel>(currentNoahSession.MostComfortableLevel);
			foreach (var tonesTest in currentNoahSession.MostComfortableLevel)
			{
				if (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneRight && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorRight)
				    || tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneLeft && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorLeft)
				    || (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneBinaural && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorBinaural)))
				{
					cleanedupList.Remove(tonesTest);
				}
			}
			currentNoahSession.MostComfortableLevel = cleanedupList.ToArray();
		}

		/// <summary>
		/// Mirrors the MCL extraction for uncomfortable levels; any failure empties the UCL group.
		/// </summary>
		private static IEnumerable<Test> ExtractUclTests()
		{
			var measurementConditions = new List<Test>();
			if(currentNoahSession.UncomfortableLevel == null)
			{
				return measurementConditions;
			}
			try
			{
				PrioritizeUclTests();
				foreach (var audiogram in currentNoahSession.UncomfortableLevel.Where(x => x.TonePoints.Any()))
				{
					var soundAudiometry = ExtractMeasurementConditions(audiogram.AudMeasurementConditions, TestType.PureToneLowFrequency, MeasurementType.UncomfortableLevel);
					if (soundAudiometry != null)
					{
						soundAudiometry.Add(ExtractTonePoints(audiogram.TonePoints, audiogram.AudMeasurementConditions, soundAudiometry));
						measurementConditions.Add(soundAudiometry);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Warn(e, $"{MethodBase.GetCurrentMethod()} failed; skipping");
				measurementConditions.Clear();
			}

			return measurementConditions;
		}

		/// <summary>
		/// Same insert-versus-air rule as the MCL version, writing back to the session's
		/// UncomfortableLevel array.
		/// </summary>
		private static void PrioritizeUclTests()
		{
			var cleanedupList = new List<HIMSAAudiometricStandardUncomfortableLevel>(currentNoahSession.UncomfortableLevel);
			foreach (var tonesTest in currentNoahSession.UncomfortableLevel)
			{
				if (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneRight && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorRight)
				    || tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneLeft && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorLeft)
				    || (tonesTest.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.InsertPhoneBinaural && cleanedupList.Any(x => x.AudMeasurementConditions.StimulusSignalOutput == SignalOutput_Type.AirConductorBinaural)))
				{
					cleanedupList.Remove(tonesTest);
				}
			}
			currentNoahSession.UncomfortableLevel = cleanedupList.ToArray();
		}

		/// <summary>
		/// Converts raw points into details that carry the test's ear, medium and type; any
		/// exception returns an empty list for this audiogram.
		/// </summary>
		private static IEnumerable<SoundAudiometryDetail> ExtractTonePoints(IEnumerable<TonePoints_Type> tonePoints, AudioMetricMeasurementConditions_Type measurementConditions, DomainSoundAudiometry soundAudiometry)
		{
			var soundAudiometryDetails = new List<SoundAudiometryDetail>();

			// Transducer types are matched by enum name, ignoring case, because the source and
			// target enums are different types.
			var sourceTransducerType = AudiometryDataConverter.TransducerTypesMapper.Where(tuple => string.Equals(tuple.Item1.ToString(), measurementConditions.StimulusTransducerType.ToString(), StringComparison.OrdinalIgnoreCase)).Select(tuple => tuple.Item2).FirstOrDefault();
			var measurementPoints = tonePoints != null ? tonePoints.ToList() : null;

			// for binaural, all threshold measurements are in the NoahSession.ToneThresholdAudiogram array. 
			if (soundAudiometry.Purpose.Equals(ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevelBilateral)
				|| (soundAudiometry.Assist != null && (soundAudiometry.Assist.Equals(Assist.Aided) || soundAudiometry.Assist.Equals(Assist.CochlearImplant))))
			{
				// Bilateral, aided and cochlear-implant tests keep only points without a masking
				// level.
				measurementPoints = tonePoints != null ? tonePoints.Where(i => !i.MaskingLevelSpecified).ToList() : null;	
			}

			try
			{
				// A null point list makes this loop throw, and the catch turns that into an empty
				// result.
				foreach (TonePoints_Type tonePoint in measurementPoints)
				{
					// The status of an additional masking point, when present, wins over the
					// point's own status.
					var tonePointStatus = tonePoint.AdditionalMaskingPoint?.AdditionalMaskingPointStatus ?? tonePoint.TonePointStatus;
					var completionStatus = AudiometryDataConverter.CompletionStatusMap.Where(tuple => object.Equals(tuple.Item1, tonePointStatus)).Select(tuple => tuple.Item2).FirstOrDefault();
					var frequency = new Hertz(Convert.ToDouble(tonePoint.StimulusFrequency));
					var levelTest = GetTestEarThreshold(tonePoint);
					var levelMask = GetMaskingEarThreshold(tonePoint);
					// Points with any other status are skipped without a warning.
					if (tonePointStatus == PointStatus_Type.Normal
					    || tonePointStatus == PointStatus_Type.NoResponse
					    || tonePointStatus == PointStatus_Type.AlwaysResponse)
					{
						var soundAudiometryDetail = new SoundAudiometryDetail(
							completionStatus,
							soundAudiometry.Ear,
							frequency,
							levelTest,
							levelMask,
							soundAudiometry.TransmissionMedium,
							soundAudiometry.TestType,
							sourceTransducerType,
							true);

						soundAudiometryDetails.Add(soundAudiometryDetail);
					}
				}
			}
			catch (Exception e)
			{
				Logger.Warn(e, $"{MethodBase.GetCurrentMethod()} failed; skipping");
				soundAudiometryDetails.Clear();
			}

			return soundAudiometryDetails;
		}

		/// <summary>
		/// Reads the additional stimulus level when present, otherwise StimulusLevel.
		/// </summary>
		private static Decibel GetTestEarThreshold(TonePoints_Type point)
		{
			//For noah, if there is a point on masked, the the masking ear is what it is, and the test ear for the test point is the additionalStimulusLevel.
			if (point.AdditionalMaskingPoint != null)
			{
				return new Decibel(Convert.ToDouble(point.AdditionalMaskingPoint.AdditionalStimulusLevel));
			}

			return new Decibel(Convert.ToDouble(point.StimulusLevel));
		}

		/// <summary>
		/// Returns null for an unmasked point; an additional masking point's level wins over
		/// MaskingLevel.
		/// </summary>
		private static Decibel GetMaskingEarThreshold(TonePoints_Type point)
		{
			Decibel maskingLevel = null;
			if (point.AdditionalMaskingPoint != null)
			{
				maskingLevel = new Decibel(Convert.ToDouble(point.AdditionalMaskingPoint.AdditionalMaskingLevel));
			}
			else if (point.MaskingLevelSpecified)
			{
				maskingLevel = new Decibel(Convert.ToDouble(point.MaskingLevel));
			}

			return maskingLevel;
		}

		/// <summary>
		/// Computes a pure-tone average only when the session lists at least three mappable
		/// frequencies for the test's ear.
		/// </summary>
		private static void ExtractPureToneAverageFrequencies(DomainSoundAudiometry soundAudiometry)
		{
			if (currentNoahSession.FrequenciesUsedForToneAverage == null)
			{
				return;
			}
			// Only Ear.Left selects the left list; right, binaural and any other ear use the right
			// list.
			var averageFrequencies =
				Object.Equals(soundAudiometry.Ear, Ear.Left)
					? currentNoahSession.FrequenciesUsedForToneAverage.LeftEar1
					: currentNoahSession.FrequenciesUsedForToneAverage.RightEar1;
			if (averageFrequencies == null)
			{
				return;
			}
			var enumFrequencies = new List<FrequenciesUsedForToneAverage_TypeLeftEar1>();
			enumFrequencies.AddRange(averageFrequencies);

			// Codes missing from the mapper yield the default value 0, which is filtered out, so
			// unknown codes silently shrink the list.
			var frequencies =
				enumFrequencies.Select(frequency => AudiometryDataConverter.FrequenciesForToneAverageMapper.Where(tuple => Object.Equals(tuple.Item1, frequency)).Select(tuple => tuple.Item2).FirstOrDefault())
					.Where(f => f != 0).Select(f => new Hertz(f))
					.ToList();
			// For example, 500, 1000 and 2000 Hz give three frequencies and an average; two mapped
			// codes leave the test without one.
			if (frequencies.Count >= 3)
			{
				soundAudiometry.CalculateAirConductionPta(frequencies);
			}
		}

		/// <summary>
		/// Independent of ExtractAudiometry: it reads its own argument, not the shared field, and
		/// has no catch, so conversion errors reach the caller. It returns null for missing or
		/// empty Weber points.
		/// </summary>
		public static Test ExtractWeberTest(HIMSAAudiometricStandard noahSession)
		{
			if (noahSession.WeberPoints == null)
			{
				return null;
			}
			
			if (noahSession.WeberPoints.Length == 0)
			{
				return null;
			}
			
			var audiometryTest = new DomainSoundAudiometry(TestType.PureToneLowFrequency) { Purpose = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType.Weber };

			var soundAudiometryDetails = new List<SoundAudiometryDetail>();
			foreach (HIMSAAudiometricStandardWeberPoint point in noahSession.WeberPoints.ToList())
			{
				var frequency = new Hertz(Convert.ToInt32(point.StimulusFrequency));
				var level = new Decibel(Convert.ToDouble(point.StimulusLevel));
				var pointStatus = GetWeberTestPointStatus(point.PointStatus);

				// The ear is derived from the status itself: left, right, or both for a centred
				// response.
				var soundAudiometryDetail = new SoundAudiometryDetail(ConvertWeberTestEar(pointStatus), frequency, level, pointStatus, TestType.PureToneLowFrequency);
				soundAudiometryDetails.Add(soundAudiometryDetail);
			}
			audiometryTest.Add(soundAudiometryDetails);

			return audiometryTest;
		}

		/// <summary>
		/// Left, Right and Center map to the three Weber statuses; NoResponse and any other value
		/// give NoResponse.
		/// </summary>
		private static CompletionStatus GetWeberTestPointStatus(WeberPointStatus_Type pointStatus)
		{
			var completionStatus = CompletionStatus.NoResponse;

			switch (pointStatus)
			{
				case WeberPointStatus_Type.Left:
					completionStatus = CompletionStatus.WeberLeft;
					break;
				case WeberPointStatus_Type.Right:
					completionStatus = CompletionStatus.WeberRight;
					break;
				case WeberPointStatus_Type.Center:
					completionStatus = CompletionStatus.WeberLeftRight;
					break;
				case WeberPointStatus_Type.NoResponse:
					completionStatus = CompletionStatus.NoResponse;
					break;
			}
			return completionStatus;
		}

		/// <summary>
		/// WeberLeft gives Left and WeberLeftRight gives Both; WeberRight, NoResponse and every
		/// other status fall back to Right.
		/// </summary>
		private static Ear ConvertWeberTestEar(CompletionStatus pointStatus)
		{
			var ear = ValbeLia.IxtadorCore.Domain.Model.Ear.Right;
			if (pointStatus.Equals(CompletionStatus.WeberLeft))
			{
				ear = ValbeLia.IxtadorCore.Domain.Model.Ear.Left;
			}
			if (pointStatus.Equals(CompletionStatus.WeberRight))
			{
				ear = ValbeLia.IxtadorCore.Domain.Model.Ear.Right;
			}
			if (pointStatus.Equals(CompletionStatus.WeberLeftRight))
			{
				ear = ValbeLia.IxtadorCore.Domain.Model.Ear.Both;
			}
			return ear;
		}
	}
}
