/*
 * Converts the reflex data groups of a TympStar Pro session into growth and threshold reflex
 * tympanometry entities. FindGrowthReflex keeps only growth-type groups and builds one growth
 * entity per group. For each group it calls GetThresholdData, which turns every measurement item
 * into a threshold entity with a trace and time-series points. Both methods look up the session's
 * time and admittance scaling by the group's probe tone frequency, falling back to 15000 ms and
 * the default y-axis scale. The growth entity takes its pressure from the marked threshold entity,
 * or else from the last reflex it holds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Admittance = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Admittance;
using AdmittanceScaling = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.AdmittanceScaling;
using Client = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client;
using ContralateralEarSide = ValbeLia.IxtadorTympanometry.Domain.Model.ContralateralEarSide;
using Ear = ValbeLia.IxtadorCore.Domain.Model.Ear;
using Inversion = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Inversion;
using OnOff = ValbeLia.IxtadorCore.Domain.Model.OnOff;
using ReflexData = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexData;
using ReflexDataGroup = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexDataGroup;
using ReflexResult = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexResult;
using ReflexType = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ReflexType;
using TimeScaling = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TimeScaling;
using TympPressure = ValbeLia.IxtadorCore.Framework.Pressure;
using TympType = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.Tympanometry;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        /// <summary>
        /// Builds one threshold entity per item of the group. When an error group has no items, it
        /// first writes a placeholder item into reflexDataGroup.Items, so the group passed in is
        /// changed.
        /// </summary>
        private static IEnumerable<ReflexThresholdTympanometry> GetThresholdData(Client client, ReflexDataGroup reflexDataGroup)
        {
            var reflexes = new List<ReflexThresholdTympanometry>();
            // Guid of the item flagged as the threshold; each item's Guid is compared with it to
            // set Marked.
            var marked = reflexDataGroup.Threshold;

            var tso = client.Session.TestDataSettings.ReflexDataSettings.TimeScalings;
            var admitScale = client.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings;
            var admitStatus = client.Session.TestDataSettings.ReflexDataSettings.Admittance;
            var contraEar = GetContralateralEarSide(client.Session.TestDataSettings.TestDataContralateralEarSide);

            // Time scaling for this probe tone, or null when no entry has the same frequency.
            var ts = tso.FirstOrDefault(x => Equals(x.ProbeToneFrequency, reflexDataGroup.ProbeToneFrequency));

            // The cursor keeps 15000 ms unless a matching scaling is positive; a scaling of 5000
            // gives a 5000 ms cursor, while 0 or no match keeps 15000.
            var cursorValue = new Millisecond(15000);
            if (ts != null && ts.Scaling > 0)
                cursorValue = new Millisecond(Convert.ToInt32(ts.Scaling));

            var yAxisScale = default(YAxisScaleReflex);

            var scaleData = admitScale.FirstOrDefault(x => Equals(x.ProbeToneFrequency, reflexDataGroup.ProbeToneFrequency));
            if (scaleData != null)
            {
                // A positive scaling is matched against each scale's maximum and a negative one
                // against its minimum; a scaling of -2 picks the scale whose MinimumValue is -2. A
                // zero scaling, or one with no match, leaves the scale null.
                if (scaleData.Scaling > 0)
                    yAxisScale = YAxisScaleReflex.Values.FirstOrDefault(y => Equals(y.MaximumValue, scaleData.Scaling));

                if (scaleData.Scaling < 0)
                    yAxisScale = YAxisScaleReflex.Values.FirstOrDefault(y => Equals(y.MinimumValue, scaleData.Scaling));
            }

            // Falls back when there is no scaling entry, the scaling is zero, or no listed scale
            // matched.
            if (yAxisScale == null)
                yAxisScale = YAxisScaleReflex.DefaultValue;

            // An error result with no items would otherwise produce no entity. A placeholder item
            // carrying the group's ear, probe tone and stimulus fields stands in for it, with NaN
            // intensity and empty points.
            if (!reflexDataGroup.Items.Any() && reflexDataGroup.ReflexResult == ReflexResult.Error)
            {
                var errorReflex = new ReflexData
                {
                    EarSide = reflexDataGroup.EarSide,
                    ProbeToneFrequency = reflexDataGroup.ProbeToneFrequency,
                    StimulusEar = reflexDataGroup.StimulusEar,
                    Stimulus = reflexDataGroup.Stimulus,
                    StimulusType = reflexDataGroup.StimulusType,
                    ReflexResult = reflexDataGroup.ReflexResult.ToString(),
                    IntensityLevel = Double.NaN,
                    Pressure = 0,
                    OnTime = 0,
                    OffTime = 0,
                    Peak = "-1,NaN,NaN,NaN;",
                    Points = String.Empty
                };
                reflexDataGroup.Items = new[] { errorReflex };
                // Marking the placeholder makes its entity the one FindGrowthReflex selects as the
                // threshold.
                marked = reflexDataGroup.Items[0].Guid;
            }

            foreach (var item in reflexDataGroup.Items)
            {
                var points = new List<ReflexPoint>();

                // Raw point entries of this item; each is parsed below.
                var tran = ConvertPointsToList(item.Points);

                // This lookup uses only group fields, so every item in the group gets the same
                // inversion. Inverted ends up false when there is no inversion list or no entry
                // for this frequency.
                var inverted = reflexDataGroup.Inversions == null
                    ? null
                    : reflexDataGroup.Inversions.FirstOrDefault(iv => iv.ProbeFrequency.Equals(reflexDataGroup.ProbeToneFrequency));

                // Entries that ToReflexPoint cannot turn into a point are dropped, so points holds
                // only parsed samples, in their original order.
                foreach (var i in tran)
                {
                    var value = ToReflexPoint(i);
                    if (value != null)
                        points.Add(value);
                }

                // This is the last parsed sample, not the largest one. Its time in seconds drives
                // CalculateTimeBase, which receives 0 when nothing parsed, as with the
                // placeholder's empty points.
                var peak = points.LastOrDefault();

                // Combines item fields (ear, probe tone, stimulus, durations, pressure), group
                // fields (test time, result, type, threshold seek) and session fields (device,
                // examiner, reliability).
                var reflex = new ReflexThresholdTympanometry
                {
                    Ear = GetEar(item.EarSide),
                    ProbeTone = GetProbeTone(item.ProbeToneFrequency),
                    CreationDate = reflexDataGroup.TestTime,
                    InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName),
                    InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial),
                    OriginatingDevice = TympanometerTypes.TympStarPro,
                    ExaminerName = new ShortText(client.Session.Examiner),
                    Reliability = new ShortText(client.Session.Reliability),
                    Marked = Equals(marked, item.Guid),
                    ReflexResult = GetReflexTestResults(reflexDataGroup.ReflexResult),
                    ReflexType = GetReflexType(reflexDataGroup.ReflexType),
                    Timebase = CalculateTimeBase(peak == null ? 0 : peak.Time.Seconds),
                    AdmittanceStatus = GetAdmittanceStatus(admitStatus),
                    StimulusEarStatus = GetStimulusEarStatus(item.StimulusEar, item.StimulusType),
                    OnDuration = new Millisecond(item.OnTime),
                    OffDuration = new Millisecond(item.OffTime),
                    Activator = GetStimulus(item.Stimulus),
                    Pressure = new TympPressure((int)item.Pressure),
                    YAxisMinimum = yAxisScale.MinimumValue,
                    YAxisMaximum = yAxisScale.MaximumValue,
                    XAxisMaximum = ts != null ? ts.Scaling : 15000,
                    CursorXValue = cursorValue,
                    Inverted = inverted != null && inverted.Inverted,
                    ThresholdSeek = reflexDataGroup.ThresholdSeek ? OnOff.On : OnOff.Off,
                    ContralateralEarSide = contraEar
                };

                var intensity = ToReflexPoint(item.Peak);
                // A NaN intensity, as on the error placeholder, or an unreadable peak adds no
                // trace; otherwise the trace's immittance comes from the parsed peak, under the
                // chart's admittance status.
                if (!Double.IsNaN(item.IntensityLevel) && intensity != null)
                    reflex.Add(new Trace(new Decibel(item.IntensityLevel), ImmittanceCalculator.GetImmittance(intensity.Impedance, intensity.Phase, reflex.AdmittanceStatus)) { ReflexResult = reflex.ReflexResult });

                // Each parsed sample becomes an XyPair of time in seconds, impedance and phase,
                // added in sample order.
                foreach (var trace in points)
                    reflex.Add(new XyPair(trace.Time.Seconds, trace.Impedance, trace.Phase));

                reflexes.Add(reflex);
            }

            // Returns an empty list only when the group has no items and its result is not Error.
            return reflexes;
        }

        /// <summary>
        /// Returns null when the client, session, test data set or reflex data set is missing. It
        /// returns an empty list when no group is of growth type.
        /// </summary>
        public static IEnumerable<ReflexGrowthTympanometry> FindGrowthReflex(Client client)
        {
            var reflexDatas = client?.Session?.TestDataSet?.ReflexDataSet;
            if (reflexDatas == null) return null;

            var tso = client.Session.TestDataSettings.ReflexDataSettings.TimeScalings;
            var admitScale = client.Session.TestDataSettings.ReflexDataSettings.AdmittanceScalings;
            var admitStatus = client.Session.TestDataSettings.ReflexDataSettings.Admittance;
            var contraEar = GetContralateralEarSide(client.Session.TestDataSettings.TestDataContralateralEarSide);

            var growth = new List<ReflexGrowthTympanometry>();
            // Only growth groups are converted here, and each one yields exactly one growth
            // entity.
            foreach (var dataGroup in reflexDatas.Where(dataGroup => dataGroup.ReflexType == ReflexType.Growth))
            {
                // Uses the same per-probe-tone lookups as GetThresholdData, so the growth chart
                // and its threshold entities get the same axis and cursor values.
                var ts = tso.FirstOrDefault(x => Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
                var inverted = dataGroup.Inversions == null ? null : dataGroup.Inversions.FirstOrDefault(iv => iv.ProbeFrequency.Equals(dataGroup.ProbeToneFrequency));

                var cursorValue = new Millisecond(15000);
                if (ts != null && ts.Scaling > 0)
                    cursorValue = new Millisecond(Convert.ToInt32(ts.Scaling));

                var scaleData = admitScale.FirstOrDefault(x => Equals(x.ProbeToneFrequency, dataGroup.ProbeToneFrequency));
                var yAxisScale = default(YAxisScaleReflex);
                if (scaleData != null)
                {
                    if (scaleData.Scaling > 0)
                        yAxisScale = YAxisScaleReflex.Values.FirstOrDefault(y => Equals(y.MaximumValue, scaleData.Scaling));

                    if (scaleData.Scaling < 0)
                        yAxisScale = YAxisScaleReflex.Values.FirstOrDefault(y => Equals(y.MinimumValue, scaleData.Scaling));
                }

                if (yAxisScale == null)
                    yAxisScale = YAxisScaleReflex.DefaultValue;

                // XAxisMaximum takes the raw scaling even when it is zero or negative, while the
                // cursor needs a positive scaling. A scaling of 0 gives an XAxisMaximum of 0 but a
                // 15000 ms cursor.
                var reflex = new ReflexGrowthTympanometry
                {
                    CreationDate = dataGroup.TestTime,
                    ReflexResult = GetReflexTestResults(dataGroup.ReflexResult),
                    Ear = GetEar(dataGroup.EarSide),
                    ProbeTone = GetProbeTone(dataGroup.ProbeToneFrequency),
                    ExaminerName = new ShortText(client.Session.Examiner),
                    Reliability = new ShortText(client.Session.Reliability),
                    YAxisMinimum = yAxisScale.MinimumValue,
                    YAxisMaximum = yAxisScale.MaximumValue,
                    XAxisMaximum = ts != null ? ts.Scaling : 15000,
                    CursorXValue = cursorValue,
                    Inverted = inverted != null && inverted.Inverted,
                    AdmittanceStatus = GetAdmittanceStatus(admitStatus),
                    ContralateralEarSide = contraEar,
                    OriginatingDevice = TympanometerTypes.TympStarPro,
                    ThresholdSeek = dataGroup.ThresholdSeek ? OnOff.On : OnOff.Off
                };

                // Materialized into a list because the sequence is searched again below for the
                // marked entry.
                var thresholdTympanometries = new List<ReflexThresholdTympanometry>(GetThresholdData(client, dataGroup));
                reflex.AddReflexes(thresholdTympanometries);

                // Prefers the entity whose item Guid matched the group's threshold, otherwise the
                // last entry in Reflexes, which is null when there is none.
                var threshold = thresholdTympanometries.FirstOrDefault(x => x.Marked) ?? reflex.Reflexes.LastOrDefault();

                // Pressure stays null when no threshold entity was found.
                reflex.Pressure = threshold?.Pressure;

                growth.Add(reflex);
            }
            return growth;
        }
    }
}
