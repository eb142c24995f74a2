/*
 * Converts a TympStar Pro session from the Two_Zero XML model into Eustachian tube function
 * tympanometry domain objects, for both perforated and patulous tests. FindEtfPerforated handles
 * the marked perforated tests: it copies axis scaling and session and device metadata, adds decay
 * points, and keeps up to three open and three closed points. FindEtfPatulous builds one
 * tympanometry per patulous data group through FindEtfPatulousTympanometry, which takes time and
 * admittance ranges from per-probe-tone settings with fixed defaults. Both public methods log
 * exceptions instead of throwing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using NLog;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using EtfPatulousData = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.EtfPatulousData;
using EtfPatulousDataGroup = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.EtfPatulousDataGroup;
using EtfPatulousDataSettings = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.EtfPatulousDataSettings;
using ProbeTone = ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone;
using StimulusEar = ValbeLia.IxtadorTympanometry.Domain.Model.StimulusEar;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        #region IO Methods

        /// <summary>
        /// Gives null when the session has no perforated data set, when no test is marked, or when
        /// any exception is raised during conversion. Otherwise it gives one tympanometry per
        /// marked test, in data-set order.
        /// </summary>
        public static IEnumerable<EtfPerforatedTympanometry> FindEtfPerforated(Two_Zero.Client client)
        {
            try
            {
                var etfPerforatedTests = client?.Session?.TestDataSet?.EtfPerforatedDataSet;
                if (etfPerforatedTests == null) return null;
                // Only marked tests are converted. An empty selection gives null rather than an
                // empty list, so callers must handle null.
                var markedTests = etfPerforatedTests.Where(x => x.Marked).ToList();
                if (!markedTests.Any()) return null;
                var tympanometries = new List<EtfPerforatedTympanometry>();
                foreach (var test in markedTests)
                {
                    if (etfPerforatedTests.Length > 1 && !test.Marked) continue;
                    var yAxisScaling = test.DataScaling.YAxisScaling;
                    var xAxisScaling = test.DataScaling.XAxisScaling;
                    // The first x tick comes from the x-axis label positions, while the y tick
                    // interval comes from the y-axis tick positions.
                    var firstTick = ToFirstTick(xAxisScaling.Labels.Positions.Values);
                    var tickInterval = ToTickInterval(yAxisScaling.Ticks.Positions.Values);
                    var minimum = yAxisScaling.Min;
                    var maximum = yAxisScaling.Max;
                    // XAxisFirstTick falls back to the x-axis minimum when firstTick is NaN. Boxed
                    // double Equals treats NaN as equal to NaN, so that test works where == would
                    // not. Timebase multiplies Duration by 1000, so 2.5 becomes 2500.
                    var tympanometry = new EtfPerforatedTympanometry
                    {
                        Ear = GetEar(test.EarSide),
                        ProbeTone = GetProbeTone(test.ProbeToneFrequency),
                        CreationDate = test.TestTime,
                        InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName),
                        InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial),
                        OriginatingDevice = TympanometerTypes.TympStarPro,
                        ProbeSerialNumber = client.Session.ProbeSerialNumber,
                        ExaminerName = new ShortText(client.Session.Examiner),
                        Reliability = new ShortText(client.Session.Reliability),
                        YAxisMinimum = minimum,
                        YAxisMaximum = maximum,
                        OrigYScaleRange = new ScaleRange(minimum, maximum),
                        YAxisTickInterval = tickInterval,
                        YAxisTickCount = Convert.ToInt32(yAxisScaling.Ticks.Intervals),
                        XAxisMinimum = xAxisScaling.Min,
                        XAxisMaximum = xAxisScaling.Max,
                        XAxisFirstTick = Convert.ToDecimal(
                            Equals(firstTick, double.NaN) ? xAxisScaling.Min : firstTick),
                        XAxisTickInterval = ToTickInterval(xAxisScaling.Ticks.Positions.Values),
                        XAxisTickCount = Convert.ToInt32(xAxisScaling.Ticks.Intervals),
                        Timebase = new Millisecond(test.Duration * 1000),
                        MaximumPressure = new Pressure(test.MaxPressure)
                    };
                    // YAxisFirstTick is chosen from the x-axis limits using exact floating-point
                    // equality. Min -610 with Max 0 gives -600. Min 0 with Max 410 gives 400. Any
                    // other range with a zero end uses that range's non-zero end, and a range with
                    // no zero end uses Min.
                    if (Equals(xAxisScaling.Max, 0.0))
                    {
                        tympanometry.YAxisFirstTick = Convert.ToDecimal(xAxisScaling.Min);

                        if (Equals(xAxisScaling.Min, -610.0))
                            tympanometry.YAxisFirstTick = Convert.ToDecimal(xAxisScaling.Min + 10.0);
                    }
                    else if (Equals(xAxisScaling.Min, 0.0))
                    {
                        tympanometry.YAxisFirstTick = Convert.ToDecimal(xAxisScaling.Max);

                        if (Equals(xAxisScaling.Max, 410.0))
                            tympanometry.YAxisFirstTick = Convert.ToDecimal(xAxisScaling.Max - 10.0);
                    }
                    else
                        tympanometry.YAxisFirstTick = Convert.ToDecimal(xAxisScaling.Min);

                    // ToDecayPoint may return null for a point, and such points are skipped rather
                    // than added.
                    foreach (var point in ConvertPointsToList(test.Points))
                    {
                        var pair = ToDecayPoint(point);
                        if (pair == null) continue;
                        tympanometry.Add(pair);
                    }

                    // Open points that convert to null are dropped. The remaining ones fill slots
                    // 1 to 3 in their original order, and any beyond the third are ignored.
                    var openPoints = ConvertPointsToList(test.OpenPoints).Select(ToEtfPerforatedPoint)
                        .Where(tp => tp != null).ToList();
                    if (openPoints.Any())
                    {
                        tympanometry.OpenTime1 = openPoints[0].Time;
                        tympanometry.OpenPressure1 = openPoints[0].Pressure;
                    }

                    // Each slot is filled only if enough points exist. For example, two open
                    // points fill slots 1 and 2 and leave slot 3 unset.
                    if (openPoints.Count() > 1)
                    {
                        tympanometry.OpenTime2 = openPoints[1].Time;
                        tympanometry.OpenPressure2 = openPoints[1].Pressure;
                    }

                    if (openPoints.Count() > 2)
                    {
                        tympanometry.OpenTime3 = openPoints[2].Time;
                        tympanometry.OpenPressure3 = openPoints[2].Pressure;
                    }

                    // Closed points follow the same rule as open points: nulls are dropped, at
                    // most three are kept, and they fill slots in order.
                    var closedPoints = ConvertPointsToList(test.ClosedPoints).Select(ToEtfPerforatedPoint)
                        .Where(tp => tp != null).ToList();
                    if (closedPoints.Any())
                    {
                        tympanometry.CloseTime1 = closedPoints[0].Time;
                        tympanometry.ClosePressure1 = closedPoints[0].Pressure;
                    }

                    if (closedPoints.Count() > 1)
                    {
                        tympanometry.CloseTime2 = closedPoints[1].Time;
                        tympanometry.ClosePressure2 = closedPoints[1].Pressure;
                    }

                    if (closedPoints.Count() > 2)
                    {
                        tympanometry.CloseTime3 = closedPoints[2].Time;
                        tympanometry.ClosePressure3 = closedPoints[2].Pressure;
                    }

                    tympanometries.Add(tympanometry);
                }

                return tympanometries;
            }
            catch (Exception ex)
            {
                // After logging, control falls through to return null. Any tympanometries already
                // built for earlier tests are discarded.
                Logger.Error(ex);
            }

            return null;
        }

        /// <summary>
        /// Both the patulous data set and its settings must be present, otherwise the result is
        /// null. Once past these checks, the result is a list, possibly empty.
        /// </summary>
        public static IEnumerable<EtfPatulousTympanometry> FindEtfPatulous(Two_Zero.Client client)
        {
            if (client?.Session?.TestDataSet?.EtfPatulousDataSet == null) return null;
            if (client.Session.TestDataSettings?.EtfPatulousDataSettings == null) return null;

            var etfPatulousDataGroups = client.Session.TestDataSet.EtfPatulousDataSet;
            var etfPatulousDataSettings = client.Session.TestDataSettings.EtfPatulousDataSettings;
            var tympanometries = new List<EtfPatulousTympanometry>();
            try
            {
                // Each data group maps to one tympanometry in data-set order. An exception raised
                // while converting is logged, and the list that exists at that point is still
                // returned.
                tympanometries.AddRange(etfPatulousDataGroups.Select(etfPatulousDataGroup =>
                    FindEtfPatulousTympanometry(etfPatulousDataGroup, etfPatulousDataSettings)));
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }

            // The examiner is stamped here because FindEtfPatulousTympanometry receives only the
            // group and the settings, not the session.
            foreach (var tympanometry in tympanometries)
            {
                tympanometry.ExaminerName = new ShortText(client.Session.Examiner);
            }

            return tympanometries;
        }

        /// <summary>
        /// Builds a single patulous tympanometry from one data group. Axis ranges and the inversion
        /// flag are looked up by the group's probe tone frequency, and one EtfPatulousData entry is
        /// created for each item in the group.
        /// </summary>
        private static EtfPatulousTympanometry FindEtfPatulousTympanometry(
            EtfPatulousDataGroup etfPatulousDataGroup, EtfPatulousDataSettings etfPatulousDataSettings)
        {
            var admittanceScalings = etfPatulousDataSettings.Admittance;
            // The inversion entry is matched on probe frequency. A missing Inversions collection,
            // or no matching entry, leaves Inverted false.
            var inversion = etfPatulousDataGroup.Inversions?.FirstOrDefault(iv =>
                iv.ProbeFrequency.Equals(etfPatulousDataGroup.ProbeToneFrequency));
            // Both ranges fall back to defaults when nothing matches this probe tone: 0 to 30 for
            // time and -0.32 to 0.32 for admittance.
            var timeScaleRange = GetTimeScaleRange(etfPatulousDataSettings.TimeScalings,
                etfPatulousDataGroup.ProbeToneFrequency);
            var admittanceScaleRange = GetAdmittanceScaleRange(etfPatulousDataSettings.AdmittanceScalings,
                etfPatulousDataGroup.ProbeToneFrequency);

            var tympanometry = new EtfPatulousTympanometry
            {
                CreationDate = etfPatulousDataGroup.TestTime,
                Ear = GetEar(etfPatulousDataGroup.EarSide),
                ProbeTone = GetProbeTone(etfPatulousDataGroup.ProbeToneFrequency),
                TestErrorCode = GetTestErrorCode(etfPatulousDataGroup.TestErrorCode),
                Inverted = inversion != null && inversion.Inverted,
                ClickRate = etfPatulousDataGroup.ClickRate,
                ReflexTestResult = GetReflexTestResults(etfPatulousDataGroup.ReflexResult),
                AutoSequence =
                    etfPatulousDataGroup.AutoSequence ? OnOff.On : OnOff.Off,
                OriginatingDevice = TympanometerTypes.TympStarPro,
                XAxisMinimum = timeScaleRange.Minimum,
                XAxisMaximum = timeScaleRange.Maximum,
                YAxisMinimum = admittanceScaleRange.Minimum,
                YAxisMaximum = admittanceScaleRange.Maximum
            };

            // Each new entry is placed before the entries already present, so the final list runs
            // in reverse order of Items. For example, items A, B, C end up as C, B, A.
            foreach (var etfPatulousData in etfPatulousDataGroup.Items)
            {
                var stimulusEar = GetCorrectPatulousEarStimulusData(etfPatulousData.StimulusEar);
                var tt = new PatulousTestConditionType
                {
                    AbbreviatedLabel = etfPatulousData.TestConditionType.abbreviatedlabel,
                    Label = etfPatulousData.TestConditionType.label,
                    Type = etfPatulousData.TestConditionType.type
                };
                var data = new ValbeLia.IxtadorTympanometry.Domain.ModelEntities.EtfPatulousData
                {
                    Ear = GetEar(etfPatulousData.EarSide),
                    ProbeTone = GetProbeTone(etfPatulousData.ProbeToneFrequency),
                    Activator = GetStimulus(etfPatulousData.Stimulus),
                    StimulusEar = stimulusEar,
                    IntensityLevel = etfPatulousData.IntensityLevel,
                    Pressure = etfPatulousData.Pressure,
                    OnTime = etfPatulousData.OnTime,
                    OffTime = etfPatulousData.OffTime,
                    Peak = etfPatulousData.Peak,
                    PreStimulusTime = etfPatulousData.PreStimulusTime,
                    Decay = etfPatulousData.Decay,
                    PatulousTestConditionType = tt,
                    Immittance = GetAdmittanceStatus(admittanceScalings)
                };

                // Points that ToPatulousPoint converts to null are dropped before the rest are
                // added to the data entry.
                var patulousPoints = ConvertPointsToList(etfPatulousData.Points)
                    .Select(ToPatulousPoint).Where(point => point != null).ToList();

                data.Add(patulousPoints);

                var etfPatulousDataList = new List<ValbeLia.IxtadorTympanometry.Domain.ModelEntities.EtfPatulousData>
                    { data };

                etfPatulousDataList.AddRange(tympanometry.EtfPatulousData);

                tympanometry.EtfPatulousData = etfPatulousDataList;
            }

            return tympanometry;
        }

        #endregion

        #region Getters

        /// <summary>
        /// When the scaling list is null or has no entry for the probe tone, the range is the
        /// default ±0.32. Otherwise the range is symmetric about zero, so a Scaling of 0.5 gives
        /// -0.5 to 0.5.
        /// </summary>
        private static ScaleRange GetAdmittanceScaleRange(
            IEnumerable<AdmittanceScaling> admittanceScalings, ProbeToneFrequency probeToneFrequency)
        {
            var admittanceScaling = admittanceScalings?.FirstOrDefault(s =>
                s.ProbeToneFrequency.Equals(probeToneFrequency));
            if (admittanceScaling == null) return new ScaleRange(-0.32, 0.32);

            return new ScaleRange(admittanceScaling.Scaling * -1, admittanceScaling.Scaling);
        }

        /// <summary>
        /// The time range always starts at 0. Its upper bound is Scaling divided by 1000d, which
        /// keeps the division in floating point, so 30000 gives 0 to 30, the same as the default
        /// used when no entry matches.
        /// </summary>
        private static ScaleRange GetTimeScaleRange(IEnumerable<TimeScaling> timeScalings,
            ProbeToneFrequency probeToneFrequency)
        {
            var timeScaling = timeScalings?.FirstOrDefault(s =>
                s.ProbeToneFrequency.Equals(probeToneFrequency));
            if (timeScaling == null) return new ScaleRange(0, 30);

            return new ScaleRange(0, timeScaling.Scaling / 1000d);
        }

        #endregion
    }
}
