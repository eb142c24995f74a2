/*
 * Converts the speech results of a test session into export records for speech reception
 * threshold, word recognition, most comfortable level, uncomfortable level and measurement notes.
 * Each public Extract method picks matching measures from every Speech test in the session. It
 * builds their conditions through ExtractMeasurementConditions and their score points through
 * ExtractSpeechPoints, then clears the masking fields when no point carries a masking level. The
 * threshold and recognition paths first merge measures with equal conditions through
 * GroupMeasurementConditions, which caps points per group and the number of groups. The
 * comfortable-level paths emit one record per point and only trim to the condition cap.
 */
namespace ValbeLia.IxtadorSuite.Noah.Audiometric
{
    #region References

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GaldaLin.Domain.Model;
    using GaldaLin.Domain.ModelEntities;
    using IxtadorCore.Domain.Model;
    using IxtadorCore.Domain.ModelEntities;
    using IxtadorCore.Framework;
    using IxtadorCore.Util;
    using NLog;

    #endregion

    /// <summary>
    /// Summary description for Speech.
    /// </summary>
    public static class SuiteToNoahSpeech
    {
        #region Constants

        /// <summary>
        /// Receives the warnings written when measures or points are dropped for exceeding the
        /// limits below.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Word list names are passed through Truncate with this length before being stored on the
        /// condition record.
        /// </summary>
        private const int WordListNameMaxLength = 16;
        /// <summary>
        /// Upper bound on the points merged into one group by GroupMeasurementConditions; points
        /// past it are dropped with a warning.
        /// </summary>
        private const int MaxSpeechPointLength = 24;
        /// <summary>
        /// Upper bound on condition records: new groups past it are dropped during grouping, and
        /// the comfortable-level lists are trimmed to it.
        /// </summary>
        private const int MaxSpeechMeasurementConditions = 12;

        #endregion

        #region Static

        /// <summary>
        /// Builds the condition record that is compared during grouping and attached to each output
        /// record. Each lookup scans a converter table of pairs, matching the suite value in Item2
        /// and taking the export value in Item1. With no match, FirstOrDefault yields the type's
        /// default value.
        /// </summary>
        private static AudioMetricMeasurementConditions_Type ExtractMeasurementConditions(SpeechMeasure measure)
        {
            // Masking is taken to be on the ear opposite the test ear, so the ear map is searched
            // with GetOtherEar rather than with measure.Ear.
            var maskingEar = AudiometryDataConverter.EarMap.Where(tuple => Equals(tuple.Item2, measure.Ear.GetOtherEar())).Select(tuple => tuple.Item1).FirstOrDefault();
            var instrumentCondition = AudiometryDataConverter.AssistMap.Where(tuple => Equals(tuple.Item2, measure.Assist)).Select(tuple => tuple.Item1).FirstOrDefault();
            var stimulation = AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item2, measure.Signal)).Select(tuple => tuple.Item1).FirstOrDefault();
            var maskingSignal = AudiometryDataConverter.StimulusMap.Where(tuple => Equals(tuple.Item2, measure.MaskingSignal)).Select(tuple => tuple.Item1).FirstOrDefault();

            var condition = new AudioMetricMeasurementConditions_Type
            {
                StimulusSignalOutput = AudiometryDataConverter.ToSignalOutputType(measure.Ear, measure.Transducer, measure.ConductionType, measure.IsBinaural),
                StimulusSignalType = stimulation,
                HearingInstrument_1_Condition = instrumentCondition,
                MaskingSignalOutput = maskingEar,
                MaskingSignalType = maskingSignal,
                // Currently we only support `HL` in Suite.
                StimulusdBWeighting = dBweighting_Type.HL, // Stimulus signals should be in hearing level.
                MaskingdBWeighting = dBweighting_Type.HL, // Masking signals should be in hearing level.
                StimulusPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous, // All measurements should use continuous, unless hearing instrument is in use. (ie. loud speaker, sound field.)
                MaskingPresentationType = AudioMetricMeasurementConditions_TypeStimulusPresentationType.Continuous, // All measurements should use continuous, unless hearing instrument is in use. (ie. loud speaker, sound field.)
                StimulusAuxiliary = AudiometryDataConverter.ToAuxiliaryParameterType(measure.SpeechMaterialType, measure.SyllabicMaterialType),
                SpeechThresholdType = AudiometryDataConverter.ToSpeechThresholdType(measure)
            };

