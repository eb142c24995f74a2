/*
 * Converts TympStar Pro XML data into domain models: wideband norm graph lines and multi-frequency
 * tympanometry records. BuildNormDataLines reads the value type of the first norm point to choose
 * one, two or four lines, and GetWideBandNormGraphLine builds each line from the value at one
 * index across all points. FindMultiHzTympanometries walks each multi-Hz data group in the
 * client's session. It stores the raw recordings first and then hands them to the standard, delta,
 * resonance and saved builders. The standard builder runs before the delta builder because the
 * delta receives the peak pressure from the standard's first line.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using NLog;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using TympanometryPeak = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {

        /// <summary>
        /// Returns null when the norm data or its point list is null, when the list is empty, or
        /// when the first point's value type is not MonoPoint, DualPoint or QuadPoint. Otherwise it
        /// returns one line per value slot, each tagged with the line type that matches its slot.
        /// </summary>
        public static List<WideBandGraphLine> BuildNormDataLines(WBNorm normData, WbAbsGraphType graphType)
        {

            var graphLines = new List<WideBandGraphLine>();

            if (normData?.PointList == null)
            {
                return null;
            }

            if (normData.PointList.ToList().Count == 0)
            {
                return null;
            }

            // The first point's type alone sets the line count for the whole list. Points that
            // carry fewer values are skipped for the missing slots inside
            // GetWideBandNormGraphLine.
            var normDataType = normData.PointList.ToList()[0].ValuesType;

            // -1 marks an unrecognised value type and causes the null return below.
            var graphCount = -1;

            if (Equals(normDataType, WideBandNormDataPointType.MonoPoint))
            {
                graphCount = 1;
            }

            if (Equals(normDataType, WideBandNormDataPointType.DualPoint))
            {
                graphCount = 2;
            }

            if (Equals(normDataType, WideBandNormDataPointType.QuadPoint))
            {
                graphCount = 4;
            }

            if (graphCount == -1)
            {
                return null;
            }


            for (var i = 0; i < graphCount; i++)
            {
                var graphLine = GetWideBandNormGraphLine(normData.PointList.ToList(), i, graphType);

                if (graphCount == 1)
                {
                    graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormMonoLine;
                }

                if (graphCount == 2)
                {
                    if (i == 0)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormDualDataLine1;
                    }

                    if (i == 1)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormDualDataLine2;
                    }
                }

                if (graphCount == 4)
                {
                    if (i == 0)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormQuadDataLine1;
                    }

                    if (i == 1)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormQuadDataLine2;
                    }

                    if (i == 2)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormQuadDataLine3;
                    }

                    if (i == 3)
                    {
                        graphLine.WbAbsGraphLineType = WbAbsGraphLineType.NormQuadDataLine4;
                    }
                }

                graphLines.Add(graphLine);
            }

            if (graphLines.Count <= 0)
            {
                return null;
            }

            return graphLines;
        }

        /// <summary>
        /// Builds one graph line with frequency on X and the value at normIndex, scaled to a
        /// percentage, on Y. For a Reflectance graph the value is first inverted. For example, a
        /// stored 0.3 gives Y = 30 on other graph types and Y = (1 - 0.3) * 100 = 70 on
        /// Reflectance. Returns null for a null or empty point list.
        /// </summary>
        public static WideBandGraphLine GetWideBandNormGraphLine(List<WideBandNormDataPoint> normDataPoints, int normIndex,
            WbAbsGraphType graphType)
        {
            if (normDataPoints == null || normDataPoints.Count == 0)
            {
                return null;
            }

            var wbTemp = new WideBandGraphLine();
            var lineXyPointList = new List<XyPair>();

            foreach (var point in normDataPoints)
            {
                var freq = point.Frequency;

                // A point with too few values is skipped, so the line can have fewer points than
                // the list.
                if (normIndex < point.Values.ToList().Count)
                {
                    var val = point.Values.ToList()[normIndex];
                    if (Equals(graphType, WbAbsGraphType.Reflectance))
                    {
                        val = 1 - val;
                    }

                    var pair = new XyPair()
                    {
                        X = freq,
                        Y = val * 100
                    };

                    lineXyPointList.Add(pair);
                }
            }

            // Null when no point had a value at normIndex.
            if (lineXyPointList.Count <= 0)
            {
                return null;
            }

            wbTemp.Add(lineXyPointList);

            return wbTemp;
        }

        /// <summary>
        /// Returns null when the session has no multi-Hz data set. Otherwise it returns one
        /// MultiHzTympanometry per data group. If an exception occurs, it logs the exception and
        /// returns the groups completed so far; the group being built is dropped because it is
        /// added only at the end of the loop body.
        /// </summary>
        public static IEnumerable<MultiHzTympanometry> FindMultiHzTympanometries(Client client)
        {
            var multiHzTympanometryList = new List<MultiHzTympanometry>();

            try
            {
                if (client?.Session?.TestDataSet?.MultiHzDataSet == null)
                {
                    return null;
                }

                foreach (var dataGroup in client.Session.TestDataSet.MultiHzDataSet)
                {
                    var multiHzTympanometry = new MultiHzTympanometry
                    {
                        ExaminerName = new ShortText(client.Session.Examiner),
                        CreationDate = dataGroup.TestTime,
                        OriginatingDevice = TympanometerTypes.TympStarPro,
                        Ear = GetEar(dataGroup.EarSide),
                        IsComplete = dataGroup.IsComplete,
                        StartPressure = new Pressure(dataGroup.StartPressure),
                        ClientAge = GetClientAge(dataGroup.ClientAge),
                        Frequencies = dataGroup.Frequencies
                    };

                    // The cast requires the stored collection to be an ObservableCollection. Any
                    // other type throws, which the catch below handles.
                    multiHzTympanometry.MultiHzRawTympanometries =
                        (ObservableCollection<MultiHzRawTympanometry>)StoreMultiHzRawTympanometries(dataGroup);

                    // The raw tympanometries must be stored before this call, because the
                    // standard, delta, resonance and saved builders all read them.
                    var standardMultiHzTympanometry = BuildMultiHzStandardTympanometry(client, dataGroup, multiHzTympanometry.MultiHzRawTympanometries);

                    multiHzTympanometry.StandardTympanometry = standardMultiHzTympanometry;

                    // If the standard tympanometry is null, the null-conditional chain passes null
                    // as the peak pressure.
                    multiHzTympanometry.Delta = BuildMultiHzDelta(client, dataGroup,
                        multiHzTympanometry.MultiHzRawTympanometries,
                        standardMultiHzTympanometry?.Lines?.ToList()[0]?.PeakPressure);

                    multiHzTympanometry.ResonanceTympanometry = BuildMultiHzResonanceTympanometry(client, dataGroup,
                        multiHzTympanometry.MultiHzRawTympanometries);

                    multiHzTympanometry.SavedTympanometries = BuildMultiHzSavedTympanometries(client, dataGroup,
                        multiHzTympanometry.MultiHzRawTympanometries);

                    multiHzTympanometry.MultiHzLiveTympanometry = StoreMultiHzLiveTympanometry(dataGroup);

                    multiHzTympanometryList.Add(multiHzTympanometry);
                }

                return multiHzTympanometryList;
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The partial list is returned after the
                // catch.
                Logger.Error($"FindMultiHzTympanometries exception: {ex.Message}");
            }

            return multiHzTympanometryList;
        }

        /// <summary>
        /// Builds the 226 Hz standard tympanogram from the group's standard data and the first raw
        /// recording with a 226 Hz probe tone. The result holds a single diagnostic line. Returns
        /// null when the group has no standard data, when no 226 Hz recording exists, or when any
        /// step throws, including parsing the calibration date.
        /// </summary>
        public static MultiHzStandardTympanometry BuildMultiHzStandardTympanometry(Client client,
            MultiHzDataGroup dataGroup, ObservableCollection<MultiHzRawTympanometry> multiHzRawTympanometries)
        {

            try
            {
                var tympData = dataGroup?.MultiHzStandardTympData;

                if (tympData == null)
                {
                    return null;
                }

                var tympLine = multiHzRawTympanometries.FirstOrDefault(multiHzRawTympanometry =>
                    Equals(multiHzRawTympanometry.MultiHzProbeTone, MultiHzProbeTone.Hz226));

                if (tympLine == null)
                {
                    return null;
                }

                var rawList = multiHzRawTympanometries.ToList();
                MultiHzRawTympanometry mtr = null;

                // mtr is the first 226 Hz raw recording. Its volume, start pressure, test time,
                // gradients, peaks and points feed the result.
                foreach (var multiHzRawTympanometry in rawList.Where(multiHzRawTympanometry => multiHzRawTympanometry.MultiHzProbeTone.Equals(MultiHzProbeTone.Hz226)))
                {
                    mtr = multiHzRawTympanometry;
                    break;
                }

                if (mtr == null)
                {
                    return null;
                }

                var xAxisScaling = dataGroup.MultiHzStandardTympData.DataScaling.XAxisScaling;
                var xMin = xAxisScaling.Min;
                var xMax = xAxisScaling.Max;
                // When the first tick comes out as NaN, the initializer below falls back to the
                // axis Min for the first tick.
                var xFirst = ToFirstTick(xAxisScaling.Labels.Positions.Values);

                var yAxisScaling = dataGroup.MultiHzStandardTympData.DataScaling.YAxisScaling;
                var yMin = yAxisScaling.Min;
                var yMax = yAxisScaling.Max;
                var yFirst = ToFirstTick(yAxisScaling.Labels.Positions.Values);

                // Parsed with the invariant culture, so the stored date text must be
                // culture-neutral. A missing or malformed value throws, and the method returns
                // null from the catch.
                var dt = DateTime.Parse(client.Session.DeviceInfo.LastCalDate, CultureInfo.InvariantCulture);


                // The probe tone is obtained by removing the spaces from the 226 Hz display text
                // and mapping that text back through GetMultiHzProbeTone. BaselineStatus and
                // OrigBaselineStatus are both taken from the Compensated flag.
                var standardMultiHzTym = new MultiHzStandardTympanometry
                {
                    Ear = GetEar(dataGroup.EarSide),

                    MultiHzProbeTone =
                        GetMultiHzProbeTone(MultiHzProbeTone.Hz226.LinguaFranca.Replace(" ", string.Empty)),

                    CreationDate = dataGroup.TestTime,
                    EarCanalVolumeOrC1 = mtr.Volume,
                    GradientStatus = GradientStatus.Off,
                    StartPressure = mtr.StartPressure,
                    YAxisMinimum = yMin,
                    YAxisMaximum = yMax,
                    OrigYScaleRange = new ScaleRange(yMin, yMax),
                    YAxisFirstTick = Convert.ToDecimal(Equals(yFirst, double.NaN) ? yAxisScaling.Min : yFirst),
                    YAxisTickInterval = ToTickInterval(yAxisScaling.Labels.Positions.Values),
                    XAxisMinimum = xMin,
                    XAxisMaximum = xMax,
                    XAxisFirstTick = Convert.ToDecimal(Equals(xFirst, double.NaN) ? xAxisScaling.Min : xFirst),
                    XAxisTickInterval = ToTickInterval(xAxisScaling.Labels.Positions.Values),
                    AutoSequence = OnOff.Off,
                    BaselineStatus = dataGroup.MultiHzStandardTympData.Compensated ? OnOff.On : OnOff.Off,
                    InstrumentDescription = new ShortText(client?.Session?.DeviceInfo?.DeviceName),
                    InstrumentSerialNumber = new ShortText(client?.Session?.DeviceInfo?.Serial),
                    OriginatingDevice = TympanometerTypes.TympStarPro,
                    ProbeSerialNumber = client.Session.ProbeSerialNumber,
                    ExaminerName = new ShortText(client.Session.Examiner),
                    Reliability = new ShortText(client.Session.Reliability),
                    AdmittanceStatus = GetAdmittanceStatus(tympData.Admittance),
                    InstrumentCalibrationDate = dt,
                    MultiHzSubTestType = MultiHzSubTestType.Standard,
                    OrigBaselineStatus = dataGroup.MultiHzStandardTympData.Compensated
                        ? OnOff.On
                        : OnOff.Off
                };

                var pressureRange =
                    GetPressureRange(dataGroup.PressureRange);

                var pressureRate =
                    GetSweepRate(dataGroup.SweepRate);

                // The diagnostic line carries the recording's volume and gradient values, with the
                // gradient display turned off.
                var diagnosticLine = new DiagnosticLine
                {
                    TestDateTime = mtr.TestTime,
                    Volume = mtr.Volume,
                    VolumeGradient = mtr.VolumeGradient,
                    PressureGradient = mtr.PressureGradient,
                    GradientStatus = GradientStatus.Off
                };

                // GradientStatus was set to Off just above, so Gradient is cleared to null here.
                if (Equals(diagnosticLine.GradientStatus, GradientStatus.Off))
                {
                    diagnosticLine.Gradient = null;
                }

                // The peaks are copied into a list so that the first one can be read by index
                // below.
                var mainPeaks = new List<TympanometryPeak>();

                foreach (var peak in mtr.Peaks)
                {
                    mainPeaks.Add(peak);
                }

                // Peak compliance and peak pressure are set only when the recording has at least
                // one peak. A flat recording keeps its curve data without them.


                diagnosticLine.AdmittanceStatus =
                    GetAdmittanceStatus(tympData.Admittance);

                if (mainPeaks.Count > 0)
                {
                    // The first peak in recording order is used. It is not necessarily the
                    // highest.
                    diagnosticLine.PeakCompliance = mainPeaks[0].Impedance;
                    diagnosticLine.PeakPressure = mainPeaks[0].Pressure;
                }
                diagnosticLine.PressureRange = pressureRange;
                diagnosticLine.PressureRate = pressureRate;
                // Every direction other than NegativeToPositive maps to PositiveToNegative.
                diagnosticLine.SweepDirection = GetTestDirection(mtr.TestDirection) ==
                                                  TestDirection.NegativeToPositive
                    ? SweepDirection.NegativeToPositive
                    : SweepDirection.PositiveToNegative;
                diagnosticLine.TympanogramSubTypeY = string.Empty;
                diagnosticLine.TympanogramSubTypeY = string.Empty;
                diagnosticLine.TympanogramTypeBg = string.Empty;

                // The peaks are also attached to the line itself, in addition to supplying the
                // peak compliance and peak pressure above.
                foreach (var tympanometryPeak in mtr.Peaks)
                {
                    diagnosticLine.Add(tympanometryPeak);
                }

                // Null points are skipped. The remaining points keep their recorded order.
                foreach (var point in mtr.XyPoints)
                {
                    if (point != null)
                    {
                        diagnosticLine.Add(point);
                    }
                }

                // The caller reads this single line as Lines[0] to take the peak pressure it
                // passes to the delta builder.
                standardMultiHzTym.Add(diagnosticLine);
                return standardMultiHzTym;
            }
            catch (Exception x)
            {
                // Only the message is logged, and the method then returns null.
                Logger.Error("FindMultiHzStandardTympanometry exception: " + x.Message);
            }

            return null;
        }
    }

}
