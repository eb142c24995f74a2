/*
 * Reads the per-probe reflex block from the stream and turns it into reflex growth tests. Read
 * consumes tone frequencies, per-tone results, stimulus levels, three skipped words and one sample
 * array per trace, with counts taken from DataFormatVersionInfo. ReflexTests then picks
 * single-tone or multi-tone handling, and GetReflexTests pairs each tone and level with its
 * stimulus level, a trace and, where chosen, curve points. reflexType must be set by the caller
 * before ReflexTests is read, since Read never fills it and each level copies it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;
using NLog;
using StimulusEar = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.StimulusEar;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public class ProbeSpecificResults
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// One row per stored trace, each NO_OF_STORED_REFLEX_SAMPLES_PER_TRACE (25) samples long;
        /// rows are indexed by level in single-tone mode and by tone otherwise.
        /// </summary>
        private short[][] StapedialProcessedDataArray; //dataarray[reflex_series][no_of_reflex_points_per_series];
        private ReflexResultsPerTone[] reflexResultsPerTone;
        private ushort[] StapToneDbLevelsUsed;
        private ushort[] StapToneFrequenciesUsed;
        /// <summary>
        /// Nonzero selects single-tone mode in ReflexTests; it stays 0 for versions below 12, which
        /// never read it.
        /// </summary>
        private ushort SingleReflexToneSelected;
        /// <summary>
        /// Compared against a tone index, not a frequency in Hz, when picking which tone gets curve
        /// points.
        /// </summary>
        private ushort SingleReflexToneFrequency;
        public StimulusEar reflexType;

        public static ProbeSpecificResults Read(DataFormatVersionInfo versionInfo, AllegroDataReader reader)
        {
            var ps = new ProbeSpecificResults();

            // The count is 5 for versions below 12 and 4 from 12 on; the same count sizes
            // reflexResultsPerTone below, so index i in both refers to the same tone.
            ps.StapToneFrequenciesUsed = reader.ReadUInt16Array(versionInfo.REFLEX_TONES);
            if (versionInfo.version >= 12)
            {
                ps.SingleReflexToneSelected = reader.ReadUInt16();
                ps.SingleReflexToneFrequency = reader.ReadUInt16();
            }
            ps.reflexResultsPerTone = new ReflexResultsPerTone[versionInfo.REFLEX_TONES];
            for (int i = 0; i < versionInfo.REFLEX_TONES; i++)
            {
                ps.reflexResultsPerTone[i] = ReflexResultsPerTone.Read(reader);
            }
            // Four levels, matching the four per-level records that ReflexResultsPerTone.Read
            // consumes for each tone; GetReflexTests indexes this by levelIndex.
            ps.StapToneDbLevelsUsed = reader.ReadUInt16Array(versionInfo.NO_OF_STAP_LEVELS);
            // These three words are read only to move past them, so the sample arrays that follow
            // start at the right place.
            var unused_digitalInputPlug = reader.ReadUInt16();
            var unused_runStatus = reader.ReadUInt16();
            var unused_staProbeResetFaultWord = reader.ReadUInt16();
            // Versions below 12 store 5 arrays, and version 12 and up store 4.
            var numberOfDataArrays = versionInfo.version >= 12 ? versionInfo.AVAILABLE_REFLEX_TONES : versionInfo.TOTAL_NO_OF_REFLEX_TONES;
            ps.StapedialProcessedDataArray = new short[numberOfDataArrays][];
            for (int i = 0; i < numberOfDataArrays; i++)
            {
                ps.StapedialProcessedDataArray[i] = reader.ReadInt16Array(versionInfo.NO_OF_STORED_REFLEX_SAMPLES_PER_TRACE);
            }

            return ps;
        }

        public ReflexCrv[] ReflexCurves
        {
            get
            {
                // A new array of wrappers is built on each read; GetReflexTests reads it once and
                // reuses the local copy.
                var curves = new ReflexCrv[StapedialProcessedDataArray.Length];
                for (int i = 0; i < StapedialProcessedDataArray.Length; i++)
                {
                    curves[i] = new ReflexCrv(StapedialProcessedDataArray[i]);
                }
                return curves;
            }
        }

        public IList<ReflexGrowthTympanometry> ReflexTests
        {
            get
            {
                // Versions below 12 never set SingleReflexToneSelected, so they always take the
                // multi-tone path.
                return SingleReflexToneSelected != 0 ? GetReflexTests(true) : GetReflexTests(false);
            }
        }

        /// <summary>
        /// Builds at most one ReflexGrowthTympanometry per tone, each holding one
        /// ReflexThresholdTympanometry per kept level; tones that end up with no kept level are
        /// left out, so the result can be empty.
        /// </summary>
        private List<ReflexGrowthTympanometry> GetReflexTests(bool isSingleTone)
        {
            var tests = new List<ReflexGrowthTympanometry>();

            var curves = ReflexCurves;

            for (var freqIndex = 0; freqIndex < reflexResultsPerTone.Length; freqIndex++)
            {
                var reflexResultsPerFrequency = reflexResultsPerTone[freqIndex];

                // One growth test per tone; its pressure and probe tone are filled in from the
                // levels inside the loop.
                var test = new ReflexGrowthTympanometry();
                var thresholdTests = new List<ReflexThresholdTympanometry>();

                for (var levelIndex = 0; levelIndex < reflexResultsPerFrequency.reflexResultsPerLevel.Length; levelIndex++)
                {
                    var reflexData = reflexResultsPerFrequency.reflexResultsPerLevel[levelIndex];
                    var thresholdTest = new ReflexThresholdTympanometry();

                    var reflexDataX = new ReflexData();

                    // A stored value of 0 maps to Yes and any other value maps to NR; the
                    // per-level ReflexData and the threshold test use the same mapping.
                    if (reflexData.ReflexDetected == 0)
                    {
                        reflexDataX.ReflexResult = ReflexTestResults.Yes.ToString();
                        thresholdTest.ReflexResult = ReflexTestResults.Yes;
                    }
                    else
                    {
                        reflexDataX.ReflexResult = ReflexTestResults.NR.ToString();
                        thresholdTest.ReflexResult = ReflexTestResults.NR;
                    }

                    var lvl = StapToneDbLevelsUsed[levelIndex];
                    reflexDataX.IntensityLevel = lvl;
                    reflexDataX.StimulusEar = reflexType;
                    // Any value other than Ipsi is reported as ContralateralNone.
                    if (reflexType == StimulusEar.Ipsi)
                    {
                        thresholdTest.StimulusEarStatus = StimulusEarStatus.Ipsilateral;
                    }
                    else
                    {
                        thresholdTest.StimulusEarStatus = StimulusEarStatus.ContralateralNone;
                    }

                    var frequency = StapToneFrequenciesUsed[freqIndex];
                    // Only 500, 1000, 2000 and 4000 Hz are mapped; any other stored frequency logs
                    // an error and skips this level with no threshold test, so the tone may end up
                    // empty.
                    if (frequency == 500)
                    {
                        reflexDataX.Stimulus = Two_Zero.Stimulus.PureTone500;
                        thresholdTest.Activator = IxtadorTympanometry.Domain.Model.Stimulus.Tone500Hz;
                    }
                    else if (frequency == 1000)
                    {
                        reflexDataX.Stimulus = Two_Zero.Stimulus.PureTone1000;
                        thresholdTest.Activator = IxtadorTympanometry.Domain.Model.Stimulus.Tone1000Hz;
                    }
                    else if (frequency == 2000)
                    {
                        reflexDataX.Stimulus = Two_Zero.Stimulus.PureTone2000;
                        thresholdTest.Activator = IxtadorTympanometry.Domain.Model.Stimulus.Tone2000Hz;
                    }
                    else if (frequency == 4000)
                    {
                        reflexDataX.Stimulus = Two_Zero.Stimulus.PureTone4000;
                        thresholdTest.Activator = IxtadorTympanometry.Domain.Model.Stimulus.Tone4000Hz;
                    }
                    else
                    {
                        Logger.Error($"Not supported probe tone frequency: {frequency}");
                        continue;
                    }

                    reflexDataX.Pressure = reflexData.ActualPressureAtWhichReflexWasPerformed;
                    thresholdTest.Pressure = new Pressure(Convert.ToInt32(reflexDataX.Pressure));
                    // Overwritten on each level, so the growth test keeps the pressure of the last
                    // level that reached this line.
                    test.Pressure = thresholdTest.Pressure;
                    // The probe tone is set to 226 Hz for every level, regardless of the tone's
                    // frequency.
                    reflexDataX.ProbeToneFrequency = ProbeToneFrequency.Item226Hz;
                    thresholdTest.ProbeTone = ProbeTone.Hz226;
                    test.ProbeTone = ProbeTone.Hz226;

                    //every tested level gets added
                    if (reflexData.ThisReflexLevelTested != 0)
                    {
                        var complianceUnit = ComplUnit.ul;
                        // The amplitude is the stored maximum compliance divided by the microlitre
                        // unit's divisor; if that divisor were 100, a stored 50 would give 0.5.
                        var trace = new Trace(new Decibel(lvl), reflexData.MaxReflexCompliance / complianceUnit.Divisor);
                        trace.ReflexResult = thresholdTest.ReflexResult;
                        thresholdTest.Add(trace);
                        if (Equals(trace.ReflexResult, ReflexTestResults.Yes))
                        {
                            // A LowestSPLAtWhichReflexFound of zero is treated as no threshold
                            // level, so nothing is marked; otherwise only the level whose stimulus
                            // level equals it becomes the selected trace.
                            if (reflexResultsPerTone[freqIndex].LowestSPLAtWhichReflexFound != 0)
                            {
                                if (lvl == reflexResultsPerTone[freqIndex].LowestSPLAtWhichReflexFound)
                                {
                                    thresholdTest.SelectedTrace.Intensity = trace.Intensity;
                                    thresholdTest.SelectedTrace.Amplitude = trace.Amplitude;
                                    thresholdTest.Marked = true;
                                }
                            }
                        }
                    }

                    //now the actual reflex line data is added
                    if (isSingleTone)
                    {
                        // In single-tone mode only the tone whose index equals
                        // SingleReflexToneFrequency gets curves, and the sample arrays are indexed
                        // by level, so level 2 of that tone takes array 2.
                        if (SingleReflexToneFrequency == freqIndex)
                        {
                            var points = curves[levelIndex].ReflexPoints;
                            var denominator = curves[levelIndex].ComplUnit;

                            // An empty curve keeps the threshold test out of the result even if
                            // the level was tested.
                            if (points.Length != 0)
                            {
                                foreach (var pair in points)
                                {
                                    // Each sample keeps its time, and its compliance is divided by
                                    // the curve's own unit divisor, which can differ from the
                                    // microlitre divisor used for traces.
                                    var xyp = new XyPair(pair.Time, pair.Compliance.Arg1 / denominator.Divisor);
                                    thresholdTest.Add(xyp);
                                }

                                thresholdTest.ReflexType = ReflexTypes.Growth;
                                thresholdTest.ThresholdSeek = OnOff.Off;
                                thresholdTest.OriginatingDevice = TympanometerTypes.Allegro;
                                thresholdTest.AdmittanceStatus = AdmittanceStatus.Y;
                                thresholdTest.ContralateralEarSide = Enumeration<ContralateralEarSide>.DefaultValue;
                                thresholdTest.Inverted = false;

                                // The trace check matches the tested check, because a trace is
                                // added for every tested level, so a tested level with a nonempty
                                // curve is kept.
                                if (reflexData.ThisReflexLevelTested != 0 && thresholdTest.Traces.ToList().Count > 0)
                                {
                                    thresholdTests.Add(thresholdTest);
                                }
                            }
                        }
                    }
                    else if (reflexData.ReflexDetected == 0) //Multi Tone
                    {
                        // In multi-tone mode each tone owns one sample array, so all levels of
                        // tone 1 share array 1.
                        var points = curves[freqIndex].ReflexPoints;
                        var denominator = curves[freqIndex].ComplUnit;
                        var pairs = new List<XyPair>();

                        if (points.Length != 0)
                        {
                            foreach (var pair in points)
                            {
                                var xyp = new XyPair(pair.Time, pair.Compliance.Arg1 / denominator.Divisor);
                                pairs.Add(xyp);
                            }

                            thresholdTest.ReflexType = ReflexTypes.Growth;
                            thresholdTest.ThresholdSeek = OnOff.Off;
                            thresholdTest.OriginatingDevice = TympanometerTypes.Allegro;
                            thresholdTest.AdmittanceStatus = AdmittanceStatus.Y;
                            thresholdTest.ContralateralEarSide = Enumeration<ContralateralEarSide>.DefaultValue;
                            thresholdTest.Inverted = false;

                            if (reflexData.ThisReflexLevelTested != 0 && thresholdTest.Traces.ToList().Count > 0)
                            {
                                // The tone's curve is attached only to the threshold level, and
                                // that test is marked; other detected levels are kept with their
                                // trace but no curve points.
                                if (reflexResultsPerTone[freqIndex].LowestSPLAtWhichReflexFound != 0 && lvl == reflexResultsPerTone[freqIndex].LowestSPLAtWhichReflexFound)
                                {
                                    thresholdTest.Marked = true;
                                    thresholdTest.Add(pairs);
                                }
                                else
                                {
                                    thresholdTest.Marked = false;
                                }
                                thresholdTests.Add(thresholdTest);
                            }
                        }
                    }
                    else
                    {
                        //no reflex at this level: the curve goes to the threshold level or, without one, to the last tested level
                        var lastRealTest = -1;
                        // Searches from the last level down and stops at the first tested one, so
                        // lastRealTest is the highest tested index, or stays -1.
                        for (var i = reflexResultsPerFrequency.reflexResultsPerLevel.Length - 1; i >= 0; i--)
                        {
                            if (reflexResultsPerFrequency.reflexResultsPerLevel[i].ThisReflexLevelTested != 0)
                            {
                                lastRealTest = i;
                                break;
                            }
                        }

                        if (reflexData.ThisReflexLevelTested != 0)
                        {
                            var points = curves[freqIndex].ReflexPoints;
                            var denominator = curves[freqIndex].ComplUnit;

                            if (points.Length != 0)
                            {
                                var lowestLevel = reflexResultsPerTone[freqIndex].LowestSPLAtWhichReflexFound;
                                // Example: with LowestSPLAtWhichReflexFound 0 and tested flags 1,
                                // 1, 1, 0, only level index 2 receives the curve points; levels 0
                                // and 1 are kept with their trace alone.
                                if ((lowestLevel != 0 && lvl == lowestLevel) || (lowestLevel == 0 && levelIndex != -1 && levelIndex == lastRealTest))
                                {
                                    foreach (var pair in points)
                                    {
                                        var xyp = new XyPair(pair.Time, pair.Compliance.Arg1 / denominator.Divisor);
                                        thresholdTest.Add(xyp);
                                    }
                                }

                                thresholdTest.ReflexType = ReflexTypes.Growth;
                                thresholdTest.ThresholdSeek = OnOff.Off;
                                thresholdTest.OriginatingDevice = TympanometerTypes.Allegro;
                                thresholdTest.AdmittanceStatus = AdmittanceStatus.Y;
                                thresholdTest.ContralateralEarSide = Enumeration<ContralateralEarSide>.DefaultValue;
                                thresholdTest.Inverted = false;
                                // Levels on this path are never marked, even the one that received
                                // curve points.
                                thresholdTest.Marked = false;
                                if (thresholdTest.Traces.ToList().Count > 0)
                                {
                                    thresholdTests.Add(thresholdTest);
                                }
                            }
                        }
                    }

                }
                //recalculate all tests
                
                if (thresholdTests.Count > 0)
                {
                    // NR and Yes counts over every kept threshold test; they decide the tone's
                    // overall result after the loop.
                    var noThresholdCount = 0;
                    var thresholdDetectedCount = 0;
                    foreach (var thresholdTest in thresholdTests)
                    {
                        // Every kept threshold test already has a trace, so this check passes for
                        // each one; tests without curve points get NaN axis limits.
                        if ((thresholdTest.Traces != null) && (thresholdTest.Traces.ToList().Count > 0))
                        {
                            if ((thresholdTest.XyPairs != null) && (thresholdTest.XyPairs.ToList().Count > 0))
                            {
                                var vals = thresholdTest.XyPairs.ToList();
                                var maxVal = vals[0].Y;
                                var minVal = vals[0].Y;

                                foreach (var v in thresholdTest.XyPairs)
                                {
                                    if (v.Y > maxVal)
                                    {
                                        maxVal = v.Y;
                                    }

                                    if (v.Y < minVal)
                                    {
                                        minVal = v.Y;
                                    }
                                }

                                // Picks the first YAxisScaleReflex in enumeration order whose
                                // range covers both extremes, so a narrower scale listed after a
                                // wider one is never chosen; NaN limits mean no scale fits.
                                var yAxis = Enumeration<YAxisScaleReflex>.Values.ToList().FirstOrDefault(x => x.MaximumValue >= maxVal && x.MinimumValue <= minVal);
                                if (yAxis != null)
                                {
                                    thresholdTest.YAxisMaximum = yAxis.MaximumValue;
                                    thresholdTest.YAxisMinimum = yAxis.MinimumValue;
                                }
                                else
                                {
                                    thresholdTest.YAxisMaximum = double.NaN;
                                    thresholdTest.YAxisMinimum = double.NaN;
                                }
                            }
                            else
                            {
                                thresholdTest.YAxisMaximum = double.NaN;
                                thresholdTest.YAxisMinimum = double.NaN;
                            }
                            test.AddReflex(thresholdTest);
                            // Rescans every reflex added so far; the overall result set here is
                            // recomputed from the counts after the loop.
                            foreach (var tst in test.Reflexes)
                            {
                                if (Equals(tst.ReflexResult, ReflexTestResults.Yes))
                                {
                                    test.ReflexResult = ReflexTestResults.Yes;
                                }
                            }
                        }

                        if (Equals(thresholdTest.ReflexResult, ReflexTestResults.NR))
                        {
                            noThresholdCount++;
                        }
                        if (Equals(thresholdTest.ReflexResult, ReflexTestResults.Yes))
                        {
                            thresholdDetectedCount++;
                        }
                    }
                    // Net effect: Yes if at least one threshold test is Yes, otherwise NR; for
                    // example, one Yes and three NR levels give Yes, and four NR levels give NR.
                    if (noThresholdCount > 0)
                    {
                        test.ReflexResult = ReflexTestResults.NR;
                        if (thresholdDetectedCount > 0)
                        {
                            test.ReflexResult = ReflexTestResults.Yes;
                        }
                    }
                    else
                    {
                        test.ReflexResult = thresholdDetectedCount > 0 ? ReflexTestResults.Yes : ReflexTestResults.NR;
                    }

                    // A tone is reported only if at least one threshold test was added to it.
                    if (test.Reflexes?.ToList().Count > 0)
                    {
                        tests.Add(test);
                    }
                }
            }
          
            return tests;
        }

    }
}
