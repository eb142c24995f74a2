/*
 * Converts tympanometry, acoustic reflex, reflex decay and Eustachian tube function results from
 * the suite's domain model into the export schema's _Type objects. The tympanogram methods take
 * diagnostic or screening lists and stop at a count limit. For each test they build a compliance
 * curve, canal volume, maximum compliance, gradient, pressure and result, then attach measurement
 * conditions from a private builder that matches the test kind. The reflex methods pair a
 * condition builder with a curve from SuiteToNoahImpedanceHelper and a result string that is
 * "1"/"0" or a decay percentage. The ETF methods build either one curve per line, or a thinned
 * pressure-over-time series with open and close markers inserted in time order.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using NLog;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain;

namespace ValbeLia.IxtadorSuite.Noah.Impedance 
{
    /// <summary>
    /// A stateless static converter: every public method builds new output objects from its
    /// argument, and the only static field is the logger.
    /// </summary>
    internal static class SuiteToNoahImpedance
    {
        /// <summary>
        /// NLog names this logger after the containing class.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        #region Tympanogram

        //Tested
        public static List<TympanogramTest_Type> TympanogramTests(List<DiagnosticTympanometry> suiteTests)
        {
            // An empty list yields null rather than an empty list, so callers must handle null. A
            // null list throws when Count is read.
            if(suiteTests.Count < 1)
                return null;

            var noahTests = new List<TympanogramTest_Type>();
            var cnt = 0;
            // cnt is compared before it is incremented, so only the first MaxTympanogramTests
            // entries are considered. For example, with a limit of N the loop breaks when cnt
            // reaches N on entry N+1.
            foreach (DiagnosticTympanometry suiteTest in suiteTests)
            {
                // Noah support max 3 TymPhases
                if (cnt++ >= SuiteToNoahImpedanceHelper.MaxTympanogramTests)
                    break;
                // These checks use break, not continue. The first TympStar, Norrinix or Allegro
                // test not recorded as admittance (Y) ends the loop, and no later tests are
                // exported.
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStar) && !Equals(suiteTest.AdmittanceStatus, AdmittanceStatus.Y))
                    break;
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.Norrinix) && !Equals(suiteTest.AdmittanceStatus, AdmittanceStatus.Y))
                    break;
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.Allegro) && !Equals(suiteTest.AdmittanceStatus, AdmittanceStatus.Y))
                    break;

                var noahTest = new TympanogramTest_Type();
                // Only the first line of each test is converted. A test with no lines makes First
                // throw InvalidOperationException.
                var line = suiteTest.Lines.First();
                // isTsp is true for both TympStarPro and TympStarPro2. It selects the admittance
                // branch for the curve, and below it switches the units to cubic centimetres and
                // then Mmho.
                var isTsp = Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro) || Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro2);
                // Only the TympStar branch reads these copies; the other branches build their
                // curves from line itself.
                var xYPairs = new ObservableCollection<XyPair>(line.XyPairs.Select(xyPair => new XyPair(xyPair)));
                // This flag is handed to ConfigureTspLineAdmittance in the TympStarPro branch and
                // is not changed inside the loop.
                var ignoreMaxComplianceAddition = true;
                // A missing or NaN PeakCompliance starts the maximum at 0.0. The device branches
                // below may add to it or replace it.
                var maxCompliance = line.PeakCompliance.HasValue && !double.IsNaN(line.PeakCompliance.Value) ? Convert.ToDouble(line.PeakCompliance) : 0.0;

                // ComplianceCurve (type=ComplianceCurve_Type) ignore errors, error may u48 be sent with a MeasurementCondition
                //     individual curve points of ComplianceCurve_Type are type=ComplianceCurvePair_Type
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStar))
                {
                    // With the original baseline on, the canal volume (or C1) is added back to
                    // every curve point. The pairs are copies, so the line's own data is not
                    // shifted.
                    var origCompEcvOrC1 = Equals(suiteTest.OrigBaselineStatus, OnOff.On) ? suiteTest.EarCanalVolumeOrC1 : 0.0;
                    foreach (var xyPair in xYPairs)
                        xyPair.Y += origCompEcvOrC1;
                    // This is read after the shift, so with baseline on it already includes the
                    // canal volume. Example: ECV 1.2 and a raw first Y of -0.1 give 1.1, so a peak
                    // of 0.6 becomes 0.6 + 1.1 = 1.7.
                    var firstYValue = xYPairs.First().Y;
                    if (Equals(suiteTest.OrigBaselineStatus, OnOff.On))
                        maxCompliance += Math.Abs(firstYValue);
                    // The TympStar curve uses the shifted copies, the adjusted maximum, the line's
                    // pressure rate and sweep direction, and the probe tone.
                    noahTest.ComplianceCurve = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                        xYPairs, maxCompliance, line.PressureRate, line.SweepDirection,
                        false, suiteTest.OriginatingDevice, suiteTest.ProbeTone);
                }
                else if (isTsp)
                {
                    // The admittance line is always configured for admittance Y with baseline off,
                    // whatever the test's own baseline status is.
                    var lineAdmittance = ImmittanceCalculator.ConfigureTspLineAdmittance(
                        line, AdmittanceStatus.Y, OnOff.Off, suiteTest.Ear, ignoreMaxComplianceAddition);
                    noahTest.ComplianceCurve = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                        lineAdmittance, false, suiteTest.OriginatingDevice, true);
                    // Only a peak recorded for admittance Y switches the maximum to the calculated
                    // immittance value.
                    var peak = line.Peaks.FirstOrDefault(x => Equals(x.Admittance, AdmittanceStatus.Y));
                    // This repeats the rule used before the branch, so the fallback is the raw
                    // peak, or 0.0 when it is missing or NaN.
                    maxCompliance = line.PeakCompliance.HasValue && !double.IsNaN(line.PeakCompliance.Value)
                        ? Convert.ToDouble(line.PeakCompliance) : 0.0;
                    if (peak != null)
                    {
                        // The calculator gets new collections over the admittance pairs and the
                        // line's peaks, plus a positive-tail baseline. Its result replaces the raw
                        // peak as the maximum compliance.
                        var xyPairsAdmittance = new ObservableCollection<XyPair>(lineAdmittance.XyPairs);
                        var peaks = new ObservableCollection<TympanometryPeak>(line.Peaks);
                        maxCompliance = ImmittanceCalculator.GetImmittance(
                            xyPairsAdmittance, peaks, AdmittanceStatus.Y, OnOff.Off,
                            suiteTest.ProbeTone, BaselineConfiguration.PositiveTail);
                    }
                }
                else
                {
                    // All other devices pass the raw line, and their maximum stays the raw peak
                    // read above.
                    noahTest.ComplianceCurve = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                        line, false, suiteTest.OriginatingDevice, true);
                }

                // CanalVolume & MaximumCompliance (type=Compliance_Type)
                var complianceUnit = suiteTest.Unit;
                // complianceUnit is reused. It is set to cubic centimetres here for CanalVolume
                // and reassigned to Mmho before MaximumCompliance is built, so both assignments
                // must stay on either side of the CanalVolume step.
                if (isTsp) complianceUnit = Unit.CubicCentimeter;
                // The label depends on device, probe tone, baseline and admittance status. Only
                // the exact label "C1" triggers the conversion below.
                string complianceLabel = Tympanometry.GetEarCanalVolumeOrC1Label(suiteTest.OriginatingDevice, suiteTest.ProbeTone,
                    suiteTest.BaselineStatus, suiteTest.AdmittanceStatus);
                double complianceToRecord = suiteTest.EarCanalVolumeOrC1;
                if (complianceLabel == "C1")
                {
                    // With a C1 label, the stored value goes through CalculateEcvValue. A null
                    // result keeps the stored value unchanged.
                    double? calculatedC1 = Tympanometry.CalculateEcvValue(suiteTest.ProbeTone, suiteTest.EarCanalVolumeOrC1);
                    if (calculatedC1 != null) complianceToRecord = (double)calculatedC1;
                }
                noahTest.CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(
                    complianceToRecord, SuiteToNoahImpedanceHelper.ToUnitType(complianceUnit), 0.0);

                if (isTsp) complianceUnit = Unit.Mmho;
                // For Norrinix, a missing or NaN peak is written as 0.0 in MilliMho, whatever the
                // test's unit is.
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.Norrinix))
                {
                    if (line.PeakCompliance.HasValue && !double.IsNaN(line.PeakCompliance.Value))
                    {
                        var compliance = line.PeakCompliance.GetValueOrDefault();
                        var value = line.XyPairs.First().Y;
                        // For Norrinix the maximum compliance is the peak plus the absolute first
                        // Y of the raw line. For example, 0.5 + |0.9| = 1.4. The PeakCompliance
                        // value read just above is not used.
                        compliance = maxCompliance + Math.Abs(value);
                        noahTest.MaximumCompliance = SuiteToNoahImpedanceHelper.CreateCompliance(
                            compliance, SuiteToNoahImpedanceHelper.ToUnitType(complianceUnit), 0.0);
                    }
                    else
                        noahTest.MaximumCompliance = SuiteToNoahImpedanceHelper.CreateCompliance(
                            0.0, Unit_Type.MilliMho, 0.0);
                }
                else if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStar)
                         || Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro)
                         || Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro2)
                         || Equals(suiteTest.OriginatingDevice, TympanometerTypes.Allegro))
                {
                    // NaN is written as 0. Devices not named here and not Norrinix get no
                    // MaximumCompliance.
                    noahTest.MaximumCompliance = SuiteToNoahImpedanceHelper.CreateCompliance(
                        !double.IsNaN(maxCompliance) ? maxCompliance : 0.0,
                        SuiteToNoahImpedanceHelper.ToUnitType(complianceUnit), 0.0);
                }

                // Gradient; Always 'null' except for Admittance 226 Hz, then it is optional
                if (line.Gradient.HasValue && suiteTest.ProbeTone.Equals(ProbeTone.Hz226) && Equals(suiteTest.AdmittanceStatus, AdmittanceStatus.Y))
                {
                    // CalculateGradient will ensure always ok values, except if 'null' then do not report as below
                    if (suiteTest.GradientStatus != null && suiteTest.GradientStatus.Equals(GradientStatus.RatioMl)
                        && !double.IsNaN(line.VolumeGradient) && !Equals(line.VolumeGradient, double.MaxValue))
                        noahTest.Gradient = new Gradient_Type
                            {
                                GradientValue = SuiteToNoahImpedanceHelper.CreateGradientValue(
                                    line.VolumeGradient, suiteTest.GradientStatus, 0.0),
                                GradientUnit = Unit_Type.MilliMho
                            };
                    // Each GradientStatus picks one kind. RatioMl writes the volume gradient in
                    // MilliMho, and TympWithDaPa writes the pressure gradient in DekaPascal. A NaN
                    // or double.MaxValue gradient leaves Gradient unset.
                    if (suiteTest.GradientStatus != null && suiteTest.GradientStatus.Equals(GradientStatus.TympWithDaPa)
                        && !double.IsNaN(line.PressureGradient) && !Equals(line.PressureGradient, double.MaxValue))
                        noahTest.Gradient = new Gradient_Type
                            {
                                GradientValue = SuiteToNoahImpedanceHelper.CreateGradientValue(
                                    line.PressureGradient, suiteTest.GradientStatus, 0.0),
                                GradientUnit = Unit_Type.DekaPascal
                            };
                }

                // Pressure
                if (line.PeakPressure != null && !Equals(line.PeakPressure.Value, int.MinValue))
                    noahTest.Pressure = line.PeakPressure.ToString();
                else
                    noahTest.Pressure = "0";
                
                // Result; 
                if (Enum.TryParse(string.Concat(line.TympanogramTypeY, line.TympanogramSubTypeY), true, out TympanogramResult_Type noahResult))
                {
                    // The type and subtype are joined and parsed ignoring case; for example "A"
                    // and "d" would give "Ad". When parsing fails, Result and ResultSpecified keep
                    // the values the new object was created with.
                    noahTest.Result = noahResult;
                    // The flag is set only together with a successfully parsed Result.
                    noahTest.ResultSpecified = true;
                }

                // MeasurementCondition
                noahTest.MeasurementCondition = CreateTympanogramMeasurementConditions(suiteTest);

                // Tests that pass every check are added in input order.
                noahTests.Add(noahTest);
            }
            // If the very first test meets a break condition, the returned list is empty rather
            // than null.
            return noahTests;
        }

        public static List<TympanogramTest_Type> TympanogramTests(List<ScreeningTympanometry> suiteTests)
        {
            if (suiteTests.Count < 1)
                return null;

            var noahTests = new List<TympanogramTest_Type>();
            var cnt = 0;
            // Unlike the diagnostic overload, no device or admittance check ends this loop; only
            // the count limit does.
            foreach (ScreeningTympanometry suiteTest in suiteTests)
            {
                // Noah support max 3 TymPhases
                if (cnt++ >= SuiteToNoahImpedanceHelper.MaxTympanogramTests)
                    break;

                var noahTest = new TympanogramTest_Type();
                // Only the first line is used, and it must exist or First throws.
                var line = suiteTest.Lines.First();
                // This is true only for TympStarPro with baseline on. It is passed in the argument
                // position where the diagnostic overload passes false.
                bool isPbcOn = Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro)
                    && Equals(suiteTest.BaselineStatus, OnOff.On);

                // ComplianceCurve (type=ComplianceCurve_Type) ignore errors, error may u48 be sent with a MeasurementCondition
                //     individual curve points of ComplianceCurve_Type are type=ComplianceCurvePair_Type
                noahTest.ComplianceCurve = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                    line, isPbcOn, suiteTest.OriginatingDevice, true);

                // CanalVolume & MaximumCompliance (type=Compliance_Type)
                var complianceUnit = Equals(suiteTest.ProbeTone, ProbeTone.Hz1000) ? Unit.Mmho : Unit.Ml;
                // The default unit is Mmho for a 1000 Hz probe and Ml otherwise. TympStarPro
                // overrides it with cubic centimetres for CanalVolume and then with Mmho for
                // MaximumCompliance.
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro))
                    complianceUnit = Unit.CubicCentimeter;
                // Admittance Y is passed as a constant here instead of being read from the test.
                string complianceLabel = Tympanometry.GetEarCanalVolumeOrC1Label(suiteTest.OriginatingDevice, suiteTest.ProbeTone,
                    suiteTest.BaselineStatus, AdmittanceStatus.Y);
                double complianceToRecord = suiteTest.EarCanalVolumeOrC1;
                if (complianceLabel == "C1")
                {
                    double? calculatedC1 = Tympanometry.CalculateEcvValue(suiteTest.ProbeTone, suiteTest.EarCanalVolumeOrC1);
                    if (calculatedC1 != null) complianceToRecord = (double)calculatedC1;
                }
                noahTest.CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(
                    complianceToRecord, SuiteToNoahImpedanceHelper.ToUnitType(complianceUnit), 0.0);
                if (Equals(suiteTest.OriginatingDevice, TympanometerTypes.TympStarPro))
                    complianceUnit = Unit.Mmho;
                // MaximumCompliance is the raw peak, or 0.0 when it is missing or NaN. None of the
                // canal-volume additions made for diagnostic tests apply.
                var peak = line.PeakCompliance.HasValue && !double.IsNaN(line.PeakCompliance.Value)
                    ? Convert.ToDouble(line.PeakCompliance) : 0.0;
                noahTest.MaximumCompliance = SuiteToNoahImpedanceHelper.CreateCompliance(
                    peak, SuiteToNoahImpedanceHelper.ToUnitType(complianceUnit), 0.0);

                // Gradient; Always 'null' except for Admittance 226 Hz, then it is optional
                if (line.Gradient.HasValue && suiteTest.ProbeTone.Equals(ProbeTone.Hz226))
                {
                    // CalculateGradient will ensure always ok values, except if 'null' then do not report as below
                    if (suiteTest.GradientStatus != null && suiteTest.GradientStatus.Equals(GradientStatus.RatioMl)
                        && !double.IsNaN(line.VolumeGradient) && !Equals(line.VolumeGradient, double.MaxValue))
                        noahTest.Gradient = new Gradient_Type
                            {
                                GradientValue = SuiteToNoahImpedanceHelper.CreateGradientValue(
                                    line.VolumeGradient, suiteTest.GradientStatus, 0.0),
                                GradientUnit = Unit_Type.MilliMho
                            };
                    // Unlike the diagnostic overload, a gradient is written for any 226 Hz
                    // screening test that has one, with no admittance check. The same NaN and
                    // double.MaxValue exclusions still apply.
                    if (suiteTest.GradientStatus != null && suiteTest.GradientStatus.Equals(GradientStatus.TympWithDaPa)
                        && !double.IsNaN(line.PressureGradient) && !Equals(line.PressureGradient, double.MaxValue))
                        noahTest.Gradient = new Gradient_Type
                            {
                                GradientValue = SuiteToNoahImpedanceHelper.CreateGradientValue(
                                    line.PressureGradient, suiteTest.GradientStatus, 0.0),
                                GradientUnit = Unit_Type.DekaPascal
                            };
                }

                // Pressure
                if (line.PeakPressure != null && !Equals(line.PeakPressure.Value, int.MinValue))
                    noahTest.Pressure = line.PeakPressure.ToString();
                else
                    noahTest.Pressure = "0";

                // MeasurementCondition
                noahTest.MeasurementCondition = CreateTympanogramMeasurementConditions(suiteTest);

                noahTests.Add(noahTest);
            }
            return noahTests;
        }
        
        /// <summary>
        /// Builds sweep speed, probe frequency and record mode for a diagnostic test. Allegro takes
        /// its sweep speed from its first line and its record mode from the baseline status. Every
        /// other device rounds the test's PressureRate and is recorded as non-compensated.
        /// </summary>
        private static TympanogramMeasurementConditions_Type CreateTympanogramMeasurementConditions(DiagnosticTympanometry test)
        {
            // SweepSpeed
            TympanogramMeasurementConditions_Type conditions;
            if (Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
            {
                // For Allegro, the first line's PressureRateValue is written with
                // Convert.ToString, which uses the current culture, or as an empty string when it
                // is null. A test with an empty line list throws when index 0 is read.
                var sweepSpeed = test?.Lines?.ToList()[0].PressureRateValue != null
                    ? Convert.ToString(test?.Lines?.ToList()[0].PressureRateValue)
                    : string.Empty;
                conditions = new TympanogramMeasurementConditions_Type { SweepSpeed = sweepSpeed };
            }
            else
            {
                // PressureRate must have a value, because .Value on an empty nullable throws
                // InvalidOperationException.
                conditions = new TympanogramMeasurementConditions_Type { SweepSpeed = ConvertDoubleToSweepSpeed(test.PressureRate.Value) };
            }

            // ProbeFrequency
            if (Equals(test.ProbeTone, ProbeTone.Hz226))
                conditions.ProbeFrequency = "226";
            else if (Equals(test.ProbeTone, ProbeTone.Hz678))
                conditions.ProbeFrequency = "678";
            else if (Equals(test.ProbeTone, ProbeTone.Hz1000))
                conditions.ProbeFrequency = "1000";
            
            // RecordMode
            if (Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
            {
                // If BaselineStatus is neither On nor Off, RecordMode keeps its default value.
                if (Equals(test.BaselineStatus, OnOff.On))
                {
                    conditions.RecordMode = RecordingMode_Type.Compensated;
                }
                else if (Equals(test.BaselineStatus, OnOff.Off))
                {
                    conditions.RecordMode = RecordingMode_Type.NonCompensated;
                }
                return conditions;
            }
            // Every non-Allegro device is written as non-compensated, whatever its baseline
            // status.
            conditions.RecordMode = RecordingMode_Type.NonCompensated;
            return conditions;
        }

        /// <summary>
        /// Screening conditions follow the baseline status for every device, whereas the diagnostic
        /// builder does this only for Allegro. PressureRate must have a value here as well.
        /// </summary>
        private static TympanogramMeasurementConditions_Type CreateTympanogramMeasurementConditions(ScreeningTympanometry test)
        {
            // SweepSpeed
            var conditions = new TympanogramMeasurementConditions_Type { SweepSpeed = ConvertDoubleToSweepSpeed(test.PressureRate.Value) };

            // ProbeFrequency
            if (Equals(test.ProbeTone, ProbeTone.Hz226))
                conditions.ProbeFrequency = "226";
            else if (Equals(test.ProbeTone, ProbeTone.Hz678))
                conditions.ProbeFrequency = "678";
            else if (Equals(test.ProbeTone, ProbeTone.Hz1000))
                conditions.ProbeFrequency = "1000";

            // RecordMode
            if (Equals(test.BaselineStatus, OnOff.On))
                conditions.RecordMode = RecordingMode_Type.Compensated;
            else if (Equals(test.BaselineStatus, OnOff.Off))
                conditions.RecordMode = RecordingMode_Type.NonCompensated;

            return conditions;
        }
        #endregion

        #region Reflex
        /// <summary>
        /// Converts reflex growth tests. Each output is built from one reflex: the marked one, or
        /// else the reflex whose selected trace has the highest intensity.
        /// </summary>
        public static List<ReflexTest_Type> ReflexTests(List<ReflexGrowthTympanometry> suiteTests)
        {
            if (suiteTests.Count < 1) return null;

            var noahTests = new List<ReflexTest_Type>();
            // Where is deferred and reads noahTests.Count for every element. Once the count passes
            // MaxReflexTests, the remaining tests are skipped but the loop does not end early.
            foreach (var test in suiteTests.Where(test => noahTests.Count <= SuiteToNoahImpedanceHelper.MaxReflexTests))
            {
                ReflexThresholdTympanometry selected = null;
                ReflexThresholdTympanometry algorithmSelected = null;
                // FirstOrDefault gives null when no reflex is marked, which sends the later steps
                // to their fallbacks.
                selected = test.Reflexes.FirstOrDefault(x => x.Marked);

                var reports = new List<ReflexThresholdTympanometry>();

                // Only reflexes that have a selected trace can be chosen by intensity.
                foreach (var item in test.Reflexes.ToList())
                {
                    if (item.SelectedTrace != null)
                    {
                        reports.Add(item);
                    }
                }

                // A test with no such reflex ends the whole call with null, and tests already
                // converted in this call are discarded.
                if (reports.Count == 0)
                {
                    return null;
                }

                // The highest SelectedTrace.Intensity wins. OrderByDescending is stable, so on a
                // tie the earlier reflex is kept. Example: intensities 85, 95 and 90 select the 95
                // entry.
                algorithmSelected = reports.OrderByDescending(x => x.SelectedTrace.Intensity).FirstOrDefault();

                // In the fallback branch, && binds tighter than ||, and ?: tests the whole
                // condition. So the result is "1" when the test's selected trace says Yes, or when
                // the trace type is neither Nr nor NrTs.
                string resultStr;
                // TympStarPro and Allegro use the test-level result. Other devices use the marked
                // reflex's result when it has one.
                if (Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro)
                    || Equals(test.OriginatingDevice, TympanometerTypes.Allegro))
                    resultStr = Equals(test.ReflexResult, ReflexTestResults.Yes) ? "1" : "0";
                else if (selected != null && selected.ReflexResult != null)
                    resultStr = Equals(selected.ReflexResult, ReflexTestResults.Yes) ? "1" : "0";
                else
                    resultStr =
                        test.SelectedTrace != null && Equals(test.SelectedTrace.ReflexResult, ReflexTestResults.Yes)
                        || (!Equals(test.TraceType, TraceType.Nr)
                            && !Equals(test.TraceType, TraceType.NrTs)) ? "1" : "0";

                // The curve comes from the marked reflex, or else from the highest-intensity
                // reflex.
                var noahTest = new ReflexTest_Type
                {
                    ImpedanceMeasurementCondition = CreateReflexMeasurementCondition(test),
                    ReflexCurve = SuiteToNoahImpedanceHelper.CreateReflexCurve(selected ?? algorithmSelected ?? test),
                    ResultOfReflexTest = resultStr
                };
                noahTests.Add(noahTest);
            }
            return noahTests;
        }
        
        /// <summary>
        /// Screening tests give one output per screening reflex, and each output carries an empty
        /// reflex curve.
        /// </summary>
        public static List<ReflexTest_Type> ReflexTests(List<ScreeningTympanometry> suiteTests)
        {
            if (suiteTests.Count < 1) return null;

            var noahTests = new List<ReflexTest_Type>();
            // The count check runs once per screening test, before its inner loop adds all of that
            // test's reflexes.
            foreach (var test in suiteTests.Where(test => noahTests.Count <= SuiteToNoahImpedanceHelper.MaxReflexTests))
            {
                foreach (var reflex in test.ScreeningReflexs)
                {
                    var noahTest = new ReflexTest_Type();
                    noahTest.ImpedanceMeasurementCondition = CreateReflexMeasurementCondition(reflex, test);
                    noahTest.ReflexCurve = SuiteToNoahImpedanceHelper.CreateEmptyReflexCurve();
                    // Both Yes and RefexDetected count as a reflex and give "1"; every other value
                    // gives "0".
                    noahTest.ResultOfReflexTest = Equals(reflex.ReflexResult, ReflexTestResults.Yes) || Equals(reflex.ReflexResult, ReflexTestResults.RefexDetected) ? "1" : "0";
                    noahTests.Add(noahTest);
                }
            }

            return noahTests;
        }

        /// <summary>
        /// Fills canal volume, pressure, signal output, probe frequency, signal level and signal
        /// type, and sets the test type for threshold tests. ReflexTests passes growth tests here.
        /// The threshold branch applies only when the runtime type is ReflexThresholdTympanometry.
        /// </summary>
        public static ImpedanceMeasurementCondition_Type CreateReflexMeasurementCondition(ReflexTympanometry test)
        {
            // Canal volume is SelectedAmplitude in cubic centimetres, or 0 when it is null. A
            // missing pressure is written as "0". Signal output is taken from the first map entry
            // whose key equals StimulusEarStatus, or is the default value when no entry matches.
            var condition = new ImpedanceMeasurementCondition_Type();

            // CanalVolume
            condition.CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(
                test.SelectedAmplitude == null ? 0 : test.SelectedAmplitude.Value, Unit_Type.CubicCentimetrer, 0.0);

            // Pressure
            condition.Pressure = test.Pressure != null ? test.Pressure.ToString() : "0";

            // SignalOutput
            condition.SignalOutput = ImpedanceDataConverter.SignalOutputTypeMap.Where(
                tuple => Equals(tuple.Item1, test.StimulusEarStatus)).Select(tuple => tuple.Item2).FirstOrDefault();

            
            ReflexGrowthTympanometry growthtest;
            // ProbeFrequency; Default: 678 in Schema
            if (Equals(test.ProbeTone, ProbeTone.Hz226))
                condition.ProbeFrequency = "226";
            // These are separate ifs rather than else-if. Because the probe tone equals at most
            // one of the values, at most one assignment runs.
            if (Equals(test.ProbeTone, ProbeTone.Hz678))
                condition.ProbeFrequency = "678";
            if (Equals(test.ProbeTone, ProbeTone.Hz1000))
                condition.ProbeFrequency = "1000";

            ReflexThresholdTympanometry markedTrace;

            // SignalLevel and SignalType
            if (test is ReflexGrowthTympanometry)
            {
                growthtest = test as ReflexGrowthTympanometry;
                // For growth tests the signal level follows the same choice as the curve: the
                // marked reflex first, otherwise the highest-intensity reflex that has a selected
                // trace.
                markedTrace = growthtest.Reflexes.FirstOrDefault(x => x.Marked);
                if (markedTrace == null) // If the trace is not marked, use the highest trace
                {
                    markedTrace = growthtest.Reflexes.Where(x => x.SelectedTrace != null).OrderByDescending(x => x.SelectedTrace.Intensity).FirstOrDefault();
                }
                if (markedTrace != null && markedTrace.SelectedTrace != null)
                {
                    decimal signalLevel;
                    // Intensity is passed through its string form. The level is whatever decimal
                    // TryParseDecimal writes to its out parameter.
                    ParseUtil.TryParseDecimal(markedTrace.SelectedTrace.Intensity.ToString(), out signalLevel);
                    condition.SignalLevel = signalLevel;
                }
            }
            else if (test.SelectedTrace != null)
            {
                // We got a regular Reflex test. By golly.
                decimal signalLevel;
                // Non-growth tests use their own selected trace. Without one, SignalLevel is left
                // unset.
                ParseUtil.TryParseDecimal(test.SelectedTrace.Intensity.ToString(), out signalLevel);
                condition.SignalLevel = signalLevel;
            }

            // signaltype is on test
            if (test.Activator != null)
            {
                // For pure tones the tone's frequency in Hz is written as Frequency. Any stimulus
                // not listed here becomes MultiTone.
                if (test.Activator.EqualsOneOf(Stimulus.Tone250Hz, Stimulus.Tone500Hz, Stimulus.Tone1000Hz,
                    Stimulus.Tone2000Hz, Stimulus.Tone4000Hz))
                {
                    // Frequency is found by reverse lookup in StimulusStringMap: the first tuple
                    // whose second item equals the activator supplies its first item. With no
                    // match, Frequency gets the default value.
                    condition.SignalType = SignalType_Type.PureTone;
                    condition.Frequency = ImpedanceDataConverter.StimulusStringMap.Where(tuple => Equals(tuple.Item2, test.Activator)).Select(tuple => tuple.Item1).FirstOrDefault();
                }
                else if (Equals(test.Activator, Stimulus.BroadBandNoise))
                    condition.SignalType = SignalType_Type.BroadBandNoise;
                else if (Equals(test.Activator, Stimulus.LowBandNoise))
                    condition.SignalType = SignalType_Type.LowPassNoise;
                else if (Equals(test.Activator, Stimulus.HighBandNoise))
                    condition.SignalType = SignalType_Type.HighPassNoise;
                else
                    condition.SignalType = SignalType_Type.MultiTone;
            }

            // Overwrite testtype if its a threshold 
            if (test is ReflexThresholdTympanometry)
            {
                var noahTest = test as ReflexThresholdTympanometry;
                // ThresholdSeek On maps to UpDown; Off or any other value maps to SimpsonChristie.
                // Tests that are not threshold tests leave TestType untouched.
                condition.TestType = Equals(noahTest.ThresholdSeek, OnOff.On) ? ReflexTestType_Type.UpDown : ReflexTestType_Type.SimpsonChristie;
            }

            return condition;
        }

        /// <summary>
        /// Builds a fixed-level condition for one screener reflex. Canal volume (0 cc) and pressure
        /// ("0") are constants, and the probe frequency comes from the parent screening test.
        /// </summary>
        public static ImpedanceMeasurementCondition_Type CreateReflexMeasurementCondition(ScreenerReflexData reflexData, ScreeningTympanometry screeningTymp)
        {
            decimal signalLevel;
            // Intensity is parsed directly here. The resulting decimal becomes SignalLevel in the
            // initializer below.
            ParseUtil.TryParseDecimal(reflexData.Intensity, out signalLevel);

            var condition = new ImpedanceMeasurementCondition_Type()
            {
                TestType = ReflexTestType_Type.FixedLevel,
                CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(0, Unit_Type.CubicCentimetrer, 0),
                Pressure = "0",
                SignalLevel = signalLevel,
                SignalOutput = ImpedanceDataConverter.ScreenerSignalOutputTypeMap.Where(
                    tuple => Equals(tuple.Item1, reflexData.StimulusEarStatus)).Select(tuple => tuple.Item2).FirstOrDefault()
            };

            if (Equals(screeningTymp.ProbeTone, ProbeTone.Hz226))
                condition.ProbeFrequency = "226";
            else if (Equals(screeningTymp.ProbeTone, ProbeTone.Hz678))
                condition.ProbeFrequency = "678";
            else if (Equals(screeningTymp.ProbeTone, ProbeTone.Hz1000))
                condition.ProbeFrequency = "1000";

            // A null ReflexFrequency leaves SignalType and Frequency unset. Otherwise the stimulus
            // is mapped the same way as an activator is for diagnostic reflexes.
            if (reflexData.ReflexFrequency != null)
            {
                if (reflexData.ReflexFrequency.EqualsOneOf(Stimulus.Tone250Hz,
                                                           Stimulus.Tone500Hz, Stimulus.Tone1000Hz,
                                                           Stimulus.Tone2000Hz, Stimulus.Tone4000Hz))
                {
                    condition.SignalType = SignalType_Type.PureTone;
                    condition.Frequency = ImpedanceDataConverter.StimulusStringMap.Where(tuple => Equals(tuple.Item2, reflexData.ReflexFrequency)).Select(tuple => tuple.Item1).FirstOrDefault();
                }
                else if (Equals(reflexData.ReflexFrequency, Stimulus.BroadBandNoise))
                    condition.SignalType = SignalType_Type.BroadBandNoise;
                else if (Equals(reflexData.ReflexFrequency, Stimulus.LowBandNoise))
                    condition.SignalType = SignalType_Type.LowPassNoise;
                else if (Equals(reflexData.ReflexFrequency, Stimulus.HighBandNoise))
                    condition.SignalType = SignalType_Type.HighPassNoise;
                else
                    condition.SignalType = SignalType_Type.MultiTone;
            }

            return condition;
        }

        /// <summary>
        /// Each decay test becomes one output with a Decay condition, a decay curve and a result
        /// from GetDecayResult. The same deferred count check as in the growth overload applies.
        /// </summary>
        public static List<ReflexTest_Type> ReflexDecayTests(List<DecayTympanometry> suiteTests)
        {
            if (suiteTests.Count < 1) return null;

            var noahTests = new List<ReflexTest_Type>();
            foreach (var test in suiteTests.Where(test => noahTests.Count <= SuiteToNoahImpedanceHelper.MaxReflexTests))
            {
                var noahTest = new ReflexTest_Type
                {
                    ImpedanceMeasurementCondition = CreateDecayMeasurementCondition(test),
                    ReflexCurve = SuiteToNoahImpedanceHelper.CreateReflexDecayCurve(test),
                    ResultOfReflexTest = GetDecayResult(test)
                };
                noahTests.Add(noahTest);
            }
            return noahTests;
        }

        /// <summary>
        /// Works like the reflex condition builder, but fixes TestType to Decay and takes the
        /// signal level only from the test's own selected trace.
        /// </summary>
        private static ImpedanceMeasurementCondition_Type CreateDecayMeasurementCondition(DecayTympanometry test)
        {
            var condition = new ImpedanceMeasurementCondition_Type();

            // CanalVolume
            condition.CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(
                test.SelectedAmplitude == null ? 0 : test.SelectedAmplitude.Value, Unit_Type.CubicCentimetrer, 0.0);

            // Pressure
            condition.Pressure = test.Pressure != null ? test.Pressure.ToString() : "0";

            // SignalOutput
            condition.SignalOutput = ImpedanceDataConverter.SignalOutputTypeMap.Where(
                tuple => Equals(tuple.Item1, test.StimulusEarStatus)).Select(tuple => tuple.Item2).FirstOrDefault();
            
            // ReflexTestType
            condition.TestType = ReflexTestType_Type.Decay;
            // ProbeFrequency; Default: 678 in Schema
            if (Equals(test.ProbeTone, ProbeTone.Hz226))
                condition.ProbeFrequency = "226";
            if (Equals(test.ProbeTone, ProbeTone.Hz678))
                condition.ProbeFrequency = "678";
            if (Equals(test.ProbeTone, ProbeTone.Hz1000))
                condition.ProbeFrequency = "1000";

            // SignalLevel
            if (test.SelectedTrace != null)
            {
                decimal signalLevel;
                ParseUtil.TryParseDecimal(test.SelectedTrace.Intensity.ToString(), out signalLevel);
                condition.SignalLevel = signalLevel;
            }

            // signaltype is on test
            if (test.Activator != null)
            {
                // Pure tones, the three noise bands and the MultiTone fallback are mapped exactly
                // as in the reflex condition builder.
                if (test.Activator.EqualsOneOf(Stimulus.Tone250Hz, Stimulus.Tone500Hz, Stimulus.Tone1000Hz, Stimulus.Tone2000Hz, Stimulus.Tone4000Hz))
                {
                    condition.SignalType = SignalType_Type.PureTone;
                    condition.Frequency = ImpedanceDataConverter.StimulusStringMap.Where(tuple => Equals(tuple.Item2, test.Activator)).Select(tuple => tuple.Item1).FirstOrDefault();
                }
                else if (Equals(test.Activator, Stimulus.BroadBandNoise))
                    condition.SignalType = SignalType_Type.BroadBandNoise;
                else if (Equals(test.Activator, Stimulus.LowBandNoise))
                    condition.SignalType = SignalType_Type.LowPassNoise;
                else if (Equals(test.Activator, Stimulus.HighBandNoise))
                    condition.SignalType = SignalType_Type.HighPassNoise;
                else
                    condition.SignalType = SignalType_Type.MultiTone;
            }

            return condition;
        }

        /// <summary>
        /// When data points exist, the result is the amplitude ratio, as a percentage, at the first
        /// point whose X is 10000 or more. The sign is dropped and the value is rounded to a whole
        /// number.
        /// </summary>
        private static string GetDecayResult(DecayTympanometry test)
        {
            // This stays "0" when no point reaches X 10000, or when the Y found there is exactly
            // 0.
            var resultStr = "0";

            if (test != null && test.XyPairs.Any())
            {
                // Get the y-value that is nearest to x = 10 seconds
                double yVal10Sec = 0;
                foreach (var xyPair in test.XyPairs)
                {
                    // The loop takes the first point whose X is 10000 or more and stops there.
                    // Later points are never read.
                    if (xyPair.X >= 10000)
                    {
                        yVal10Sec = xyPair.Y;
                        break;
                    }
                }
                if (!yVal10Sec.Equals(0))
                {
                    // Example: Y of -0.03 against an amplitude of 0.06 gives a decay of -0.5,
                    // which is written as "50". A ratio of 0.5 would also give "50".
                    var decay = yVal10Sec / test.SelectedTrace.Amplitude;
                    resultStr = decay < 0 ? string.Format("{0:#}", decay * -100) : string.Format("{0:#}", decay * 100);
                }
            }
            else
            {
                if (!(Equals(test?.ReflexResult, ReflexTestResults.ERROR) ||
                      Equals(test?.ReflexResult, ReflexTestResults.NT) ||
                      Equals(test?.ReflexResult, ReflexTestResults.CNTITH) ||
                      Equals(test?.ReflexResult, ReflexTestResults.CNTTNF) || !Equals(test?.ReflexResult,
                          ReflexTestResults.Yes)))
                {
                    resultStr = "1";
                }
                if (Equals(test?.ReflexResult, ReflexTestResults.Yes))
                {
                    resultStr = "0";
                }
            }
            return resultStr;
        }

        #endregion

        #region EFT
        /// <summary>
        /// Returns null for a null test, or for a TympStar test not recorded as admittance Y.
        /// Otherwise it builds one curve per line, plus the start pressure, canal volume and
        /// measurement conditions.
        /// </summary>
        public static EustachianTubeFunctionIntactEarDrumTest EtfIntactTest(EtfIntactTympanometry test)
        {
            if (test == null)
                return null;
            if (Equals(test.OriginatingDevice, TympanometerTypes.TympStar) && !Equals(test.AdmittanceStatus, AdmittanceStatus.Y))
                return null;

            // The curve array is sized from Lines.Count() and filled by index in line order.
            var report = new EustachianTubeFunctionIntactEarDrumTest
            {
                ComplianceCurve = new ComplianceCurve_Type[test.Lines.Count()]
            };
            var index = 0;

            // Set all the pressures for all the lines
            var lines = test.Lines.ToList();
            // A first line without a pressure rate takes the test's rate. Later lines without one
            // take the resulting rate of the first line, if there is one; when the test also has
            // none, they stay null.
            var pressureRate = lines[0].PressureRate;
            if (pressureRate == null)
            {
                lines[0].PressureRate = test.PressureRate;
                pressureRate = test.PressureRate;
            }
            for (var i = 1; i < lines.Count; i++)
            {
                if (lines[i].PressureRate == null && pressureRate != null)
                    lines[i].PressureRate = pressureRate;
            }

            var ignoreMaxComplianceAddition = Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro) && Equals(test.BaselineStatus, OnOff.On);
            foreach (var line in test.Lines)
            {
                // TympStarPro lines are converted to admittance Y using the test's own baseline
                // status. The diagnostic tympanogram, by contrast, always forces baseline off.
                if (Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro))
                {
                    var lineAdmittance = ImmittanceCalculator.ConfigureTspLineAdmittance(
                        line, AdmittanceStatus.Y, test.BaselineStatus, test.Ear, true);
                    report.ComplianceCurve[index++] = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                       lineAdmittance, false, test.OriginatingDevice, true);
                }
                else
                {
                    report.ComplianceCurve[index++] = SuiteToNoahImpedanceHelper.CreateComplianceCurve(
                        line, ignoreMaxComplianceAddition, test.OriginatingDevice, true);
                }
            }

            // Pressure holds a single entry, the start pressure, and is left unset when
            // StartPressure is null.
            if (test.StartPressure != null)
                report.Pressure = new[] { test.StartPressure.ToString() };

            // CanalVolume
            string complianceLabel = Tympanometry.GetEarCanalVolumeOrC1Label(test.OriginatingDevice, test.ProbeTone,
                test.BaselineStatus, test.AdmittanceStatus);
            double complianceToRecord = test.EarCanalVolumeOrC1;
            // This is the same C1 conversion as in the tympanogram exporters. The unit is the
            // test's own, with no device overrides.
            if (complianceLabel == "C1")
            {
                double? calculatedC1 = Tympanometry.CalculateEcvValue(test.ProbeTone, test.EarCanalVolumeOrC1);
                if (calculatedC1 != null) complianceToRecord = (double)calculatedC1;
            }
            report.CanalVolume = SuiteToNoahImpedanceHelper.CreateCompliance(
                complianceToRecord, SuiteToNoahImpedanceHelper.ToUnitType(test.Unit), 0.0);
            report.MeasurementCondition = CreateEtfMeasurementConditions(test);
            
            return report;
        }

        private static TympanogramMeasurementConditions_Type CreateEtfMeasurementConditions(EtfIntactTympanometry test)
        {
            // PressureRate must have a value here, or .Value throws InvalidOperationException.
            var conditions = new TympanogramMeasurementConditions_Type { SweepSpeed = ConvertDoubleToSweepSpeed(test.PressureRate.Value) };

            if (Equals(test.ProbeTone, ProbeTone.Hz226))
                conditions.ProbeFrequency = "226";
            if (Equals(test.ProbeTone, ProbeTone.Hz678))
                conditions.ProbeFrequency = "678";
            if (Equals(test.ProbeTone, ProbeTone.Hz1000))
                conditions.ProbeFrequency = "1000";

            // TympStar and TympStarPro follow the baseline status. Norrinix is always
            // compensated, and every other device is non-compensated.
            if (Equals(test.OriginatingDevice, TympanometerTypes.TympStar) || Equals(test.OriginatingDevice, TympanometerTypes.TympStarPro))
                conditions.RecordMode = Equals(test.BaselineStatus, OnOff.On) ? RecordingMode_Type.Compensated : RecordingMode_Type.NonCompensated;
            else if (Equals(test.OriginatingDevice, TympanometerTypes.Norrinix))
                conditions.RecordMode = RecordingMode_Type.Compensated;
            else
                conditions.RecordMode = RecordingMode_Type.NonCompensated;

            
            return conditions;
        }
       

        /// <summary>
        /// Rounds half away from zero, so 12.5 gives "13" and -12.5 gives "-13", and formats with
        /// the invariant culture. NaN or a value outside the int range makes Convert.ToInt32 throw
        /// OverflowException.
        /// </summary>
        private static string ConvertDoubleToSweepSpeed(double dblRate)
        {
            return Convert.ToInt32(Math.Round(dblRate, MidpointRounding.AwayFromZero)).ToString(System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Builds the perforated-eardrum report. It holds a pressure-over-time series of at most
        /// MaxPressurePoints points, the recorded open and close pressures, and the time base.
        /// </summary>
        public static EustachianTubeFunctionPerforatedEarDrumTest EtfPerfTest(EtfPerforatedTympanometry test)
        {
            if (test == null)
                return null;

            var report = new EustachianTubeFunctionPerforatedEarDrumTest();
            var pressures = new List<PressurePoint_Type>();

            // Always send 200 points or less
            int step = SuiteToNoahImpedanceHelper.GetPointStepValue(test.XyPairs.Count(), SuiteToNoahImpedanceHelper.MaxPressurePoints);
            List<XyPair> updatedPairs = new List<XyPair>();
            List<XyPair> pairs = new List<XyPair>(test.XyPairs);
            // When step is above 1, every step-th point is kept, starting at index 0. For example,
            // 450 points with step 3 keep indices 0, 3, ... 447, which is 150 points. The open and
            // close markers are then inserted into this reduced list.
            if (step > 1)
            {
                for (int i = 0; i < test.XyPairs.Count(); i++)
                {
                    if (i % step == 0)
                        updatedPairs.Add(pairs[i]);
                }
                // Add all the open/close markers through the graph. For our and ECM sake, 
                // make sure there are only 200 data points sent
                AddOpenClosePoints(test, ref updatedPairs);
            }
            else
            {
                // Without thinning, the full copy is used and no markers are inserted.
                updatedPairs = pairs;
            }

            // Build array for Noah
            foreach (var xyPair in updatedPairs)
            {
                // The cap is applied after the markers were inserted, so any points past
                // MaxPressurePoints at the end of the series are dropped.
                if (pressures.Count >= SuiteToNoahImpedanceHelper.MaxPressurePoints)
                {
                    // Safety net because I really really really want ECM to be able to deserialize this later.
                    break;
                }
                // Y becomes the pressure, truncated toward zero by the int cast, so -12.7 gives
                // "-12". X becomes the time, rounded to two decimals.
                pressures.Add(new PressurePoint_Type
                    {
                        Pressure = ((int)xyPair.Y).ToString(System.Globalization.CultureInfo.InvariantCulture),
                        Time =
                            Convert.ToDecimal(Math.Round(xyPair.X,
                                                         2)
                            )
                    }
                    );
            }

            report.PressurePoint = pressures.ToArray();

            // These are the ECM derived peaks. Record them, but they aren't calculated by us.
            report.OpenPoint = new string[3];
            // The array always has three slots, and a slot stays null when that open pressure is
            // missing.
            if (test.OpenPressure1 != null) report.OpenPoint[0] = test.OpenPressure1.ToString();
            if (test.OpenPressure2 != null) report.OpenPoint[1] = test.OpenPressure2.ToString();
            if (test.OpenPressure3 != null) report.OpenPoint[2] = test.OpenPressure3.ToString();

            // These are the ECM derived peaks. Record them, but they aren't calculated by us.
            report.ClosePoint = new string[3];
            if (test.ClosePressure1 != null) report.ClosePoint[0] = test.ClosePressure1.ToString();
            if (test.ClosePressure2 != null) report.ClosePoint[1] = test.ClosePressure2.ToString();
            if (test.ClosePressure3 != null) report.ClosePoint[2] = test.ClosePressure3.ToString();

            // Time base of the graph
            if (test.Timebase != null)
            {
                decimal timebase;
                // The seconds value is formatted with the invariant culture before it is parsed.
                // TimeBaseSpecified is set whenever a time base exists.
                ParseUtil.TryParseDecimal(test.Timebase.Seconds.ToString(System.Globalization.CultureInfo.InvariantCulture), out timebase);
                report.TimeBase = timebase;
                report.TimeBaseSpecified = true;
            }

            return report;
        }

        /// <summary>
        /// Inserts up to three open markers and then up to three close markers. lastIndex restarts
        /// at 0 for the close set so that its search covers the whole list.
        /// </summary>
        private static void AddOpenClosePoints(EtfPerforatedTympanometry test, ref List<XyPair> pairs)
        {
            int lastIndex = 0;
            AddPoint(test.OpenTime1, test.OpenPressure1, ref lastIndex, ref pairs);
            AddPoint(test.OpenTime2, test.OpenPressure2, ref lastIndex, ref pairs);
            AddPoint(test.OpenTime3, test.OpenPressure3, ref lastIndex, ref pairs);
            lastIndex = 0;
            AddPoint(test.CloseTime1, test.ClosePressure1, ref lastIndex, ref pairs);
            AddPoint(test.CloseTime2, test.ClosePressure2, ref lastIndex, ref pairs);
            AddPoint(test.CloseTime3, test.ClosePressure3, ref lastIndex, ref pairs);
        }

        /// <summary>
        /// Inserts one marker as (time in seconds, pressure) before the first point at or after
        /// lastIndex whose X is larger. A null time or pressure, or an exact duplicate pair,
        /// inserts nothing and leaves lastIndex unchanged.
        /// </summary>
        private static void AddPoint(Millisecond time, Pressure pressure, ref int lastIndex, ref List<XyPair> pairs)
        {
            if (time == null || pressure == null) return;

            var xValue = time.Seconds;
            // The duplicate test compares both X and Y exactly, using these converted values.
            var yValue = Convert.ToDouble(pressure.Value);
            // Making sure that we are not inserting the exact pair equal to another pair
            if (!pairs.Any(p => Equals(p.X, xValue) && Equals(p.Y, yValue)))
            {

                // Search for the next X value greater than the current point's X
                var insertAt = pairs.FindIndex(lastIndex, x => x.X > xValue);
                
                // Insert the point in the list following the found index,if no later 
                // point was found then insert the time point at the end of the pairs
                pairs.Insert((insertAt > -1) ? insertAt : pairs.Count, 
                    new XyPair(xValue, yValue));

                // lastIndex now points at the inserted marker. Example: X values 0, 1, 2 and a
                // marker at 1.5 give insertAt 2, the list 0, 1, 1.5, 2, and lastIndex 2. The next
                // marker of the same set is searched only from that index on.
                lastIndex = (insertAt > -1) ? insertAt : pairs.Count - 1;
            }
        }
        #endregion
    }
}