            // Without points there is no word list name to read, so the record is returned with
            // WordListName left unset.
            if (!measure.SpeechPoints.Any()) return condition;

            // Only the first point is consulted; word list names on later points are ignored.
            var point = measure.SpeechPoints.FirstOrDefault();
            if (!string.IsNullOrEmpty(point?.WordlistName))
                condition.WordListName = point.WordlistName.Truncate(WordListNameMaxLength);

            return condition;
        }

        /// <summary>
        /// Collects every speech reception threshold measure across all Speech tests, merges those
        /// with equal conditions, and turns each group into one audiogram.
        /// </summary>
        public static List<HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram> ExtractSrt(ISession<Test> suiteSession)
        {
            var srPoints = suiteSession.FindTests<Speech>().SelectMany(x => x.SpeechMeasures)
                .Where(m => Equals(m.SpeechMeasurement, SpeechMeasurement.SpeechReceptionThreshold));
            // Grouping calls Add on measures taken from this list, and the list holds the results
            // of Clone rather than the session's own measure objects.
            var measures = srPoints.ToList().Select(measure => measure.Clone()).ToList();
            var result = GroupMeasurementConditions(measures, SpeechMeasurement.SpeechReceptionThreshold.Moniker)
                .Select(measure => new HIMSAAudiometricStandardSpeechReceptionThresholdAudiogram
                {
                    AudMeasurementConditions = ExtractMeasurementConditions(measure),
                    SpeechReceptionPoints = ExtractSpeechPoints(measure).ToArray()
                }).ToList();

            // When no point in a group has a masking level, the masking type and output that were
            // derived from the other ear and MaskingSignal are replaced with no signal, so
            // unmasked tests are not reported as masked.
            foreach (var audiogram in result)
            {
                if (!audiogram.SpeechReceptionPoints.Any(x => x.MaskingLevelSpecified))
                {
                    audiogram.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                    audiogram.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
                }
            }
            return result;
        }

        /// <summary>
        /// The first measure seeds the result. Each later measure joins the first existing group of
        /// the same kind with equal conditions, unless the measure is binaural, in which case it
        /// never merges. A measure that finds no group starts a new one while fewer than 12 exist
        /// and is dropped otherwise. Each kind of overflow is logged at most once, after the loop.
        /// </summary>
        private static List<SpeechMeasure> GroupMeasurementConditions(List<SpeechMeasure> measures, string measurementTypeName)
        {
            var result = new List<SpeechMeasure>();
            // Buffer for the points of the measure being merged; it is reused and cleared after
            // each measure.
            var speechPoints = new List<SpeechPoint>();
            if (measures.Count > 0)
            {
                result.Add(measures[0].Clone());
            }

            var maxConditionOver = false;
            var maxSpeechPointOver = false;
            if (measures.Count > 1)
            {
                for (var i = 1; i < measures.Count; i++)
                {
                    var find = false;
                    var j = 0;
                    while (!find && j < result.Count)
                    {
                        // condition1 does not depend on j, but it is rebuilt for every candidate
                        // group.
                        var condition1 = ExtractMeasurementConditions(measures[i]);
                        var condition2 = ExtractMeasurementConditions(result[j]);
                        var isSameCondition = Equals(condition1, condition2);
                        // If this test fails, j advances; once j reaches result.Count, the measure
                        // is treated as starting a new group.
                        if (measures[i].IsSameKind(result[j]) && isSameCondition && !measures[i].IsBinaural)
                        {
                            find = true;
                            var points = measures[i].SpeechPoints.ToList();
                            // Points are taken from last to first, so when the cap is hit the
                            // earliest points are the ones dropped. Example: a group holding 20
                            // points and an incoming measure with 6 gives totals 20 to 23, all
                            // below 24. So points[5] down to points[2] are kept, while points[1]
                            // and points[0] are dropped and the flag is set.
                            for (var k = points.Count - 1; k >= 0; k--)
                            {
                                // The limit is checked against the points already held by the
                                // target measure plus the points collected in this pass.
                                if (result[j].SpeechPoints.Count() + speechPoints.Count < MaxSpeechPointLength)
                                    speechPoints.Add(points[k].Clone());
                                else
                                    maxSpeechPointOver = true;
                            }
                        }
                        else j++;
                    }

                    // j still indexes the matching group here, because the while loop exits
                    // without incrementing once find is set.
                    if (find)
                    {
                        result[j].Add(speechPoints);
                    }
                    else
                    {
                        // Unmatched measures are added as they are, without Clone, unlike the seed
                        // measure at index 0.
                        if (result.Count < MaxSpeechMeasurementConditions)
                            result.Add(measures[i]);
                        else
                            maxConditionOver = true;
                    }
                    // Resets the buffer for the next measure, including when nothing matched.
                    speechPoints.Clear();
                }
            }
            if (maxConditionOver)
                Logger.Warn("{0} Speech measurements are over Noah maximum limitation in current supported Noah format.", measurementTypeName);
            if (maxSpeechPointOver)
                Logger.Warn("{0} Speech points are over Noah maximum limitation in current supported Noah format under same measurement condition.", measurementTypeName);
            return result;
        }

        /// <summary>
        /// Same flow as ExtractSrt, except that word recognition, sentence recognition and speech
        /// detection threshold measures are pooled. They are grouped together, share one limit of
        /// 12 groups, and their warnings name only the word recognition moniker.
        /// </summary>
        public static List<HIMSAAudiometricStandardSpeechDiscriminationAudiogram> ExtractWrs(ISession<Test> suiteSession)
        {
            var srPoints = suiteSession.FindTests<Speech>().SelectMany(x => x.SpeechMeasures)
                .Where(m => Equals(m.SpeechMeasurement, SpeechMeasurement.WordRecognitionScore) ||
                            Equals(m.SpeechMeasurement, SpeechMeasurement.SentenceRecognitionScore) ||
                            Equals(m.SpeechMeasurement, SpeechMeasurement.SpeechDetectionThreshold));
            var measures = srPoints.ToList().Select(measure => measure.Clone()).ToList();
            var result = GroupMeasurementConditions(measures, SpeechMeasurement.WordRecognitionScore.Moniker)
                .Select(measure => new HIMSAAudiometricStandardSpeechDiscriminationAudiogram
                {
                    AudMeasurementConditions = ExtractMeasurementConditions(measure),
                    SpeechDiscriminationPoints = ExtractSpeechPoints(measure).ToArray()
                }).ToList();

            // Same masking reset as for thresholds, decided over all points of each discrimination
            // audiogram.
            foreach (var audiogram in result)
            {
                if (!audiogram.SpeechDiscriminationPoints.Any(x => x.MaskingLevelSpecified))
                {
                    audiogram.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                    audiogram.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
                }
            }
            return result;
        }

        /// <summary>
        /// Emits one record per point of every most comfortable listening measure, each record
        /// carrying its measure's conditions. There is no grouping or cloning, so the per-group
        /// point cap does not apply.
        /// </summary>
        public static List<HIMSAAudiometricStandardSpeechMostComfortableLevel> ExtractMcl(ISession<Test> suiteSession)
        {
            var result = suiteSession.FindTests<Speech>().SelectMany(x => x.SpeechMeasures)
                .Where(m => Equals(m.SpeechMeasurement, SpeechMeasurement.MostComfortableListening))
                .ToList()
                .SelectMany(measure => ExtractSpeechPoints(measure), (measure, point) =>
                    new HIMSAAudiometricStandardSpeechMostComfortableLevel
                    {
                        AudMeasurementConditions = ExtractMeasurementConditions(measure),
                        SpeechMostComfortablePoint = point
                    }).ToList();

            // Excess records are cut from the end: with 15 records, RemoveRange(12, 3) keeps the
            // first 12.
            if (result.Count > MaxSpeechMeasurementConditions)
            {
                result.RemoveRange(MaxSpeechMeasurementConditions, result.Count - MaxSpeechMeasurementConditions);
                Logger.Warn("{0} Speech measurements are over Noah maximum limitation in current supported Noah format.", SpeechMeasurement.MostComfortableListening.Moniker);
            }

            foreach (var level in result)
            {
                // Here the masking reset is decided by the single point held in each record.
                if (!level.SpeechMostComfortablePoint.MaskingLevelSpecified)
                {
                    level.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                    level.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
                }
            }
            return result;
        }

        /// <summary>
        /// Mirrors ExtractMcl for uncomfortable listening measures, with the same trim to 12
        /// records and the same per-point masking reset.
        /// </summary>
        public static List<HIMSAAudiometricStandardSpeechUncomfortableLevel> ExtractUcl(ISession<Test> suiteSession)
        {
            var result = suiteSession.FindTests<Speech>().SelectMany(x => x.SpeechMeasures)
                .Where(m => Equals(m.SpeechMeasurement, SpeechMeasurement.UncomfortableListening))
                .ToList()
                .SelectMany(measure => ExtractSpeechPoints(measure), (measure, point) =>
                    new HIMSAAudiometricStandardSpeechUncomfortableLevel
                    {
                        AudMeasurementConditions = ExtractMeasurementConditions(measure),
                        SpeechUncomfortablePoint = point
                    }).ToList();

            if (result.Count > MaxSpeechMeasurementConditions)
            {
                result.RemoveRange(MaxSpeechMeasurementConditions, result.Count - MaxSpeechMeasurementConditions);
                Logger.Warn("{0} Speech measurements are over Noah maximum limitation in current supported Noah format.", SpeechMeasurement.UncomfortableListening.Moniker);
            }

            foreach (var level in result)
            {
                if (!level.SpeechUncomfortablePoint.MaskingLevelSpecified)
                {
                    level.AudMeasurementConditions.MaskingSignalType = AudioMetricMeasurementConditions_TypeStimulusSignalType.NoSignalApplied;
                    level.AudMeasurementConditions.MaskingSignalOutput = SignalOutput_Type.NoSignalOutput;
                }
            }
            return result;
        }

        /// <summary>
        /// Converts each speech point into a score point, copying only the values that are present.
        /// An absent score or level leaves the matching output fields unset.
        /// </summary>
        private static IEnumerable<SpeechScorePoint_Type> ExtractSpeechPoints(SpeechMeasure measure)
        {
            var result = new List<SpeechScorePoint_Type>();
            foreach (var speechPoint in measure.SpeechPoints)
            {
                var point = new SpeechScorePoint_Type();
                if (speechPoint.Score != null)
                {
                    // NumberOfWords backs out the list length from the percentage: 25 correct at a
                    // score of 50 gives 25 * (1/50) * 100 = 50 words. The int cast truncates the
                    // result. The score > 0 test avoids dividing by zero, leaving NumberOfWords
                    // unset for a zero score.
                    point.ScorePercent = Convert.ToDecimal((double) (DoubleValue) speechPoint.Score);
                    // TotalWordsRepeatedCorrectly/Score = #of words in Speech list
                    if ((double) (DoubleValue) speechPoint.Score > 0)
                        point.NumberOfWords = ((int) (speechPoint.TotalWordsRepeatedCorrectly * (1 / (double) (DoubleValue) speechPoint.Score) * 100))
                            .ToString(System.Globalization.CultureInfo.InvariantCulture);
                }
                if (speechPoint.IntensityLevel != null)
                    point.StimulusLevel = Convert.ToDecimal((double) (DoubleValue) speechPoint.IntensityLevel);
                if (speechPoint.IntensityMaskingLevel != null)
                {
                    point.MaskingLevel = Convert.ToDecimal((double) (DoubleValue) speechPoint.IntensityMaskingLevel);
                    // This flag is set only when a masking level exists, and the Extract methods
                    // read it to decide whether to clear the masking fields.
                    point.MaskingLevelSpecified = true;
                }
                result.Add(point);
            }
            return result;
        }

        /// <summary>
        /// Builds notes from the first Speech test only, so instrument data on any other Speech
        /// test is not used. Returns null when the session has no Speech tests.
        /// </summary>
        public static MeasurementNotes_Type GetNotes(ISession<Test> suiteSession)
        {
            var srPoints = suiteSession.FindTests<Speech>();
            if (!srPoints.Any()) return null;
            var speechTest = srPoints.First();
            // The calibration date is always flagged as specified, whatever value
            // InstrumentCalibrationDate holds.
            return new MeasurementNotes_Type {
                TestMethod = speechTest.Reliability,
                AudiometerMakeModel = speechTest.InstrumentDescription,
                AudiometerSerialNumber = speechTest.InstrumentSerialNumber,
                AudiometerLastCalibrationSpecified = true,
                AudiometerLastCalibration = speechTest.InstrumentCalibrationDate};
        }

        #endregion
    }
}
