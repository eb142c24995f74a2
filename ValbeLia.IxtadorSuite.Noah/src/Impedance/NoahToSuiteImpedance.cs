/*
 * Converts one acoustic impedance session object (AcousticImpedanceCompleteMeasurement) into the
 * application's tympanometry model objects: diagnostic and screening tympanograms, reflex growth,
 * reflex decay, and intact and perforated Eustachian tube function results. Callers use the public
 * Extract methods independently. ExtractTympanogram splits tympanogram tests by probe frequency
 * and routes each frequency to the screening or diagnostic path, and ExtractReflexGrowth builds on
 * ExtractDiagnosticReflexes. The private helpers parse compliance pairs, gradients, pressures and
 * sweep speeds from text, and FindYAxisScale derives axis ranges from the converted points. Every
 * extractor other than ExtractTympanogram catches any exception, logs a warning and returns an
 * empty list or null, so one malformed test discards the whole result of that call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Millisecond = ValbeLia.IxtadorCore.Framework.Millisecond;
using Pressure = ValbeLia.IxtadorCore.Framework.Pressure;
using ScaleRange = ValbeLia.IxtadorCore.Framework.ScaleRange;

namespace ValbeLia.IxtadorSuite.Noah.Impedance
{
    /// <summary>
    /// Holds no state besides its logger, so the extract methods can be called in any order, and
    /// each call depends only on its arguments and the static lookup maps.
    /// </summary>
    internal static class NoahToSuiteImpedance
    {
	    /// <summary>
	    /// Receives one warning, with the exception and the failing method's name, whenever an
	    /// extractor's catch block throws away its partial results.
	    /// </summary>
	    private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns one Tympanometry per tympanogram test, grouped by probe frequency in the order
        /// the frequencies first appear. A frequency with a fixed-level reflex test that has fewer
        /// than two points goes through the screening path, and every other frequency goes through
        /// the diagnostic path. A null session or null test array yields an empty list, and a
        /// failure inside either path empties only that frequency's share.
        /// </summary>
        public static IEnumerable<Tympanometry> ExtractTympanogram(AcousticImpedanceCompleteMeasurement noahSession, DateTime createDate, bool isFromIxtadorSuite)
        {
            var tympanograms = new List<Tympanometry>();

            if (noahSession?.TympanogramTest == null)
                return tympanograms;
            // Collects each distinct probe frequency once, in first-seen order, by exact string
            // equality. Tests at "226", "1000", "226" give ["226", "1000"], so each frequency is
            // converted in one call rather than once per test.
            var uniqueProbeTones = new List<string>();

            var tympanogramTestTypes = noahSession.TympanogramTest.ToList();
            foreach (var type in tympanogramTestTypes)
            {
                if (!uniqueProbeTones.Contains(type.MeasurementCondition.ProbeFrequency))
                {
                    uniqueProbeTones.Add(type.MeasurementCondition.ProbeFrequency);
                }
            }

            foreach (var uniqueProbeTone in uniqueProbeTones)
            {
                // The choice is made per frequency, so one session can yield screening
                // tympanograms at one probe frequency and diagnostic ones at another.
                if (HasScreeningReflexes(noahSession, uniqueProbeTone))
                {
                    tympanograms.AddRange(ExtractScreeningTympanogram(noahSession, isFromIxtadorSuite, uniqueProbeTone));
                }
                else
                {
                    tympanograms.AddRange(ExtractDiagnosticTympanogram(noahSession, createDate, isFromIxtadorSuite, uniqueProbeTone));
                }
            }

            return tympanograms;
        }

        /// <summary>
        /// Builds one DiagnosticTympanometry with one DiagnosticLine for each tympanogram test
        /// whose probe frequency text equals probeTone. Points pass through a provisional Y scale,
        /// are filtered by pressure and compliance range, and then set the final axis range. The
        /// returned list is empty when there are no tests or when any test throws.
        /// </summary>
        private static IEnumerable<DiagnosticTympanometry> ExtractDiagnosticTympanogram(AcousticImpedanceCompleteMeasurement noahSession, DateTime createDate, bool isFromIxtadorSuite, string probeTone)
        {
            var tympanograms = new List<DiagnosticTympanometry>();

            if (noahSession?.TympanogramTest == null)
                return tympanograms;
            try
            {
                // Numbers the matching tests only for the log line; it has no effect on the
                // produced data.
                var count = 1;
                foreach (var test in noahSession.TympanogramTest)
                {
                    // Exact text match against the frequency picked in ExtractTympanogram, so
                    // tests at other frequencies are left for their own call.
                    if (!test.MeasurementCondition.ProbeFrequency.Equals(probeTone)) continue;

                    Logger.Info(string.Format("Noah Session Tympanogram Test {0}:", count));

                    // A RecordMode whose integer value is 0 turns the baseline On, and any other
                    // value turns it Off; OrigBaselineStatus receives the same value.
                    var baselineStatus = ((int)test.MeasurementCondition.RecordMode == 0) ? OnOff.On : OnOff.Off;

                    // ProbeTone comes from the first ProbeToneMap tuple whose Item1 equals the
                    // frequency text; when none matches, FirstOrDefault yields the element type's
                    // default.
                    var tymp = new DiagnosticTympanometry
                    {
                        ProbeTone = ImpedanceDataConverter.ProbeToneMap
                            .Where(tuple => Equals(tuple.Item1, test.MeasurementCondition.ProbeFrequency))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault(),
                        BaselineStatus = baselineStatus,
                        OrigBaselineStatus = baselineStatus,
                        AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue,
                        BaselineConfiguration = BaselineConfiguration.PositiveTail
                    };

                    // EarCanalVolumeOrC1 is assigned only when the test carries a canal volume
                    // whose pair converts; otherwise the property keeps the value the new object
                    // starts with.
                    if (test.CanalVolume != null)
                    {
                        double? earCanalVolumeOrC1 = CreateComplianceValue(test.CanalVolume.ComplianceValue, test.CanalVolume.ComplianceUnit.ArgumentUnit1, test.CanalVolume.ComplianceUnit.ArgumentUnit2);
                        if (earCanalVolumeOrC1 != null)
                        {
                            tymp.EarCanalVolumeOrC1 = (double)earCanalVolumeOrC1;
                        }
                    }

                    var diagnosticLine = new DiagnosticLine
                    {
                        AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue
                    };

                    // PeakCompliance stays null when the test has no maximum compliance or its
                    // pair is malformed, and later steps check for that before using it.
                    if (test.MaximumCompliance != null)
                    {
                        diagnosticLine.PeakCompliance = CreateComplianceValue(test.MaximumCompliance.ComplianceValue, test.MaximumCompliance.ComplianceUnit.ArgumentUnit1, test.MaximumCompliance.ComplianceUnit.ArgumentUnit2);
                    }

                    // The gradient unit decides where the rounded value goes. DekaPascal fills
                    // PressureGradient with status TympWithDaPa, MilliMho fills VolumeGradient
                    // with status RatioMl, and any other unit stores Gradient but leaves both
                    // statuses and both rounded fields untouched.
                    if (test.Gradient != null)
                    {
                        diagnosticLine.Gradient = CreateGradientValue(test.Gradient.GradientValue, test.Gradient.GradientUnit);
                        if (test.Gradient.GradientUnit.Equals(Unit_Type.DekaPascal))
                        {
                            // The tympanometry-level GradientStatus is set only for a 226 Hz probe
                            // tone; at other tones only the line records the status.
                            if (tymp.ProbeTone.Equals(ProbeTone.Hz226))
                            {
                                tymp.GradientStatus = GradientStatus.TympWithDaPa;
                            }

                            diagnosticLine.GradientStatus = GradientStatus.TympWithDaPa;
                            // Math.Round to one decimal uses round-half-to-even, so a gradient of
                            // 12.34 becomes 12.3 and 12.25 becomes 12.2.
                            if (diagnosticLine.Gradient != null) diagnosticLine.PressureGradient = Math.Round((double)diagnosticLine.Gradient, 1);
                        }
                        else if (test.Gradient.GradientUnit.Equals(Unit_Type.MilliMho))
                        {
                            if (tymp.ProbeTone.Equals(ProbeTone.Hz226))
                            {
                                tymp.GradientStatus = GradientStatus.RatioMl;
                            }

                            diagnosticLine.GradientStatus = GradientStatus.RatioMl;
                            if (diagnosticLine.Gradient != null) diagnosticLine.VolumeGradient = Math.Round((double)diagnosticLine.Gradient, 1);
                        }
                    }
                    else
                    {
                        // Without a gradient, both status levels are Off and Gradient is cleared,
                        // so the line carries no gradient value.
                        tymp.GradientStatus = GradientStatus.Off;
                        diagnosticLine.GradientStatus = GradientStatus.Off;
                        diagnosticLine.Gradient = null;
                    }

                    // PeakPressure is set only when the pressure text parses as an integer;
                    // otherwise it stays unset.
                    if (ParseUtil.TryParseInt(test.Pressure, out var testPressure))
                    {
                        diagnosticLine.PeakPressure = new Pressure(testPressure);
                    }

                    ParseUtil.TryParseDouble(test.MeasurementCondition.SweepSpeed, out _);
                    // There are three outcomes. A sweep speed whose text equals a known
                    // PressureRate's text sets both the rate and its Value. A parsable but unknown
                    // speed sets PressureRate to null and keeps the raw number in
                    // PressureRateValue. Unparsable text leaves both fields unchanged.
                    if (IsPressureRateInRange(test.MeasurementCondition.SweepSpeed))
                    {
                        var pressureRate = FindPressureRate(test.MeasurementCondition.SweepSpeed);
                        var pressureRateValue = pressureRate.Value;
                        diagnosticLine.PressureRate = pressureRate;
                        diagnosticLine.PressureRateValue = pressureRateValue;
                    }
                    else if (ParseUtil.TryParseDouble(test.MeasurementCondition.SweepSpeed, out var pressureRateValue))
                    {
                        diagnosticLine.PressureRate = null;
                        diagnosticLine.PressureRateValue = pressureRateValue;
                    }

                    // First pass: every point with a parsable pressure and a convertible
                    // compliance, before any range filtering, feeds the provisional Y scale below.
                    var xyPairs = new List<XyPair>();
                    foreach (var point in test.ComplianceCurve.CompliancePoint)
                    {
                        if (ParseUtil.TryParseDouble(point.Pressure, out var pressureValue))
                        {
                            // The sign is kept only for Compensated recordings; otherwise each
                            // compliance is the non-negative magnitude of its pair.
                            var complianceValue = CreateComplianceValueByModuleId(point.Compliance, test.ComplianceCurve.ComplianceUnit.ArgumentUnit1, test.ComplianceCurve.ComplianceUnit.ArgumentUnit2, isFromIxtadorSuite,
                                Equals(test.MeasurementCondition.RecordMode, RecordingMode_Type.Compensated));
                            if (complianceValue != null)
                            {
                                var xy = new XyPair(pressureValue, (double)complianceValue);
                                xyPairs.Add(xy);
                            }
                        }
                    }

                    // The provisional scale bounds the points kept in the second pass. Its maximum
                    // is raised to PeakCompliance when that is larger, so a scale maximum of 1.5
                    // and a peak of 1.8 keep points up to 1.8.
                    var yAxisScale = FindYAxisScale(xyPairs, tymp.ProbeTone, tymp.BaselineStatus);
                    var yMaximum = yAxisScale.MaximumValue;
                    if (test.MaximumCompliance != null)
                    {
                        if (diagnosticLine.PeakCompliance != null) yMaximum = Math.Max(yAxisScale.MaximumValue, (double)diagnosticLine.PeakCompliance);
                    }
                    // Second pass: the points are read and converted again, and only those inside
                    // both the pressure window and the compliance range reach the line.
                    foreach (var point in test.ComplianceCurve.CompliancePoint)
                    {
                        // Pressures outside -400 to 200 inclusive are dropped, so a point at 250
                        // is skipped and points at -400 or 200 are kept.
                        if (!ParseUtil.TryParseDouble(point.Pressure, out var pressureValue) || pressureValue > 200.0 || pressureValue < -400.0)
                        {
                            continue;
                        }

                        var complianceValue = CreateComplianceValueByModuleId(point.Compliance, test.ComplianceCurve.ComplianceUnit.ArgumentUnit1, test.ComplianceCurve.ComplianceUnit.ArgumentUnit2, isFromIxtadorSuite, Equals(test.MeasurementCondition.RecordMode, RecordingMode_Type.Compensated));
                        if (complianceValue != null)
                        {
                            // Compliance below the provisional minimum or above the raised maximum
                            // is skipped.
                            if (complianceValue < yAxisScale.MinimumValue || complianceValue > yMaximum)
                                continue;
                            var xy = new XyPair(pressureValue, (double)complianceValue);
                            diagnosticLine.Add(xy);
                        }
                    }

                    tymp.Add(diagnosticLine);
                    // Sweep direction comes from the first kept point. An X above 0, or no points
                    // at all, gives PositiveToNegative; an X of 0 or below gives
                    // NegativeToPositive, so a first point at -400 gives NegativeToPositive.
                    var firstPoint = diagnosticLine.XyPairs.FirstOrDefault();
                    diagnosticLine.SweepDirection = firstPoint == null || firstPoint.X > 0 ? SweepDirection.PositiveToNegative : SweepDirection.NegativeToPositive;

                    // The final axis range is computed again from the kept points only, so it can
                    // be narrower than the provisional scale.
                    yAxisScale = FindYAxisScale(diagnosticLine.XyPairs, tymp.ProbeTone, tymp.BaselineStatus);
                    tymp.YAxisMinimum = yAxisScale.MinimumValue;
                    tymp.YAxisMaximum = yAxisScale.MaximumValue;
                    // OrigYScaleRange gets NaN for both bounds, independent of the computed axis
                    // range.
                    tymp.OrigYScaleRange = new ScaleRange(double.NaN, double.NaN);

                    // The result's text supplies one letter each. A result reading "Ad" gives type
                    // "A" and subtype "d"; a one-character result leaves the subtype unset.
                    var tympType = test.Result.ToString();
                    if (tympType.Length > 0) diagnosticLine.TympanogramTypeY = tympType.Substring(0, 1);
                    if (tympType.Length > 1) diagnosticLine.TympanogramSubTypeY = tympType.Substring(1, 1);

                    tympanograms.Add(tymp);
                    count++;
                }
            }
            catch (Exception e)
            {
                // Any exception, including one from a null nested field such as ComplianceCurve,
                // empties the list, so tests already converted for this frequency are discarded
                // too.
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                tympanograms.Clear();
            }
            return tympanograms;
        }

        /// <summary>
        /// Converts the tympanogram tests at probeTone into ScreeningTympanometry objects with the
        /// same per-test steps as the diagnostic path, apart from three differences. The pressure
        /// rate is always assigned through FindPressureRate, points are not limited to a pressure
        /// window, and each tympanogram receives the screening reflexes found for its probe tone.
        /// </summary>
        private static IEnumerable<ScreeningTympanometry> ExtractScreeningTympanogram(AcousticImpedanceCompleteMeasurement noahSession, bool isFromIxtadorSuite, string probeTone)
        {
            var tympanograms = new List<ScreeningTympanometry>();

            if (noahSession?.TympanogramTest == null)
                return tympanograms;
            try
            {
                foreach (var test in noahSession.TympanogramTest)
                {
                    if (!test.MeasurementCondition.ProbeFrequency.Equals(probeTone)) continue;

                    // Baseline and probe tone are derived as in the diagnostic path, from
                    // RecordMode and ProbeToneMap.
                    var baselineStatus = ((int)test.MeasurementCondition.RecordMode == 0) ? OnOff.On : OnOff.Off;

                    var tymp = new ScreeningTympanometry
                    {
                        ProbeTone = ImpedanceDataConverter.ProbeToneMap
                            .Where(tuple => Equals(tuple.Item1, test.MeasurementCondition.ProbeFrequency))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault(),
                        BaselineStatus = baselineStatus,
                        OrigBaselineStatus = baselineStatus,
                        BaselineConfiguration = BaselineConfiguration.PositiveTail
                    };

                    if (test.CanalVolume != null)
                    {
                        double? earCanalVolumeOrC1 = CreateComplianceValue(test.CanalVolume.ComplianceValue, test.CanalVolume.ComplianceUnit.ArgumentUnit1, test.CanalVolume.ComplianceUnit.ArgumentUnit2);
                        if (earCanalVolumeOrC1 != null)
                        {
                            tymp.EarCanalVolumeOrC1 = (double)earCanalVolumeOrC1;
                        }
                    }

                    var diagnosticLine = new DiagnosticLine
                    {
                        AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue
                    };

                    if (test.MaximumCompliance != null)
                    {
                        diagnosticLine.PeakCompliance = CreateComplianceValue(test.MaximumCompliance.ComplianceValue, test.MaximumCompliance.ComplianceUnit.ArgumentUnit1, test.MaximumCompliance.ComplianceUnit.ArgumentUnit2);
                    }

                    if (test.Gradient != null)
                    {
                        diagnosticLine.Gradient = CreateGradientValue(test.Gradient.GradientValue, test.Gradient.GradientUnit);
                        if (test.Gradient.GradientUnit.Equals(Unit_Type.DekaPascal))
                        {
                            if (tymp.ProbeTone.Equals(ProbeTone.Hz226))
                            {
                                tymp.GradientStatus = GradientStatus.TympWithDaPa;
                            }

                            diagnosticLine.GradientStatus = GradientStatus.TympWithDaPa;
                            if (diagnosticLine.Gradient != null) diagnosticLine.PressureGradient = Math.Round((double)diagnosticLine.Gradient, 1);
                        }
                        else if (test.Gradient.GradientUnit.Equals(Unit_Type.MilliMho))
                        {
                            if (tymp.ProbeTone.Equals(ProbeTone.Hz226))
                            {
                                tymp.GradientStatus = GradientStatus.RatioMl;
                            }

                            diagnosticLine.GradientStatus = GradientStatus.RatioMl;
                            if (diagnosticLine.Gradient != null) diagnosticLine.VolumeGradient = Math.Round((double)diagnosticLine.Gradient, 1);
                        }
                    }
                    else
                    {
                        tymp.GradientStatus = GradientStatus.Off;
                        diagnosticLine.GradientStatus = GradientStatus.Off;
                        diagnosticLine.Gradient = null;
                    }

                    if (ParseUtil.TryParseInt(test.Pressure, out var testPressure))
                    {
                        diagnosticLine.PeakPressure = new Pressure(testPressure);
                    }

                    // An unparsable speed, or one that no rate Value is within 0.1 of, gets the
                    // default PressureRate; PressureRateValue is not set on this path.
                    diagnosticLine.PressureRate = FindPressureRate(test.MeasurementCondition.SweepSpeed);

                    var xyPairs = new List<XyPair>();
                    foreach (var point in test.ComplianceCurve.CompliancePoint)
                    {
                        if (ParseUtil.TryParseDouble(point.Pressure, out var pressureValue))
                        {
                            var complianceValue = CreateComplianceValueByModuleId(point.Compliance, test.ComplianceCurve.ComplianceUnit.ArgumentUnit1, test.ComplianceCurve.ComplianceUnit.ArgumentUnit2, isFromIxtadorSuite, Equals(test.MeasurementCondition.RecordMode, RecordingMode_Type.Compensated));
                            if (complianceValue != null)
                            {
                                var xy = new XyPair(pressureValue, (double)complianceValue);
                                xyPairs.Add(xy);
                            }
                        }
                    }

                    var yAxisScale = FindYAxisScale(xyPairs, tymp.ProbeTone, tymp.BaselineStatus);
                    var yMaximum = yAxisScale.MaximumValue;
                    if (test.MaximumCompliance != null)
                    {
                        if (diagnosticLine.PeakCompliance != null) yMaximum = Math.Max(yAxisScale.MaximumValue, (double)diagnosticLine.PeakCompliance);
                    }
                    // Unlike the diagnostic path, any parsable pressure is accepted here; only the
                    // compliance range from the provisional scale filters points.
                    foreach (var point in test.ComplianceCurve.CompliancePoint)
                    {
                        if (ParseUtil.TryParseDouble(point.Pressure, out var pressureValue))
                        {
                            var complianceValue = CreateComplianceValueByModuleId(point.Compliance, test.ComplianceCurve.ComplianceUnit.ArgumentUnit1, test.ComplianceCurve.ComplianceUnit.ArgumentUnit2, isFromIxtadorSuite, Equals(test.MeasurementCondition.RecordMode, RecordingMode_Type.Compensated));
                            if (complianceValue != null)
                            {
                                if (complianceValue < yAxisScale.MinimumValue || complianceValue > yMaximum)
                                    continue;
                                var xy = new XyPair(pressureValue, (double)complianceValue);
                                diagnosticLine.Add(xy);
                            }
                        }
                    }

                    tymp.Add(diagnosticLine);
                    var firstPoint = diagnosticLine.XyPairs.FirstOrDefault();
                    diagnosticLine.SweepDirection = firstPoint == null || firstPoint.X > 0 ? SweepDirection.PositiveToNegative : SweepDirection.NegativeToPositive;

                    yAxisScale = FindYAxisScale(diagnosticLine.XyPairs, tymp.ProbeTone, tymp.BaselineStatus);
                    tymp.YAxisMinimum = yAxisScale.MinimumValue;
                    tymp.YAxisMaximum = yAxisScale.MaximumValue;
                    tymp.OrigYScaleRange = new ScaleRange(double.NaN, double.NaN);

                    var tympType = test.Result.ToString();
                    if (tympType.Length > 0) diagnosticLine.TympanogramTypeY = tympType.Substring(0, 1);
                    if (tympType.Length > 1) diagnosticLine.TympanogramSubTypeY = tympType.Substring(1, 1);

                    // ExtractScreeningReflex is called once per test, so every screening
                    // tympanogram at the same probe tone receives the same reflex list.
                    foreach (var reflexData in ExtractScreeningReflex(noahSession, tymp.ProbeTone))
                        tymp.Add(reflexData);

                    tympanograms.Add(tymp);
                }
            }
            catch (Exception e)
            {
                // A failure here also discards tympanograms already built at this probe tone.
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                tympanograms.Clear();
            }

            return tympanograms;
        }

        /// <summary>
        /// Turns fixed-level reflex tests at probeTone, plus threshold-type reflex tests with fewer
        /// than two curve points, into ScreenerReflexData entries carrying frequency, stimulus ear,
        /// result and intensity. Returns an empty list when the session has no reflex tests or any
        /// step throws.
        /// </summary>
        private static IEnumerable<ScreenerReflexData> ExtractScreeningReflex(AcousticImpedanceCompleteMeasurement noahSession, ProbeTone probeTone)
        {
            var reflexTestList = new List<ReflexTest_Type>();
            var screenerReflexes = new List<ScreenerReflexData>();

            if (noahSession?.ReflexTest == null)
                return screenerReflexes;
            try
            {
                // Only the 226 Hz and 1000 Hz tones are mapped to frequency text for the
                // comparison below.
                string probeToneString = string.Empty;
                if (probeTone.Equals(ProbeTone.Hz226))
                {
                    probeToneString = "226";
                }
                if (probeTone.Equals(ProbeTone.Hz1000))
                {
                    probeToneString = "1000";
                }

                // Fixed-level tests at the matching probe frequency are added first, so they come
                // before the other entries in the result.
                reflexTestList.AddRange(noahSession.ReflexTest.Where(
                    x => x.ImpedanceMeasurementCondition.TestType.Equals(ReflexTestType_Type.FixedLevel) && Equals(x.ImpedanceMeasurementCondition.ProbeFrequency, probeToneString)));
                // Auto-threshold, multiplexed, reflex and sequence tests whose curve is missing or
                // has fewer than two points are appended next; this filter checks type and point
                // count only. The two type sets don't overlap, so no test is added twice.
                reflexTestList.AddRange(noahSession.ReflexTest.Where(x => x.ImpedanceMeasurementCondition.TestType.EqualsOneOf(
                    ReflexTestType_Type.AutoThresholdSearch, ReflexTestType_Type.Multiplexed, ReflexTestType_Type.Reflex, ReflexTestType_Type.Sequence) && (x.ReflexCurve?.ReflexPoint == null || x.ReflexCurve.ReflexPoint.Length < 2)));

                foreach (var test in reflexTestList)
                {
                    var screenerData = new ScreenerReflexData
                    {
                        ReflexFrequency = ImpedanceDataConverter.StimulusStringMap
                            .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.Frequency))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault(),
                        StimulusEarStatus = ImpedanceDataConverter.ScreeningStimulusEarStatusMap
                            .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.SignalOutput))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault()
                    };

                    // Tests whose stimulus frequency has no StimulusStringMap entry are dropped
                    // rather than producing an entry without a frequency.
                    if (screenerData.ReflexFrequency == null) continue;
                    // Only a result that parses to 1 becomes Yes; any other parsed value becomes
                    // NR.
                    ParseUtil.TryParseInt(test.ResultOfReflexTest, out var testResultReflex);
                    screenerData.ReflexResult = testResultReflex == 1 ? ReflexTestResults.Yes : ReflexTestResults.NR;

                    // Intensity stays unset for a level of 0 or below. Positive levels are
                    // formatted with the invariant culture, so the text doesn't depend on the
                    // machine's regional settings.
                    if (test.ImpedanceMeasurementCondition.SignalLevel > 0)
                        screenerData.Intensity = test.ImpedanceMeasurementCondition.SignalLevel.ToString(System.Globalization.CultureInfo.InvariantCulture);

                    screenerReflexes.Add(screenerData);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                screenerReflexes.Clear();
            }

            return screenerReflexes;
        }

        /// <summary>
        /// Groups the diagnostic reflexes by probe tone, stimulus ear status and activator, and
        /// returns one ReflexGrowthTympanometry per group, tagged with the given ear and holding
        /// one representative reflex. The list is empty when the session has no multi-point
        /// diagnostic reflexes or any step throws.
        /// </summary>
        public static IEnumerable<ReflexGrowthTympanometry> ExtractReflexGrowth(AcousticImpedanceCompleteMeasurement noahSession, Ear ear)
        {
            var reflexGrowths = new List<ReflexGrowthTympanometry>();

            if (noahSession?.ReflexTest == null)
                return reflexGrowths;
            try
            {
                var diagnosticReflexes = new List<ReflexThresholdTympanometry>(ExtractDiagnosticReflexes(noahSession));
                if (!diagnosticReflexes.Any())
                    return reflexGrowths;
                var growth = (ReflexGrowthTympanometry)null;
                foreach (var reflex in diagnosticReflexes)
                {
                    // A group is created when its first reflex is reached. Later reflexes with the
                    // same key find the existing growth and are skipped, so groups follow
                    // first-occurrence order.
                    if (!reflexGrowths.Any(t => Equals(t.ProbeTone, reflex.ProbeTone) && Equals(t.StimulusEarStatus, reflex.StimulusEarStatus) && Equals(t.Activator, reflex.Activator)))
                    {
                        growth = new ReflexGrowthTympanometry
                        {
                            ProbeTone = reflex.ProbeTone,
                            Ear = ear,
                            StimulusEarStatus = reflex.StimulusEarStatus,
                            AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue
                        };

                        // Gathers every reflex of the group, including the current one, so the
                        // list always has at least one element for First below.
                        var list = new List<ReflexThresholdTympanometry>(diagnosticReflexes.Where(r => Equals(r.ProbeTone, growth.ProbeTone) && Equals(r.StimulusEarStatus, growth.StimulusEarStatus) && Equals(r.Activator, reflex.Activator)));

                        ReflexThresholdTympanometry representativeReflex;
                        // The representative is the lowest-intensity Yes result if any exist,
                        // otherwise the highest-intensity reflex. Intensities 85 NR, 95 Yes and
                        // 100 Yes pick 95; 85 NR and 90 NR pick 90.
                        if (list.Any(r => Equals(r.ReflexResult, ReflexTestResults.Yes)))
                        {
                            representativeReflex = list.Where(r => Equals(r.ReflexResult, ReflexTestResults.Yes)).OrderBy(r => r.SelectedTrace.Intensity).First();
                        }
                        else
                        {
                            representativeReflex = list.OrderByDescending(r => r.SelectedTrace.Intensity).First();
                        }

                        // Result, pressure and threshold-seek state are copied from the
                        // representative reflex, not combined across the group.
                        growth.ReflexResult = representativeReflex.ReflexResult;
                        growth.Pressure = representativeReflex.Pressure;
                        growth.ThresholdSeek = representativeReflex.ThresholdSeek;

                        // The Y axis uses the default YAxisScaleReflex range rather than one
                        // derived from the points.
                        growth.YAxisMinimum = Enumeration<YAxisScaleReflex>.DefaultValue.MinimumValue;
                        growth.YAxisMaximum = Enumeration<YAxisScaleReflex>.DefaultValue.MaximumValue;

                        growth.AddReflex(representativeReflex);
                        reflexGrowths.Add(growth);
                    }
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                reflexGrowths.Clear();
            }

            return reflexGrowths;
        }

        /// <summary>
        /// Converts each reflex test that has at least two curve points and a threshold-type test
        /// type into a ReflexThresholdTympanometry with its curve, one trace, a timebase and a
        /// marked state. The two-point rule is the complement of the screening checks, which take
        /// tests with fewer than two points.
        /// </summary>
        private static IEnumerable<ReflexThresholdTympanometry> ExtractDiagnosticReflexes(AcousticImpedanceCompleteMeasurement noahSession)
        {
            var reflexes = new List<ReflexThresholdTympanometry>();

            if (noahSession?.ReflexTest == null)
                return reflexes;
            try
            {
                foreach (var test in noahSession.ReflexTest.Where(x => x.ReflexCurve?.ReflexPoint != null && x.ReflexCurve.ReflexPoint.Length > 1 && x.ImpedanceMeasurementCondition.TestType.EqualsOneOf(
                    ReflexTestType_Type.AutoThresholdSearch, ReflexTestType_Type.Reflex, ReflexTestType_Type.Multiplexed, ReflexTestType_Type.Sequence,
                    ReflexTestType_Type.UpDown, ReflexTestType_Type.SimpsonChristie)))
                {
                    // Tests lacking a pressure or probe frequency text are skipped instead of
                    // ending the whole conversion.
                    if (test.ImpedanceMeasurementCondition.Pressure == null || test.ImpedanceMeasurementCondition.ProbeFrequency == null)
                        continue;

                    // The activator comes from the stimulus frequency map for pure tones and from
                    // the signal-type map otherwise. The stimulus ear status is a reverse lookup
                    // that matches SignalOutput against Item2 and takes Item1. Any missing entry
                    // leaves the default value.
                    var diagnosticReflex = new ReflexThresholdTympanometry
                    {
                        ProbeTone = ImpedanceDataConverter.ProbeToneMap
                            .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.ProbeFrequency))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault(),
                        Activator = Equals(test.ImpedanceMeasurementCondition.SignalType, SignalType_Type.PureTone)
                            ? ImpedanceDataConverter.StimulusStringMap
                                .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.Frequency))
                                .Select(tuple => tuple.Item2)
                                .FirstOrDefault()
                            : ImpedanceDataConverter.StimulusMap
                                .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.SignalType))
                                .Select(tuple => tuple.Item2)
                                .FirstOrDefault(),
                        StimulusEarStatus = ImpedanceDataConverter.SignalOutputTypeMap
                            .Where(tuple => Equals(tuple.Item2, test.ImpedanceMeasurementCondition.SignalOutput))
                            .Select(tuple => tuple.Item1)
                            .FirstOrDefault()
                    };

                    // Threshold seek is On only for auto-threshold-search and up-down tests.
                    diagnosticReflex.ThresholdSeek = test.ImpedanceMeasurementCondition.TestType.EqualsOneOf(ReflexTestType_Type.AutoThresholdSearch, ReflexTestType_Type.UpDown) ? OnOff.On : OnOff.Off;

                    if (ParseUtil.TryParseInt(test.ImpedanceMeasurementCondition.Pressure, out var testPressure))
                    {
                        diagnosticReflex.Pressure = new Pressure(testPressure);
                    }

                    // X is the point's Time converted to double without scaling, and Y is the
                    // unsigned compliance magnitude; points whose pair is malformed are left out.
                    foreach (var point in test.ReflexCurve.ReflexPoint)
                    {
                        var xValue = Convert.ToDouble(point.Time);
                        double? compliance = CreateComplianceValue(point.Compliance, test.ReflexCurve.ComplianceUnit.ArgumentUnit1, test.ReflexCurve.ComplianceUnit.ArgumentUnit2);
                        if (compliance != null)
                        {
                            var xy = new XyPair(xValue, (double)compliance);
                            diagnosticReflex.Add(xy);
                        }
                    }

                    // Only a result that parses to 1 marks the trace Yes and the reflex as Marked;
                    // other values give NR and an unmarked reflex.
                    ParseUtil.TryParseInt(test.ResultOfReflexTest, out var testResultReflex);
                    // The signal level is cast to int for the Decibel, dropping any fractional
                    // part. Amplitude is read from the points added above, so the trace must be
                    // built after the point loop.
                    var trace = new Trace(new Decibel((int)test.ImpedanceMeasurementCondition.SignalLevel), 0)
                    {
                        ReflexResult = testResultReflex == 1 ? ReflexTestResults.Yes : ReflexTestResults.NR,
                        Amplitude = FindAmplitude(diagnosticReflex)
                    };

                    diagnosticReflex.Add(trace);
                    diagnosticReflex.TraceMark = 0;
                    diagnosticReflex.Marked = testResultReflex == 1;
                    // The timebase also depends on the curve points, and a reflex left with no
                    // points gets a null timebase.
                    diagnosticReflex.Timebase = FindTimeBase(diagnosticReflex);

                    reflexes.Add(diagnosticReflex);
                }
            }
            catch (Exception e)
            {
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                reflexes.Clear();
            }
            return reflexes;
        }

        /// <summary>
        /// Returns one DecayTympanometry per decay reflex test, tagged with the given ear and
        /// holding the curve, one trace and a timebase. The list is empty when there are no reflex
        /// tests or any step throws.
        /// </summary>
        public static IEnumerable<DecayTympanometry> ExtractDecayReflexes(AcousticImpedanceCompleteMeasurement noahSession, Ear ear)
        {
            var decayTympanometries = new List<DecayTympanometry>();

            if (noahSession?.ReflexTest == null)
                return decayTympanometries;
            try
            {
                foreach (var test in noahSession.ReflexTest.Where(x => x.ImpedanceMeasurementCondition.TestType.Equals(ReflexTestType_Type.Decay)))
                {
                    var decay = new DecayTympanometry
                    {
                        ProbeTone = ImpedanceDataConverter.ProbeToneMap
                            .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.ProbeFrequency))
                            .Select(tuple => tuple.Item2)
                            .FirstOrDefault(),
                        Activator = Equals(test.ImpedanceMeasurementCondition.SignalType, SignalType_Type.PureTone)
                            ? ImpedanceDataConverter.StimulusStringMap
                                .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.Frequency))
                                .Select(tuple => tuple.Item2)
                                .FirstOrDefault()
                            : ImpedanceDataConverter.StimulusMap
                                .Where(tuple => Equals(tuple.Item1, test.ImpedanceMeasurementCondition.SignalType))
                                .Select(tuple => tuple.Item2)
                                .FirstOrDefault(),
                        StimulusEarStatus = ImpedanceDataConverter.SignalOutputTypeMap
                            .Where(tuple => Equals(tuple.Item2, test.ImpedanceMeasurementCondition.SignalOutput))
                            .Select(tuple => tuple.Item1)
                            .FirstOrDefault(),
                        Ear = ear
                    };

                    if (ParseUtil.TryParseInt(test.ImpedanceMeasurementCondition.Pressure, out var testPressure))
                    {
                        decay.Pressure = new Pressure(testPressure);
                    }

                    foreach (var point in test.ReflexCurve.ReflexPoint)
                    {
                        // Points are read only when the curve has a compliance unit, because the
                        // conversion needs its two unit arguments; without one, the decay keeps no
                        // points.
                        if (test.ReflexCurve.ComplianceUnit != null)
                        {
                            // Time is multiplied by 1000 before it is stored, so a time of 0.25
                            // gives X = 250.
                            var xValue = Convert.ToDouble(point.Time) * 1000;
                            double? compliance = CreateComplianceValue(point.Compliance, test.ReflexCurve.ComplianceUnit.ArgumentUnit1, test.ReflexCurve.ComplianceUnit.ArgumentUnit2);
                            if (compliance != null)
                            {
                                var xy = new XyPair(xValue, (double)compliance);
                                decay.Add(xy);
                            }
                        }
                    }

                    // The result starts as Yes, and only the text "1" changes it, to NotTested;
                    // "0", null and every other text leave Yes.
                    var testResultReflex = ReflexTestResults.Yes;
                    if (Equals(test.ResultOfReflexTest, "0"))
                    {
                        testResultReflex = ReflexTestResults.Yes;
                    }
                    else
                    {
                        if (Equals(test.ResultOfReflexTest, "1"))
                        {
                            testResultReflex = ReflexTestResults.NotTested;
                        }
                    }

                    // The signal level is cast to int for the Decibel, and amplitude is taken from
                    // the points already added.
                    var trace = new Trace(new Decibel((int)test.ImpedanceMeasurementCondition.SignalLevel), 0)
                    {
                        ReflexResult = testResultReflex,
                        Amplitude = FindAmplitude(decay)
                    };

                    decay.Add(trace);
                    // The timebase is chosen from the largest X, which here is the time multiplied
                    // by 1000.
                    decay.Timebase = FindTimeBase(decay);

                    decayTympanometries.Add(decay);
                }
            }
            catch (Exception e)
            {
                // Any failure, such as a null curve, empties the whole list.
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                decayTympanometries.Clear();
            }

            return decayTympanometries;
        }

        /// <summary>
        /// Builds a single EtfIntactTympanometry from the intact eardrum test: baseline, probe
        /// tone, start pressure, canal volume, and one DiagnosticLine per compliance curve with its
        /// own peak. Returns null when the session has no such test or any step throws.
        /// </summary>
        public static EtfIntactTympanometry ExtractEtfIntact(AcousticImpedanceCompleteMeasurement noahSession)
        {
            EtfIntactTympanometry etf = null;

            if (noahSession?.EustachianTubeFunctionIntactEarDrumTest == null)
                return null;
            try
            {
                var noahTest = noahSession.EustachianTubeFunctionIntactEarDrumTest;

                // RecordMode 0 gives baseline On and other values give Off; the value goes both to
                // the constructor and to BaselineStatus.
                var baseline = ((int)noahTest.MeasurementCondition.RecordMode == 0) ? OnOff.On : OnOff.Off;

                etf = new EtfIntactTympanometry(baseline)
                {
                    BaselineStatus = baseline,
                    ProbeTone = ImpedanceDataConverter.ProbeToneMap
                        .Where(tuple => Equals(tuple.Item1, noahTest.MeasurementCondition.ProbeFrequency))
                        .Select(tuple => tuple.Item2)
                        .FirstOrDefault()
                };

                // StartPressure comes from the first entry of the Pressure array when it parses as
                // an integer. An empty array throws, and the method then returns null through the
                // catch.
                if (noahTest.Pressure != null && ParseUtil.TryParseInt(noahTest.Pressure[0], out var noahStartPressure))
                {
                    etf.StartPressure = new Pressure(noahStartPressure);
                }

                if (noahTest.Pressure != null && ParseUtil.TryParseInt(noahTest.Pressure[0], out noahStartPressure))
                {
                    etf.StartPressure = new Pressure(noahStartPressure);
                }

                // Canal volume goes through SuiteToNoahImpedanceHelper.GetCompliance rather than
                // the two-argument conversion used elsewhere, and a null result leaves
                // EarCanalVolumeOrC1 unchanged.
                var canalVolume = noahTest.CanalVolume != null ? SuiteToNoahImpedanceHelper.GetCompliance(noahTest.CanalVolume.ComplianceValue) : null;
                if (canalVolume != null)
                    etf.EarCanalVolumeOrC1 = (double)canalVolume;

                // Each compliance curve becomes one line, and curves with no usable points still
                // add an empty line.
                foreach (var compliance in noahTest.ComplianceCurve)
                {
                    var line = new DiagnosticLine();
                    foreach (var point in compliance.CompliancePoint)
                    {
                        var complianceValue = SuiteToNoahImpedanceHelper.GetCompliance(point.Compliance);
                        if (complianceValue != null)
                        {
                            // A point is kept only if it has both a compliance value and an
                            // integer pressure.
                            if (ParseUtil.TryParseInt(point.Pressure, out var pressure))
                            {
                                line.Add(new XyPair(pressure, (double)complianceValue));
                            }
                        }
                    }

                    // The peak is the first point with the largest Y, because only a strictly
                    // greater Y replaces it. Y values 0.4 at -50, 0.6 at 10 and 0.6 at 30 give a
                    // peak of 0.6 at pressure 10; an empty line gets no peak.
                    if (line.XyPairs.Any())
                    {
                        var xyPairs = line.XyPairs.ToList();

                        var maxPoint = xyPairs[0];
                        for (var i = 1; i < xyPairs.Count; i++)
                        {
                            if (xyPairs[i].Y > maxPoint.Y)
                                maxPoint = xyPairs[i];
                        }

                        line.PeakCompliance = maxPoint.Y;
                        line.PeakPressure = new Pressure((int)maxPoint.X);
                    }

                    // Sweep direction follows the same rule as for tympanograms: a first X above
                    // 0, or no points, means PositiveToNegative.
                    var firstPoint = line.XyPairs.FirstOrDefault();
                    line.SweepDirection = firstPoint == null || firstPoint.X > 0 ? SweepDirection.PositiveToNegative : SweepDirection.NegativeToPositive;

                    line.AdmittanceStatus = Enumeration<AdmittanceStatus>.DefaultValue;

                    // The axis range is overwritten for every curve, so with several curves the
                    // range of the last one is what remains.
                    var yAxisScale = FindYAxisScale(line.XyPairs, etf.ProbeTone, etf.BaselineStatus);
                    etf.YAxisMinimum = yAxisScale.MinimumValue;
                    etf.YAxisMaximum = yAxisScale.MaximumValue;

                    etf.Add(line);
                }

                return etf;
            }
            catch (Exception e)
            {
                // The partly built object is dropped, and the method falls through to return null.
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));

            }

            return null;
        }

        /// <summary>
        /// Builds an EtfPerforatedTympanometry from the perforated eardrum test: up to three
        /// open/close pressure pairs, a pressure-over-time curve, a timebase, and a fixed Y range
        /// chosen from the curve's maximum. Returns null when the session lacks the test or any
        /// step throws.
        /// </summary>
        public static EtfPerforatedTympanometry ExtractEtfPerforated(AcousticImpedanceCompleteMeasurement noahSession)
        {
            // The object is created before the null check, but that check returns null, not this
            // empty object.
            var etf = new EtfPerforatedTympanometry();

            if (noahSession?.EustachianTubeFunctionPerforatedEarDrumTest == null)
                return null;
            try
            {
                var noahTest = noahSession.EustachianTubeFunctionPerforatedEarDrumTest;

                // Indices 0, 1 and 2 fill the three pairs, and a missing or unparsable entry
                // leaves that pressure null.
                GetOpenClose(noahTest, 0, out var openPressure1, out var closePressure1);
                etf.OpenPressure1 = openPressure1;
                etf.ClosePressure1 = closePressure1;

                GetOpenClose(noahTest, 1, out var openPressure2, out var closePressure2);
                etf.OpenPressure2 = openPressure2;
                etf.ClosePressure2 = closePressure2;

                GetOpenClose(noahTest, 2, out var openPressure3, out var closePressure3);
                etf.OpenPressure3 = openPressure3;
                etf.ClosePressure3 = closePressure3;

                // Here X is time and Y is pressure; points whose pressure doesn't parse as an
                // integer are skipped.
                foreach (var point in noahTest.PressurePoint)
                {
                    var time = (double)point.Time;
                    if (ParseUtil.TryParseInt(point.Pressure, out var pressure))
                    {
                        etf.Add(new XyPair(time, pressure));
                    }
                }

                // TimeBase is converted to int and then multiplied by 1000 for the Millisecond
                // value.
                etf.Timebase = new Millisecond((int)noahTest.TimeBase * 1000);

                // With no points the maximum defaults to 50. A maximum below 10 selects -600 to 0
                // and any other maximum selects 0 to 400, so a curve peaking at -20 gets -600 to 0
                // and an empty curve gets 0 to 400.
                var maximum = etf.XyPairs.Any() ? etf.XyPairs.Max(x => x.Y) : 50;
                var yAxisScale = maximum < 10 ? new ScaleRange(-600, 0) : new ScaleRange(0, 400);
                etf.YAxisMinimum = yAxisScale.Minimum;
                etf.YAxisMaximum = yAxisScale.Maximum;

            }
            catch (Exception e)
            {
                Logger.Warn(e, string.Format("{0} failed; skipping", MethodBase.GetCurrentMethod()));
                etf = null;
            }

            return etf;
        }

        /// <summary>
        /// Reads the open and close pressures at one index. Each out value stays null unless its
        /// array exists, has an entry at that index, and the entry parses as an integer. The two
        /// arrays are checked separately, so one pressure can be set without the other.
        /// </summary>
        private static void GetOpenClose(EustachianTubeFunctionPerforatedEarDrumTest noahTest, int index, out Pressure openPressure, out Pressure closePressure)
        {
            openPressure = null;
            closePressure = null;

            if (noahTest.OpenPoint != null && noahTest.OpenPoint.Length > index)
            {
                if (ParseUtil.TryParseInt(noahTest.OpenPoint[index], out var pressure))
                {
                    openPressure = new Pressure(pressure);
                }
            }

            if (noahTest.ClosePoint != null && noahTest.ClosePoint.Length > index)
            {
                if (ParseUtil.TryParseInt(noahTest.ClosePoint[index], out var pressure))
                {
                    closePressure = new Pressure(pressure);
                }
            }
        }

        /// <summary>
        /// Compares the largest X against 15, 30, 45 and 60 in turn and keeps the first scale whose
        /// limit is not exceeded; a largest X of 22 selects B30. Returns null for a reflex without
        /// points.
        /// </summary>
        private static Millisecond FindTimeBase(ReflexTympanometry reflex)
        {
            if (!reflex.XyPairs.Any())
                return null;

            var xMax = reflex.XyPairs.Max(x => x.X);

            var scale = ReflexTimeBaseScale.B15;
            if (xMax <= 15)
            {
                scale = ReflexTimeBaseScale.B15;
            }
            else if (xMax <= 30)
            {
                scale = ReflexTimeBaseScale.B30;
            }
            else if (xMax <= 45)
            {
                scale = ReflexTimeBaseScale.B45;
            }
            else if (xMax <= 60)
            {
                scale = ReflexTimeBaseScale.B60;
            }

            // The result is the chosen scale's Value times 1000.
            return new Millisecond(scale.Value * 1000);
        }

        /// <summary>
        /// Finds the Pressure Rate instance that best matches the specified sweep speed.
        /// </summary>
        /// <param name="sweepSpeed">Value as string from NOAH data file</param>
        private static PressureRate FindPressureRate(string sweepSpeed)
        {
            // A rate matches when its Value lies within 0.1 of the parsed speed, and the first
            // match in enumeration order wins. For example, a speed of 100.05 would match a rate
            // whose Value is 100, if such a rate exists.
            if (ParseUtil.TryParseDouble(sweepSpeed, out var doubleSweepSpeed))
            {
                foreach (var rate in Enumeration<PressureRate>.Values)
                {
                    if (Math.Abs(rate.Value - doubleSweepSpeed) < .1)
                    {
                        return rate;
                    }
                }
            }

            // Unparsable text, or a speed with no match, gives the default rate.
            return Enumeration<PressureRate>.DefaultValue;
        }

        /// <summary>
        /// Returns true only when the text equals some PressureRate's string form exactly; the
        /// numeric parse just rejects non-numeric text first. Text formatted differently from the
        /// rate's string returns false even when the numbers agree.
        /// </summary>
        private static bool IsPressureRateInRange(string sweepSpeed)
        {
            if (ParseUtil.TryParseDouble(sweepSpeed, out var doubleSweepSpeed))
            {
                foreach (var rate in Enumeration<PressureRate>.Values)
                {
                    if (rate.ToString().Equals(sweepSpeed))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Converts a two-part compliance value to one number by dividing each integer argument by
        /// its unit's divider and taking the length of the resulting pair, sqrt(val1² + val2²).
        /// Returns null only when the value or either argument text is missing.
        /// </summary>
        private static double? CreateComplianceValueByModuleId(ComplianceValue_Type value, Unit_Type unit1, Unit_Type unit2, bool checkIfFromIxtadorSuite, bool needToKeepNegativeSign = false)
        {
            if (value?.ArgumentCompliance1 == null || value.ArgumentCompliance2 == null)
                return null; // Malformed Compliance Value

            double val1 = 0;
            // An argument that doesn't parse as an integer contributes 0 rather than failing the
            // whole value.
            if (value.ArgumentCompliance1 != null && ParseUtil.TryParseInt(value.ArgumentCompliance1, out var argument1))
            {
                var divider1 = SuiteToNoahImpedanceHelper.ComplianceUnitEnumToDivider(unit1);
                // When the caller flags the data as produced by the suite and the unit is
                // DekaPascal, the divider becomes 100 instead of the helper's value.
                if (checkIfFromIxtadorSuite && unit1.Equals(Unit_Type.DekaPascal))
                {
                    divider1 = 100;
                }

                val1 = argument1 / (double)divider1;
            }

            double val2 = 0;
            if (value.ArgumentCompliance2 != null && ParseUtil.TryParseInt(value.ArgumentCompliance2, out var argument2))
            {
                var divider2 = SuiteToNoahImpedanceHelper.ComplianceUnitEnumToDivider(unit2);
                if (checkIfFromIxtadorSuite && unit2.Equals(Unit_Type.DekaPascal))
                {
                    divider2 = 100;
                }

                val2 = argument2 / (double)divider2;
            }

            // The magnitude is made negative only when the caller asks to keep the sign and at
            // least one component is negative; otherwise the result is never negative.
            var sign = 1;
            if (val1 < 0 || val2 < 0)
            {
                if (needToKeepNegativeSign)
                {
                    sign = -1;
                }
            }

            // Example with divider 100: arguments 30 and 40 give 0.3 and 0.4, so the result is
            // sqrt(0.09 + 0.16) = 0.5. With -30 and the sign flag set the result is -0.5, and
            // without the flag it is 0.5.
            return Math.Sqrt(Math.Pow(val1, 2) + Math.Pow(val2, 2)) * sign;
        }

        /// <summary>
        /// The same conversion with the helper's dividers and no sign, so results are non-negative
        /// or null.
        /// </summary>
        private static double? CreateComplianceValue(ComplianceValue_Type value, Unit_Type unit1, Unit_Type unit2)
        {
            return CreateComplianceValueByModuleId(value, unit1, unit2, false);
        }

        /// <summary>
        /// Unlike compliance, the two gradient arguments share one unit divider and are added
        /// rather than combined as a vector length; with a divider of 10, arguments 12 and 3 give
        /// 1.5. Returns null when either argument text is missing, and unparsable arguments count
        /// as 0.
        /// </summary>
        private static double? CreateGradientValue(ComplianceValue_Type value, Unit_Type type)
        {
            if (value?.ArgumentCompliance1 == null || value.ArgumentCompliance2 == null)
                return null; // Malformed Compliance Value

            double val1 = 0;
            if (value.ArgumentCompliance1 != null && ParseUtil.TryParseInt(value.ArgumentCompliance1, out var argument1))
            {
                val1 = argument1 / (double)SuiteToNoahImpedanceHelper.ComplianceUnitEnumToDivider(type);
            }

            double val2 = 0;
            if (ParseUtil.TryParseInt(value.ArgumentCompliance2, out var argument2))
            {
                val2 = argument2 / (double)SuiteToNoahImpedanceHelper.ComplianceUnitEnumToDivider(type);
            }

            return val1 + val2;
        }

        /// <summary>
        /// Reports the extreme Y in the reflex's overall direction: the largest Y for a positive
        /// reflex, the smallest for a negative one, and 0 when there are no points. Y values 0.1,
        /// -0.3 and 0.05 sum to -0.15, so the amplitude is -0.3.
        /// </summary>
        private static double FindAmplitude(ReflexTympanometry reflex)
        {
            if (!reflex.XyPairs.Any())
                return 0;

            if (!IsPositiveReflex(reflex))
            {
                return reflex.XyPairs
                    .OrderBy(xy => xy.Y)
                    .First().Y;
            }

            return reflex.XyPairs
                .OrderByDescending(xy => xy.Y)
                .First().Y;
        }

        /// <summary>
        /// A reflex counts as positive when its Y values sum to zero or more, so an all-zero curve
        /// is positive.
        /// </summary>
        private static bool IsPositiveReflex(ReflexTympanometry reflex)
        {
            return reflex.XyPairs.Sum(xy => xy.Y) >= 0;
        }

        /// <summary>
        /// Returns if the specified Noah session data should be interpreted as a screening impedance.
        /// </summary>
        /// <remarks>
        /// NOAH stores the data from a screening impedance (2 Reflex Tones) in the
        /// tympanogram section of the /data.xml file. One ReflexData is stored
        /// with a MeasurementCondition.ProbeTone of 226, and one is stored under
        /// a MeasurementCondition.ProbeTone of 1000
        /// </remarks>
        /// <param name="noahSession">NOAH data from the AcousticImpedanceCompleteMeasurement_Type</param>
        /// <param name="probeTone">String containing probe tone frequency, like "1000" or "226"</param>
        private static bool HasScreeningReflexes(AcousticImpedanceCompleteMeasurement noahSession, string probeTone)
        {
            // Returns true as soon as one reflex test at this exact probe frequency text is
            // fixed-level and has a missing curve or fewer than two points. ExtractTympanogram
            // uses the answer to pick the screening path for that frequency.
            if (noahSession?.ReflexTest == null)
                return false;
            var reflexTestTypes = noahSession.ReflexTest.ToList();

            foreach (var reflexTest in reflexTestTypes)
            {
                if (Equals(reflexTest.ImpedanceMeasurementCondition.ProbeFrequency, probeTone))
                {
                    if (reflexTest.ReflexCurve?.ReflexPoint == null || reflexTest.ReflexCurve.ReflexPoint.Length < 2)
                    {
                        if (reflexTest.ImpedanceMeasurementCondition.TestType.Equals(ReflexTestType_Type.FixedLevel))
                        {
                            return true; // ScreeningReflex
                        }
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// Derives the Y axis for a set of points. With no points, the default scale for the probe
        /// tone and baseline is used; otherwise the minimum and maximum Y are adjusted toward
        /// multiples of 0.5 and passed to YAxisScale.FindAxisScale, which picks the final scale.
        /// </summary>
        private static YAxisScale FindYAxisScale(IEnumerable<XyPair> xyPairs, ProbeTone probeTone, OnOff baseline)
        {
            var scale = YAxisScale.GetDefault(probeTone, baseline);
            var minValue = scale.MinimumValue;
            var maxValue = scale.MaximumValue;

            // Copied to a list so the incoming sequence is enumerated once before Any, Min and Max
            // run on it.
            var xyPairsList = new List<XyPair>(xyPairs);
            if (xyPairsList.Any())
            {
                // find the minimum value and round to nearest lower 0.5
                minValue = Math.Round(xyPairsList.Min(point => point.Y) * 2, 2) / 2.0;
                var mod = minValue % .5;
                if (mod >= .01)
                    minValue -= .5 - mod;

                // find the maximum value and round to nearest higher 0.5
                maxValue = Math.Round(xyPairsList.Max(point => point.Y) * 2, 2) / 2.0;
                // Maximum example: 1.37 doubles to 2.74 and halves back to 1.37, leaving a
                // remainder of 0.37, so it is raised by 0.13 to 1.5. A maximum of 2.0 has no
                // remainder and stays 2.0.
                mod = maxValue % .5;
                if (mod >= .01)
                    maxValue += .5 - mod;
            }

            return YAxisScale.FindAxisScale(minValue, maxValue, probeTone, baseline);
        }
    }
}
