/*
 * Converts the sound audiometry tests of a suite session into Noah audiogram records:
 * hearing-level thresholds, most comfortable and uncomfortable levels, measurement notes and
 * pure-tone-average frequencies. Each test is turned into measurement conditions by looking its
 * fields up in the tuple maps of AudiometryDataConverter, and each test detail becomes one tone
 * point. The threshold path then runs a fixed sequence: drop matching high-frequency duplicates,
 * clear masking fields on unmasked audiograms, merge binaural bone audiograms with the same
 * conditions, and finally fold a masked and an unmasked audiogram on the same output into one. The
 * only shared state is the static logger, which records tests that have no data points.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.GaldaLin.GaldaLin.Domain;
using ValbeLia.GaldaLin.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using NLog;

namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    /// <summary>
    /// Stateless helpers; every public method reads the session afresh and returns new Noah
    /// objects, so calls can be made in any order.
    /// </summary>
    static class SuiteToNoahPureTone
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each lookup scans a list of tuples for the entry whose Item2 equals the suite value and
        /// returns its Item1. When nothing matches, FirstOrDefault yields the enum's default value,
        /// so an unmapped suite value never throws; it is silently converted.
        /// </summary>
        static AudioMetricMeasurementConditions_Type MeasurementConditions(SoundAudiometry test)
        {
            HearingInstrumentCondition_Type assistCondition = AudiometryDataConverter.AssistMap.Where(tuple => Equals(tuple.Item2, test.Assist)).Select(tuple => tuple.Item1).FirstOrDefault();
            AudioMetricMeasurementConditions_TypeStimulusSignalType stimulusSignalType =
                AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item2, test.SignalType)).Select(tuple => tuple.Item1).FirstOrDefault();
            AudioMetricMeasurementConditions_TypeStimulusSignalType maskingStimulusSignalType =
                AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item2, test.MaskingSignalType)).Select(tuple => tuple.Item1).FirstOrDefault();
            AidedSolutions_Type deviceSolution = AudiometryDataConverter.AidedSolutionsTypesMapper.Where(tuple => Equals(tuple.Item2, test.Assist))
                .Select(tuple => tuple.Item1).FirstOrDefault();
            // The transducer and conduction type come from the first entry that test.Find returns
            // with the value set. If there is none, they fall back to an empty string and the
            // enumeration default. The transducer text is then matched case-insensitively against
            // the mapper.
            string transducer = test.Find(x => x.Transducer != null)?.Transducer ?? string.Empty;
            Transducer_Type transducerType = AudiometryDataConverter.TransducerTypesMapper
                .Where(tuple => string.Equals(tuple.Item2, transducer, StringComparison.OrdinalIgnoreCase)).Select(tuple => tuple.Item1).FirstOrDefault();
            ConductionType conductionType = test.Find(x => x.TransmissionMedium != null)?.TransmissionMedium ?? Enumeration<ConductionType>.DefaultValue;

            // Masking is aimed at the opposite ear unless the test covers both ears. Both signal
            // outputs are told whether any detail carries a masking threshold. The same device
            // solution is written for the left and the right ear.
            var audMeasurementConditions = new AudioMetricMeasurementConditions_Type
            {
                StimulusSignalOutput = AudiometryDataConverter.ToSignalOutputType(test.Ear, transducer, conductionType, test.Purpose,
                    test.TestDetails.Any(x => x.MaskingEarThreshold != null)),
                HearingInstrument_1_Condition = assistCondition,
                StimulusSignalType = stimulusSignalType,
                MaskingSignalType = maskingStimulusSignalType,
                MaskingSignalOutput = AudiometryDataConverter.ToSignalOutputType(Equals(test.Ear, Ear.Both) ? test.Ear : EarUtil.GetOtherEar(test.Ear), transducer,
                    conductionType, test.Purpose, test.TestDetails.Any(x => x.MaskingEarThreshold != null)),
                StimulusdBWeighting = dBweighting_Type.HL,
                MaskingdBWeighting = dBweighting_Type.HL,
                StimulusPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous,
                MaskingPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous,
                DeviceSolutions = new DeviceSolutions_Type
                {
                    LeftEarDevice = deviceSolution,
                    RightEarDevice = deviceSolution
                }
            };

            // The transducer fields are assigned only for a recognised transducer and are
            // otherwise left at whatever the new object holds.
            if (!transducerType.Equals(Transducer_Type.Unknown))
            {
                audMeasurementConditions.MaskingTransducerType = transducerType;
                audMeasurementConditions.StimulusTransducerType = transducerType;
            }

            // A binaural stimulus output on a single-ear test would leave the masking output
            // computed above for the other ear. This step replaces it with the side-specific
            // output of the same family.
            if (AudiometryDataConverter.IsBinaural(audMeasurementConditions.StimulusSignalOutput) && !Equals(test.Ear, Ear.Both))
            {
                AssignMaskingSignalOutput(test, audMeasurementConditions);
            }
            return audMeasurementConditions;
        }

        /// <summary>
        /// Maps the four binaural stimulus outputs (bone, free field, insert phone, air) to the
        /// matching left or right output. Any test ear other than Left selects the right-hand
        /// output. Any other stimulus output leaves MaskingSignalOutput as it was.
        /// </summary>
        private static void AssignMaskingSignalOutput(SoundAudiometry test, AudioMetricMeasurementConditions_Type audMeasurementConditions)
        {
            if (audMeasurementConditions.StimulusSignalOutput.Equals(SignalOutput_Type.BoneConductorBinaural))
            {
                audMeasurementConditions.MaskingSignalOutput = Equals(test.Ear, Ear.Left) ? SignalOutput_Type.BoneConductorLeft : SignalOutput_Type.BoneConductorRight;
            }
            else if (audMeasurementConditions.StimulusSignalOutput.Equals(SignalOutput_Type.FreeFieldBinaural))
            {
                audMeasurementConditions.MaskingSignalOutput = Equals(test.Ear, Ear.Left) ? SignalOutput_Type.FreeFieldLeft : SignalOutput_Type.FreeFieldRight;
            }
            else if (audMeasurementConditions.StimulusSignalOutput.Equals(SignalOutput_Type.InsertPhoneBinaural))
            {
                audMeasurementConditions.MaskingSignalOutput = Equals(test.Ear, Ear.Left) ? SignalOutput_Type.InsertPhoneLeft : SignalOutput_Type.InsertPhoneRight;
            }
            else if (audMeasurementConditions.StimulusSignalOutput.Equals(SignalOutput_Type.AirConductorBinaural))
            {
                audMeasurementConditions.MaskingSignalOutput = Equals(test.Ear, Ear.Left) ? SignalOutput_Type.AirConductorLeft : SignalOutput_Type.AirConductorRight;
            }
        }

        /// <summary>
        /// Order matters. Masking fields must be cleared before the bone merge, because that merge
        /// compares masking type and output. The masked/unmasked combination runs last because it
        /// relies on the merged tone points.
        /// </summary>
        public static List<HIMSAAudiometricStandardToneThresholdAudiogram> PureToneTests(ISession<Test> suiteSession)
        {
            // Tests without details are only logged here; the filter below excludes them from the
            // result.
            if (TestIsMissingDataPoints(suiteSession))
            {
                Logger.Warn("Audiometry tone test(s) found without data points");
            }

            var suiteTests = suiteSession.FindTests<SoundAudiometry>(
                x => (Equals(x.Purpose, MeasurementType.HearingLevel) || Equals(x.Purpose, MeasurementType.HearingLevelBilateral)) && x.TestDetails.Any());

            // The high-frequency pruning runs only when the session-level comparison says a
            // one-to-one pairing of low- and high-frequency tests is possible.
            if (SuiteTestsMayContainDuplicateAudiograms(suiteTests))
            {
                suiteTests = RemoveDuplicateHighFrequencyTests(suiteTests);
            }
            List<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests = suiteTests.Select(test => new HIMSAAudiometricStandardToneThresholdAudiogram
            {
                AudMeasurementConditions = MeasurementConditions(test),
                TonePoints = ExtractTonePoints(test).ToArray()
            }).ToList();

            // An audiogram with no masking level and no additional masking point gets the "no
            // signal" masking type and output. This overrides the values MeasurementConditions
            // derived from the test.
            foreach (HIMSAAudiometricStandardToneThresholdAudiogram test in noahTests)
            {
                if (IsMaskingUsed(test)) continue;

                test.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                test.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }

            noahTests = CheckForBoneDuplicates(noahTests);
            noahTests = CombineMaskedUnmaskedTonePoints(noahTests);

            return noahTests;
        }

        /// <summary>
        /// Returns true only when all of these hold: there is at least one high-frequency test and
        /// not all of them have full high frequency; there is at least one low-frequency test; the
        /// two groups have the same count; and the groups have equal distinct sets of ear, medium,
        /// assist, signal type, masking signal type and purpose. The sets are compared as wholes,
        /// not test by test. For example, two high-frequency air tests (left, right) and two
        /// low-frequency air tests (left, right) with identical settings give true.
        /// </summary>
        private static bool SuiteTestsMayContainDuplicateAudiograms(IReadOnlyCollection<SoundAudiometry> suiteTests)
        {
            var suiteHighFrequencyTests = suiteTests.Where(t => t.TestType.Equals(TestType.PureToneHighFrequency)).ToList();
            if (!suiteHighFrequencyTests.Any())
            {
                return false;
            }
            if (suiteHighFrequencyTests.All(t => t.HasFullHighFrequency))
            {
                return false;
            }

            var suiteLowFrequencyTests = suiteTests.Where(t => t.TestType.Equals(TestType.PureToneLowFrequency)).ToList();
            if (!suiteLowFrequencyTests.Any())
            {
                return false;
            }
            if (suiteLowFrequencyTests.Count != suiteHighFrequencyTests.Count)
            {
                return false;
            }

            List<Ear> hfEars = suiteHighFrequencyTests.Select(t => t.Ear).Distinct().ToList();
            List<Ear> lfEars = suiteLowFrequencyTests.Select(t => t.Ear).Distinct().ToList();
            if (!ListsAreEqual(hfEars, lfEars))
            {
                return false;
            }
            List<ConductionType> hfTypes = suiteHighFrequencyTests.Select(t => t.TransmissionMedium).Distinct().ToList();
            List<ConductionType> lfTypes = suiteLowFrequencyTests.Select(t => t.TransmissionMedium).Distinct().ToList();
            if (!ListsAreEqual(hfTypes, lfTypes))
            {
                return false;
            }
            List<Assist> hfAssists = suiteHighFrequencyTests.Select(t => t.Assist).Distinct().ToList();
            List<Assist> lfAssists = suiteLowFrequencyTests.Select(t => t.Assist).Distinct().ToList();
            if (!ListsAreEqual(hfAssists, lfAssists))
            {
                return false;
            }
            List<Stimulus> hfStimulus = suiteHighFrequencyTests.Select(t => t.SignalType).Distinct().ToList();
            List<Stimulus> lfStimulus = suiteLowFrequencyTests.Select(t => t.SignalType).Distinct().ToList();
            if (!ListsAreEqual(hfStimulus, lfStimulus))
            {
                return false;
            }
            List<Stimulus> hfMaskingStimulus = suiteHighFrequencyTests.Select(t => t.MaskingSignalType).Distinct().ToList();
            List<Stimulus> lfMaskingStimulus = suiteLowFrequencyTests.Select(t => t.MaskingSignalType).Distinct().ToList();
            if (!ListsAreEqual(hfMaskingStimulus, lfMaskingStimulus))
            {
                return false;
            }
            List<MeasurementType> hfMeasurementTypes = suiteHighFrequencyTests.Select(t => t.Purpose).Distinct().ToList();
            List<MeasurementType> lfMeasurementTypes = suiteLowFrequencyTests.Select(t => t.Purpose).Distinct().ToList();
            if (!ListsAreEqual(hfMeasurementTypes, lfMeasurementTypes))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Mutates and returns the list it is given. For each low-frequency test it looks for a
        /// high-frequency test with the same six properties and the same set of tested frequencies,
        /// and removes that high-frequency test. The first low-frequency test without such a
        /// partner ends the loop early, but removals already made stay in place.
        /// </summary>
        private static List<SoundAudiometry> RemoveDuplicateHighFrequencyTests(List<SoundAudiometry> suiteTests)
        {
            var suiteHighFrequencyTests = suiteTests.Where(t => t.TestType.Equals(TestType.PureToneHighFrequency)).ToList();
            // The low-frequency tests are snapshotted with ToList because suiteTests is modified
            // inside the loop.
            foreach (var standardAudiometryTest in suiteTests.Where(t => t.TestType.Equals(TestType.PureToneLowFrequency)).ToList())
            {
                var duplicateTest = suiteHighFrequencyTests.FirstOrDefault(
                    t =>
                        t.Ear.Equals(standardAudiometryTest.Ear) && t.TransmissionMedium.Equals(standardAudiometryTest.TransmissionMedium) &&
                        t.Assist.Equals(standardAudiometryTest.Assist)
                        && t.SignalType.Equals(standardAudiometryTest.SignalType) && t.MaskingSignalType.Equals(standardAudiometryTest.MaskingSignalType)
                        && t.Purpose.Equals(standardAudiometryTest.Purpose));
                if (duplicateTest == null)
                {
                    return suiteTests;
                }

                List<Hertz> testedFrequenciesLf = standardAudiometryTest.TestDetails.Select(d => d.Frequency).ToList();
                List<Hertz> testedFrequenciesHf = duplicateTest.TestDetails.Select(t => t.Frequency).ToList();
                // Frequencies are compared as sets. For example, a low-frequency test at 250, 500,
                // 1000 and a high-frequency test at 1000, 500, 250 count as the same.
                if (!ListsAreEqual(testedFrequenciesLf, testedFrequenciesHf))
                {
                    return suiteTests;
                }
                suiteTests.Remove(duplicateTest);
            }
            return suiteTests;
        }

        /// <summary>
        /// Set equality built from two Except calls. Order and repeats are ignored, so [1, 1, 2]
        /// equals [2, 1], and two empty collections are equal. Elements are compared with their
        /// default equality.
        /// </summary>
        private static bool ListsAreEqual<T>(IReadOnlyCollection<T> firstList, IReadOnlyCollection<T> secondList)
        {
            List<T> inList1Only = firstList.Except(secondList).ToList();
            List<T> inList2Only = secondList.Except(firstList).ToList();

            return !inList1Only.Any() && !inList2Only.Any();
        }

        /// <summary>
        /// Groups the result by stimulus output in the fixed order listed, merging within each
        /// group. Audiograms whose output is none of the twelve are appended last and left
        /// unchanged, so the original order of audiograms is not kept.
        /// </summary>
        private static List<HIMSAAudiometricStandardToneThresholdAudiogram> CombineMaskedUnmaskedTonePoints(List<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests)
        {
            var combineResults = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.AirConductorRight));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.AirConductorLeft));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.AirConductorBinaural));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.BoneConductorRight));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.BoneConductorLeft));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.BoneConductorBinaural));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.FreeFieldRight));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.FreeFieldLeft));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.FreeFieldBinaural));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.InsertPhoneRight));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.InsertPhoneLeft));
            combineResults.AddRange(CombineMaskedUnmaskedTonePoints(noahTests, SignalOutput_Type.InsertPhoneBinaural));
            combineResults.AddRange(noahTests.Where(test => test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.AirConductorRight &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.AirConductorLeft &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.AirConductorBinaural &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.BoneConductorRight &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.BoneConductorLeft &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.BoneConductorBinaural &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.FreeFieldRight &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.FreeFieldLeft &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.FreeFieldBinaural &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.InsertPhoneRight &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.InsertPhoneLeft &&
                                                            test.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.InsertPhoneBinaural));
            return combineResults;
        }

        /// <summary>
        /// Merges only when exactly two audiograms share the output and at least one of them uses
        /// masking. Zero, one, three or more audiograms, or two unmasked ones, are returned
        /// unchanged.
        /// </summary>
        private static IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> CombineMaskedUnmaskedTonePoints(IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> noahTests, SignalOutput_Type signalOutputType)
        {
            var results = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
            // Reference frequencies are turned into integer text, for example 1000.0 becomes
            // "1000". A tone point is found only when its StimulusFrequency text equals this
            // exactly, and points at frequencies outside this list do not reach the merged
            // audiogram.
            var frequencyList = FrequencyUtil.SortedFullFrequencies.Select(frequency => Convert.ToInt32((double)frequency).ToString()).ToList();

            var audiograms = noahTests.Where(t => t.AudMeasurementConditions.StimulusSignalOutput == signalOutputType).ToArray();
            if (audiograms.Count() == 2 && IsMaskingUsed(audiograms))
            {
                var combinedTonePoints = new List<TonePoints_Type>();
                // The merged audiogram takes the conditions of the masked input. Its TonePoints
                // array is rebuilt after every frequency, so it holds all points gathered so far
                // even if the loop adds nothing.
                HIMSAAudiometricStandardToneThresholdAudiogram combinedAudiogram = new HIMSAAudiometricStandardToneThresholdAudiogram
                {
                    AudMeasurementConditions = FindMaskedAudMeasurementConditions(audiograms),
                    TonePoints = combinedTonePoints.ToArray(),
                };
                foreach (var frequency in frequencyList)
                {
                    TonePoints_Type unmaskedTonePoint = FindUnmaskedTonePointAtFrequency(audiograms, frequency);
                    TonePoints_Type maskedTonePoint = FindMaskedtonePointAtFrequency(audiograms, frequency);

                    // When both exist, the unmasked point keeps the main level and status, and the
                    // masked result goes into AdditionalMaskingPoint. For example, unmasked 40 and
                    // masked 55 with masking 60 at "1000" give one point at 40 with additional
                    // 55/60. MaskingFrequency is cleared so the point no longer counts as masked
                    // in the Find methods.
                    if (unmaskedTonePoint != null && maskedTonePoint != null)
                    {
                        var combinedPoint = new TonePoints_Type
                        {
                            MaskingLevelSpecified = unmaskedTonePoint.MaskingLevelSpecified,
                            StimulusFrequency = unmaskedTonePoint.StimulusFrequency,
                            StimulusLevel = unmaskedTonePoint.StimulusLevel,
                            TonePointStatus = unmaskedTonePoint.TonePointStatus,
                            MaskingFrequency = null,
                            AdditionalMaskingPoint = new AdditionalMasking_Type
                            {
                                AdditionalStimulusLevel = maskedTonePoint.StimulusLevel,
                                AdditionalMaskingLevel = maskedTonePoint.MaskingLevel,
                                AdditionalMaskingPointStatus = maskedTonePoint.TonePointStatus
                            }
                        };
                        combinedTonePoints.Add(combinedPoint);
                    }
                    else if (unmaskedTonePoint != null)
                    {
                        combinedTonePoints.Add(unmaskedTonePoint);
                    }
                    else if (maskedTonePoint != null)
                    {
                        combinedTonePoints.Add(maskedTonePoint);
                    }
                    combinedAudiogram.TonePoints = combinedTonePoints.ToArray();
                }
                results.Add(combinedAudiogram);
            }
            else
            {
                results.AddRange(audiograms);
            }
            return results;
        }

        /// <summary>
        /// Expects the two-element array built by the caller. It returns the first audiogram's
        /// conditions if any of its points has a masking frequency or an additional masking point,
        /// and otherwise the second's, without checking the second for masking.
        /// </summary>
        private static AudioMetricMeasurementConditions_Type
            FindMaskedAudMeasurementConditions(HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms)
        {
            var firstTest = audiograms.FirstOrDefault();
            if (firstTest?.TonePoints.Any(tp => tp.MaskingFrequency != null || tp.AdditionalMaskingPoint != null) == true)
            {
                return audiograms[0].AudMeasurementConditions;
            }

            return audiograms[1].AudMeasurementConditions;
        }

        /// <summary>
        /// Searches the first audiogram, then the last, for the first point at the frequency with
        /// no masking frequency. For the two-element input this means both audiograms, first one
        /// preferred.
        /// </summary>
        private static TonePoints_Type FindUnmaskedTonePointAtFrequency(HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms, string frequency)
        {
            var test = audiograms.FirstOrDefault()?.TonePoints.FirstOrDefault(tp => tp.StimulusFrequency.Equals(frequency) && tp.MaskingFrequency == null);
            if (test != null)
                return test;

            return audiograms.LastOrDefault()?.TonePoints.FirstOrDefault(tp => tp.StimulusFrequency.Equals(frequency) && tp.MaskingFrequency == null);
        }

        /// <summary>
        /// Mirror of the unmasked search. A point counts as masked when it has a masking frequency,
        /// which ExtractTonePoints sets whenever a masking threshold exists.
        /// </summary>
        private static TonePoints_Type FindMaskedtonePointAtFrequency(HIMSAAudiometricStandardToneThresholdAudiogram[] audiograms, string frequency)
        {
            var test = audiograms.FirstOrDefault()?.TonePoints.FirstOrDefault(tp => tp.StimulusFrequency.Equals(frequency) && tp.MaskingFrequency != null);
            if (test != null)
                return test;

            return audiograms.LastOrDefault()?.TonePoints.FirstOrDefault(tp => tp.StimulusFrequency.Equals(frequency) && tp.MaskingFrequency != null);
        }

        /// <summary>
        /// True if at least one audiogram uses masking; false for an empty sequence.
        /// </summary>
        public static bool IsMaskingUsed(IEnumerable<HIMSAAudiometricStandardToneThresholdAudiogram> tests)
        {
            return tests.Any(IsMaskingUsed);
        }

        /// <summary>
        /// Masking counts as used when any point has a masking level or carries an additional
        /// masking point from a merge. An audiogram with no points gives false.
        /// </summary>
        public static bool IsMaskingUsed(HIMSAAudiometricStandardToneThresholdAudiogram test)
        {
            return test.TonePoints.Any(x => x.MaskingLevelSpecified) || test.TonePoints.Any(x => x.AdditionalMaskingPoint != null);
        }

        /// <summary>
        /// Uses the same hearing-level filter as PureToneTests, but selects tests without details.
        /// It only drives the warning.
        /// </summary>
        static bool TestIsMissingDataPoints(ISession<Test> suiteSession)
        {
            return suiteSession.FindTests<SoundAudiometry>(x => (Equals(x.Purpose, MeasurementType.HearingLevel) || Equals(x.Purpose, MeasurementType.HearingLevelBilateral)) && !x.TestDetails.Any()).Any();
        }

        /// <summary>
        /// Follows the threshold path without duplicate pruning, bone merging or combining. Masking
        /// is cleared when no point has a masking level; points built here never carry additional
        /// masking points, so checking that alone is enough.
        /// </summary>
        public static List<HIMSAAudiometricStandardMostComfortableLevel> ExtractMclTests(ISession<Test> suiteSession)
        {
            if (suiteSession.FindTests<SoundAudiometry>(x => (Equals(x.Purpose, MeasurementType.MostComfortableLevel) || Equals(x.Purpose, MeasurementType.MostComfortableLevelBilateral)) && !x.TestDetails.Any()).Any())
            {
                Logger.Warn("Audiometry Mcl test(s) found with no data points");
            }

            var noahResult = suiteSession.FindTests<SoundAudiometry>(
              x => (Equals(x.Purpose, MeasurementType.MostComfortableLevel) || Equals(x.Purpose, MeasurementType.MostComfortableLevelBilateral)) && x.TestDetails.Any()).Select(test => new HIMSAAudiometricStandardMostComfortableLevel { AudMeasurementConditions = MeasurementConditions(test), TonePoints = ExtractTonePoints(test).ToArray() }).ToList();
            foreach (HIMSAAudiometricStandardMostComfortableLevel test in noahResult)
            {
                if (test.TonePoints.Any(x => x.MaskingLevelSpecified))
                {
                    continue;
                }

                test.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                test.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }
            return noahResult;
        }

        /// <summary>
        /// Same flow as ExtractMclTests, for the uncomfortable-level purposes.
        /// </summary>
        public static List<HIMSAAudiometricStandardUncomfortableLevel> ExtractUclTests(ISession<Test> suiteSession)
        {
            if (suiteSession.FindTests<SoundAudiometry>(x => (Equals(x.Purpose, MeasurementType.UncomfortableLevel) || Equals(x.Purpose, MeasurementType.UncomfortableLevelBilateral)) && !x.TestDetails.Any()).Any())
            {
                Logger.Warn("Audiometry Ucl test(s) found with no data points");
            }

            var noahResult = suiteSession.FindTests<SoundAudiometry>(x => (Equals(x.Purpose, MeasurementType.UncomfortableLevel) || Equals(x.Purpose, MeasurementType.UncomfortableLevelBilateral)) && x.TestDetails.Any())
                .Select(test => new HIMSAAudiometricStandardUncomfortableLevel { AudMeasurementConditions = MeasurementConditions(test), TonePoints = ExtractTonePoints(test).ToArray() }).ToList();
            foreach (HIMSAAudiometricStandardUncomfortableLevel test in noahResult)
            {
                if (test.TonePoints.Any(x => x.MaskingLevelSpecified))
                {
                    continue;
                }

                test.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                test.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
            }
            return noahResult;
        }

        /// <summary>
        /// Produces one point per detail, in detail order. An unmapped completion status becomes
        /// the default point status. The stimulus level passes through double into decimal.
        /// </summary>
        private static IEnumerable<TonePoints_Type> ExtractTonePoints(SoundAudiometry test)
        {
            var tonePoints = new List<TonePoints_Type>();
            foreach (SoundAudiometryDetail testPoint in test.TestDetails)
            {
                PointStatus_Type tonePointStatus = AudiometryDataConverter.CompletionStatusMap.Where(tuple => Equals(tuple.Item2, testPoint.CompletionStatus)).Select(tuple => tuple.Item1).FirstOrDefault();
                Decibel maskingLevel = testPoint.MaskingEarThreshold;
                var tonePoint = new TonePoints_Type
                {
                    StimulusFrequency = testPoint.Frequency.ToString(),
                    StimulusLevel = Convert.ToDecimal((double)testPoint.TestEarThreshold),
                    TonePointStatus = tonePointStatus,
                };
                // Masking fields are filled only when a masking threshold exists. MaskingFrequency
                // repeats the stimulus frequency, and that non-null value is what the combine step
                // treats as the mark of a masked point.
                if (maskingLevel != null)
                {
                    tonePoint.MaskingLevelSpecified = true;
                    tonePoint.MaskingFrequency = testPoint.Frequency.ToString();
                    tonePoint.MaskingLevel = Convert.ToDecimal(testPoint.MaskingEarThreshold.Value);
                }
                tonePoints.Add(tonePoint);
            }
            return tonePoints;
        }

        /// <summary>
        /// Only binaural bone audiograms take part. Each one absorbs earlier binaural bone results
        /// that have the same stimulus and masking type, both outputs and hearing-instrument
        /// condition, taking only frequencies it lacks, and those earlier entries are removed. For
        /// example, A (500, 1000) then B (1000, 2000) leaves B with 1000, 2000 and A's 500. The
        /// tone points are replaced on the original objects.
        /// </summary>
        private static List<HIMSAAudiometricStandardToneThresholdAudiogram> CheckForBoneDuplicates(List<HIMSAAudiometricStandardToneThresholdAudiogram> originalTests)
        {
            var results = new List<HIMSAAudiometricStandardToneThresholdAudiogram>();
            foreach (var test in originalTests.Where(x => x.AudMeasurementConditions.StimulusSignalOutput.Equals(SignalOutput_Type.BoneConductorBinaural)))
            {
                var newTest = test;
                // Candidates are copied because results is modified inside the inner loop; the
                // current test itself is excluded.
                var filteredResults = new List<HIMSAAudiometricStandardToneThresholdAudiogram>(results);
                filteredResults.Remove(newTest);
                foreach (var duplicate in filteredResults.Where(t =>
                    t.AudMeasurementConditions.StimulusSignalType == newTest.AudMeasurementConditions.StimulusSignalType &&
                    t.AudMeasurementConditions.MaskingSignalType == newTest.AudMeasurementConditions.MaskingSignalType &&
                    t.AudMeasurementConditions.StimulusSignalOutput == newTest.AudMeasurementConditions.StimulusSignalOutput &&
                    t.AudMeasurementConditions.MaskingSignalOutput == newTest.AudMeasurementConditions.MaskingSignalOutput &&
                    t.AudMeasurementConditions.HearingInstrument_1_Condition == newTest.AudMeasurementConditions.HearingInstrument_1_Condition))
                {
                    var newTonePoints = new List<TonePoints_Type>(newTest.TonePoints);
                    newTonePoints.AddRange(duplicate.TonePoints.Where(point =>
                        !newTest.TonePoints.Any(x => x.StimulusFrequency == point.StimulusFrequency)));
                    newTest.TonePoints = newTonePoints.ToArray();
                    results.Remove(duplicate);
                }
                // A binaural bone audiogram with no points is dropped here. All other audiograms
                // are appended afterwards in their original order, whatever their points.
                if (newTest.TonePoints.Any())
                {
                    results.Add(newTest);
                }
            }
            results.AddRange(originalTests.Where(x => x.AudMeasurementConditions.StimulusSignalOutput != SignalOutput_Type.BoneConductorBinaural));

            return results;
        }

        /// <summary>
        /// Notes come from the first hearing-level test, whether or not it has details; null when
        /// there is none. The calibration date is always flagged as specified.
        /// </summary>
        public static MeasurementNotes_Type GetNotes(ISession<Test> suiteSession)
        {
            var tests = suiteSession.FindTests<SoundAudiometry>(x => Equals(x.Purpose, MeasurementType.HearingLevel) || Equals(x.Purpose, MeasurementType.HearingLevelBilateral));
            if (!tests.Any())
            {
                return null;
            }

            var test = tests.First();
            return new MeasurementNotes_Type
            {
                TestMethod = test.Reliability,
                AudiometerMakeModel = (string)test.InstrumentDescription,
                AudiometerSerialNumber = (string)test.InstrumentSerialNumber,
                AudiometerLastCalibrationSpecified = true,
                AudiometerLastCalibration = test.InstrumentCalibrationDate
            };
        }

        /// <summary>
        /// Returns null when there is no session info or no air-conduction PTA frequencies.
        /// Otherwise each frequency is converted to an integer and mapped, and frequencies without
        /// a mapping are skipped.
        /// </summary>
        public static FrequenciesUsedForToneAverage_Type ExtractPtaFrequencies(AudiometrySessionInfo audSessionInfo)
        {
            if (audSessionInfo?.PtaFrequenciesAc == null || !audSessionInfo.PtaFrequenciesAc.Any())
            {
                return null;
            }

            var leftToneFreqs = new List<FrequenciesUsedForToneAverage_TypeLeftEar1>();

            foreach (var freq in audSessionInfo.PtaFrequenciesAc)
            {
                var tuple =
                    AudiometryDataConverter.FrequenciesForToneAverageMapper.FirstOrDefault(x => Equals(x.Item2, Convert.ToInt32(freq.Value)));
                if (tuple != null)
                {
                    leftToneFreqs.Add(tuple.Item1);
                }
            }

            // If no session frequency mapped, the configured air-conduction average frequencies
            // are tried instead. If those also fail, the result has empty arrays rather than being
            // null.
            if (!leftToneFreqs.Any())
            {
                foreach (var hertz in Configuration.Instance.AudiometryConfiguration.AirConductionPureToneAverageFrequencies)
                {
                    var tuple =
                        AudiometryDataConverter.FrequenciesForToneAverageMapper.FirstOrDefault(x => Equals(x.Item2, Convert.ToInt32((double)hertz)));
                    if (tuple != null)
                    {
                        leftToneFreqs.Add(tuple.Item1);
                    }
                }
            }

            // Both ears receive the same frequencies, each in its own array copy.
            return new FrequenciesUsedForToneAverage_Type
            {
                LeftEar1 = leftToneFreqs.ToArray(),
                RightEar1 = leftToneFreqs.ToArray()
            };
        }
    }
}
