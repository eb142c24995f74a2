/*
 * Converts TympStar Pro XML data, held in the Two_Zero types, into tympanometry domain models for
 * multi-frequency and ETF intact tests. StoreMultiHzRawTympanometries and
 * StoreMultiHzLiveTympanometry copy each raw tympanogram's volume, gradients, start pressure,
 * peaks and parsed XY points into a MultiHzRawTympanometry. BuildMultiHzSavedTympanometry then
 * joins one of those raw results with a saved tymp's axis scaling and the session's device
 * details, producing a standard tympanometry with a single diagnostic line. FindEtfIntact walks
 * the session's ETF intact groups and builds one tympanometry per group, with one diagnostic line
 * per item. Every public method catches exceptions and logs them through Logger instead of
 * throwing, then returns null, an empty list or a placeholder.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using NLog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {

        /// <summary>
        /// Builds a saved multi-Hz tympanometry from two sources. The raw data supplies volume,
        /// start pressure, peaks and points. The saved data supplies frequency, axis scaling,
        /// compensation and admittance. The client supplies the device and session fields. A null
        /// in either data argument returns null. Any exception returns a placeholder object
        /// instead.
        /// </summary>
        public static MultiHzStandardTympanometry BuildMultiHzSavedTympanometry(Two_Zero.Client client,
            Two_Zero.MultiHzDataGroup dataGroup, Two_Zero.MultiHzSavedTympData savedTympData,
            MultiHzRawTympanometry rawTympData, int index)
        {
            // Only the two data arguments are checked here. A null client or dataGroup throws
            // further down, is caught, and yields the placeholder.
            if (savedTympData == null || rawTympData == null) return null;
            try
            {
                Two_Zero.AxisScaling savedTympXAxisScaling = savedTympData.DataScaling.XAxisScaling;
                double xMin = savedTympXAxisScaling.Min;
                double xMax = savedTympXAxisScaling.Max;
                // ToFirstTick reads the label positions. If it returns NaN, the initializer below
                // falls back to the axis minimum.
                double xFirstTick = ToFirstTick(savedTympXAxisScaling.Labels.Positions.Values);
                Two_Zero.AxisScaling savedTympYAxisScaling = savedTympData.DataScaling.YAxisScaling;
                double yMin = savedTympYAxisScaling.Min;
                double yMax = savedTympYAxisScaling.Max;
                double yFirstTick = ToFirstTick(savedTympYAxisScaling.Labels.Positions.Values);
                // The calibration date is parsed with the invariant culture. A null or unparseable
                // value throws, which also ends in the placeholder.
                DateTime lastCal = DateTime.Parse(client.Session.DeviceInfo.LastCalDate, System.Globalization.CultureInfo.InvariantCulture);

                // The probe tone key is the frequency text plus "Hz", so a Frequency of 1000 looks
                // up "1000Hz". The Equals(…, double.NaN) checks below work because object.Equals
                // on boxed doubles treats NaN as equal to NaN, where == would not.
                var savedTympanometry = new MultiHzStandardTympanometry
                {
                    Ear = GetEar(dataGroup.EarSide),
                    MultiHzProbeTone = GetMultiHzProbeTone(Convert.ToString(savedTympData.Frequency) + "Hz"),
                    CreationDate = dataGroup.TestTime,
                    EarCanalVolumeOrC1 = rawTympData.Volume,
                    GradientStatus = GradientStatus.Off,
                    StartPressure = rawTympData.StartPressure,
                    YAxisMinimum = yMin,
                    YAxisMaximum = yMax,
                    OrigYScaleRange = new ScaleRange(yMin, yMax),
                    YAxisFirstTick = Convert.ToDecimal(Equals(yFirstTick, double.NaN) ? savedTympYAxisScaling.Min : yFirstTick),
                    YAxisTickInterval = ToTickInterval(savedTympYAxisScaling.Labels.Positions.Values),
                    XAxisMinimum = xMin,
                    XAxisMaximum = xMax,
                    XAxisFirstTick = Convert.ToDecimal(Equals(xFirstTick, double.NaN) ? savedTympXAxisScaling.Min : xFirstTick),
                    XAxisTickInterval = ToTickInterval(savedTympXAxisScaling.Labels.Positions.Values),
                    BaselineStatus = savedTympData.Compensated ? OnOff.On : OnOff.Off,
                    InstrumentDescription = new ShortText(client?.Session?.DeviceInfo?.DeviceName),
                    InstrumentSerialNumber = new ShortText(client?.Session?.DeviceInfo?.Serial),
                    OriginatingDevice = TympanometerTypes.TympStarPro,
                    ProbeSerialNumber = client?.Session.ProbeSerialNumber,
                    ExaminerName = new ShortText(client?.Session.Examiner),
                    Reliability = new ShortText(client?.Session.Reliability),
                    AdmittanceStatus = GetAdmittanceStatus(savedTympData.Admittance),
                    InstrumentCalibrationDate = lastCal,
                    OrigBaselineStatus = savedTympData.Compensated ? OnOff.On : OnOff.Off,
                };
                // Indexes 1 to 3 pick the saved subtest slot. Any other index leaves
                // MultiHzSubTestType at its default.
                if (index == 1) savedTympanometry.MultiHzSubTestType = MultiHzSubTestType.SavedTymp1;
                if (index == 2) savedTympanometry.MultiHzSubTestType = MultiHzSubTestType.SavedTymp2;
                if (index == 3) savedTympanometry.MultiHzSubTestType = MultiHzSubTestType.SavedTymp3;
                IxtadorTympanometry.Domain.Model.PressureRange pressureRange = GetPressureRange(dataGroup.PressureRange);
                PressureRate sweepRate = GetSweepRate(dataGroup.SweepRate);

                // The diagnostic line's volume, gradients and test time come from the raw tymp,
                // not from the saved data.
                var diagnosticLine = new DiagnosticLine
                {
                    TestDateTime = rawTympData.TestTime,
                    Volume = rawTympData.Volume,
                    VolumeGradient = rawTympData.VolumeGradient,
                    PressureGradient = rawTympData.PressureGradient,
                    GradientStatus = GradientStatus.Off,
                };
                // GradientStatus was just set to Off, so this check always passes and Gradient is
                // always cleared.
                if (Equals(diagnosticLine.GradientStatus, GradientStatus.Off)) diagnosticLine.Gradient = null;
                // Peaks are gathered into a local list so the first one can be read. The same raw
                // peaks are added to the line again below.
                List<TympanometryPeak> peaks = new List<TympanometryPeak>();

                foreach (TympanometryPeak tympanometryPeakPoint in rawTympData.Peaks)
                {
                    peaks.Add(tympanometryPeakPoint);
                }
                diagnosticLine.AdmittanceStatus = GetAdmittanceStatus(savedTympData.Admittance);
                // Peak compliance and pressure come from the first peak only. An empty peak list
                // leaves them unset.
                if (peaks.Count > 0)
                {
                    diagnosticLine.PeakCompliance = peaks[0].Impedance;
                    diagnosticLine.PeakPressure = peaks[0].Pressure;
                }
                diagnosticLine.PressureRange = pressureRange;
                diagnosticLine.PressureRate = sweepRate;
                // GetTestDirection turns the direction text stored by the raw converters back into
                // the enum. Any value other than NegativeToPositive is treated as
                // PositiveToNegative.
                diagnosticLine.SweepDirection = GetTestDirection(rawTympData.TestDirection) ==
                                                Two_Zero.TestDirection.NegativeToPositive
                    ? SweepDirection.NegativeToPositive
                    : SweepDirection.PositiveToNegative;
                diagnosticLine.TympanogramSubTypeY = string.Empty;
                diagnosticLine.TympanogramSubTypeY = string.Empty;
                diagnosticLine.TympanogramTypeBg = string.Empty;

                foreach (TympanometryPeak peakPoint in rawTympData.Peaks)
                {
                    diagnosticLine.Add(peakPoint);
                }
                // Null points are skipped, so the line holds only the pairs that parsed.
                foreach (XyPair xyPoint in rawTympData.XyPoints)
                {
                    if (xyPoint != null)
                    {
                        diagnosticLine.Add(xyPoint);
                    }
                }

                // The returned tympanometry always contains exactly one diagnostic line.
                savedTympanometry.Add(diagnosticLine);

                return savedTympanometry;
            }
            catch (Exception exception)
            {
                // The exception message is logged and control falls through to the placeholder
                // below.
                Logger.Error("FindMultiHzStandardTympanometry exception: " + exception.Message);
            }

            // The placeholder has an invalid probe tone and admittance B. Callers get a non-null
            // object on failure, but only when both data arguments were non-null.
            return new MultiHzStandardTympanometry
            {
                AdmittanceStatus = AdmittanceStatus.B,
                MultiHzProbeTone = MultiHzProbeTone.InvalidMultiHzProbeTone,
                BaselineStatus = OnOff.Off
            };
        }

        /// <summary>
        /// Always returns a new empty list; the client argument is never read.
        /// </summary>
        public static IEnumerable<MultiHzLiveTympanometry> StoreMultiHzLiveTympanometries(Two_Zero.Client client)
        {
            try
            {
                return new List<MultiHzLiveTympanometry>();
            }
            catch (Exception exception)
            {
                Logger.Error("FindMultiHzLiveTympanometries exception: " + exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Builds one raw tympanometry per entry in MultiHzRawTympDatas, in source order. A null
        /// group returns null. An exception in any entry discards the whole list and returns null.
        /// </summary>
        public static IEnumerable<MultiHzRawTympanometry> StoreMultiHzRawTympanometries(Two_Zero.MultiHzDataGroup datagroup)
        {
            if (datagroup == null) return null;
            try
            {
                var tympanometryList = new ObservableCollection<MultiHzRawTympanometry>();
                foreach (var singleFrequencyRawTymp in datagroup.MultiHzRawTympDatas)
                {
                    Two_Zero.MultiHzTympanometryData data = singleFrequencyRawTymp.MultiHzTympanometryData;
                    MultiHzRawTympanometry multiHzTymp = new MultiHzRawTympanometry();
                    multiHzTymp.Ear = GetEar(data.EarSide);
                    multiHzTymp.TestTime = data.TestTime;
                    // Unlike the saved-tymp path, the frequency string is passed to the lookup
                    // unchanged, with no "Hz" suffix appended.
                    multiHzTymp.MultiHzProbeTone = GetMultiHzProbeTone(data.ProbeToneFrequency);
                    // TestType and TestDirection are stored as enum names.
                    // BuildMultiHzSavedTympanometry reads the direction back through
                    // GetTestDirection.
                    multiHzTymp.TestType = data.TestType.ToString();
                    multiHzTymp.Volume = Convert.ToDouble(data.Volume);
                    multiHzTymp.VolumeGradient = Convert.ToDouble(data.VolumeGradient);
                    multiHzTymp.PressureGradient = Convert.ToDouble(data.PressureGradient);
                    multiHzTymp.TestDirection = data.TestDirection.ToString();
                    // The start pressure is wrapped in a new Pressure built from the raw value.
                    multiHzTymp.StartPressure = new Pressure(data.StartPressure);

                    ObservableCollection<TympanometryPeak> Peaks = new ObservableCollection<TympanometryPeak>();
                    foreach (var peak in singleFrequencyRawTymp.MultiHzTympanometryData.Peaks)
                    {
                        // Each peak is converted in the order the device listed it. The first peak
                        // later becomes the diagnostic line's summary.
                        Peaks.Add(ToPeakPoint(peak));
                    }
                    multiHzTymp.Peaks = Peaks;

                    // ConvertPointsToList splits the point data into strings, and ToXyPair parses
                    // each one. Entries that fail to parse come back null and are dropped below.
                    List<string> multiHzRawTympPoints = ConvertPointsToList(singleFrequencyRawTymp.MultiHzTympanometryData.Points).ToList();

                    ObservableCollection<XyPair> XyPairs = new ObservableCollection<XyPair>();

                    foreach (var tymp in multiHzRawTympPoints)
                    {
                        XyPair xypoint = ToXyPair(tymp);
                        if (xypoint != null)
                        {
                            XyPairs.Add(xypoint);
                        }
                    }

                    multiHzTymp.XyPoints = XyPairs;

                    tympanometryList.Add(multiHzTymp);

                }
                return tympanometryList;
            }
            catch (Exception exception)
            {
                Logger.Error("FindMultiHzRawTympanometries exception: " + exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Applies the same mapping as the raw list, but to the group's single live tympanogram. If
        /// MultiHzLiveTympData is missing, the access throws, is caught and logged, and the method
        /// returns null.
        /// </summary>
        public static MultiHzRawTympanometry StoreMultiHzLiveTympanometry(Two_Zero.MultiHzDataGroup datagroup)
        {
            if (datagroup == null) return null;
            try
            {
                Two_Zero.MultiHzTympanometryData data = datagroup.MultiHzLiveTympData.MultiHzTympanometryData;
                MultiHzRawTympanometry multiHzTymp = new MultiHzRawTympanometry();
                multiHzTymp.Ear = GetEar(data.EarSide);
                multiHzTymp.TestTime = data.TestTime;
                multiHzTymp.MultiHzProbeTone = GetMultiHzProbeTone(data.ProbeToneFrequency);
                multiHzTymp.TestType = data.TestType.ToString();
                multiHzTymp.Volume = Convert.ToDouble(data.Volume);
                multiHzTymp.VolumeGradient = Convert.ToDouble(data.VolumeGradient);
                multiHzTymp.PressureGradient = Convert.ToDouble(data.PressureGradient);
                multiHzTymp.TestDirection = data.TestDirection.ToString();
                multiHzTymp.StartPressure = new Pressure(data.StartPressure);

                ObservableCollection<TympanometryPeak> Peaks = new ObservableCollection<TympanometryPeak>();
                // Peaks keep device order here too, so callers can treat index 0 as the primary
                // peak.
                foreach (var peak in data.Peaks)
                {
                    Peaks.Add(ToPeakPoint(peak));
                }
                multiHzTymp.Peaks = Peaks;

                // Points go through the same string split and parse as the raw list, and
                // unparseable entries are filtered out.
                List<string> multiHzRawTympPoints = ConvertPointsToList(data.Points).ToList();

                ObservableCollection<XyPair> XyPairs = new ObservableCollection<XyPair>();

                foreach (var tymp in multiHzRawTympPoints)
                {
                    XyPair xypoint = ToXyPair(tymp);
                    if (xypoint != null)
                    {
                        XyPairs.Add(xypoint);
                    }
                }

                multiHzTymp.XyPoints = XyPairs;


                return multiHzTymp;
            }
            catch (Exception exception)
            {
                Logger.Error("StoreMultiHzLiveTympanometry exception: " + exception.Message);
            }

            return null;

        }

        /// <summary>
        /// Scans MultiHzProbeToneMapper for the first tuple whose key equals the given text
        /// exactly. String matching is case-sensitive. With no match, FirstOrDefault returns the
        /// enum's default value rather than throwing.
        /// </summary>
        private static MultiHzProbeTone GetMultiHzProbeTone(string frequency)
        {
            return MultiHzProbeToneMapper.Where(tuple => Equals(tuple.Item1, frequency)).Select(tuple => tuple.Item2).FirstOrDefault();
        }


        #region || EtfIntact ||

        /// <summary>
        /// Returns null when the client, session or ETF data set is missing, or on any exception.
        /// Otherwise it returns one tympanometry per selected group.
        /// </summary>
        public static IEnumerable<EtfIntactTympanometry> FindEtfIntact(Two_Zero.Client client)
        {
            try
            {
                Two_Zero.EtfIntactDataGroup[] data = client?.Session?.TestDataSet?.EtfIntactDataSet;
                if (data == null) return null;

                List<EtfIntactTympanometry> tymps = new List<EtfIntactTympanometry>();
                // The raw session gradient drives the per-line switch below. Its converted status
                // is stored on the tympanometry and on every line. A missing TestDataSettings
                // throws and ends in null.
                Two_Zero.Gradient sessionGradient = client.Session.TestDataSettings.TympanometryDataSettings.Gradient;
                GradientStatus tympGradient = GetGradientStatus(client.Session.TestDataSettings.TympanometryDataSettings.Gradient);

                foreach (Two_Zero.EtfIntactDataGroup etfIntactDataGroup in data)
                {
                    // When there is more than one group, only marked groups are kept; a single
                    // group is used whether or not it is marked. For example, three groups with
                    // only the second marked give one result, and two unmarked groups give an
                    // empty list.
                    if (data.Count() > 1 && !etfIntactDataGroup.Marked) continue;
                    double etfVolume = double.NaN;
                    // The volume starts as NaN when the group has no items. The item loop below
                    // overwrites it.
                    if (etfIntactDataGroup.Items.Any()) etfVolume = etfIntactDataGroup.Items[0].Volume;

                    Two_Zero.AxisScaling yAxisScaling = etfIntactDataGroup.DataScaling.YAxisScaling;
                    Two_Zero.AxisScaling xAxisScaling = etfIntactDataGroup.DataScaling.XAxisScaling;
                    Two_Zero.EtfIntactData etfData = etfIntactDataGroup.Items.FirstOrDefault();
                    // The start pressure comes from the first item. A group with no items gets a
                    // null start pressure.
                    Pressure startPressure = etfData != null ? new Pressure(etfData.StartPressure) : null;

                    // Tick intervals here come from the Ticks positions, not the Labels used in
                    // the multi-Hz path. The first-tick fields are left unset.
                    EtfIntactTympanometry etfIntactTymp = new EtfIntactTympanometry(etfIntactDataGroup.Compensated ? OnOff.On : OnOff.Off)
                    {
                        Ear = GetEar(etfIntactDataGroup.EarSide),
                        ProbeTone = GetProbeTone(etfIntactDataGroup.ProbeToneFrequency),
                        CreationDate = etfIntactDataGroup.TestTime,
                        EarCanalVolumeOrC1 = etfVolume,
                        GradientStatus = tympGradient,
                        StartPressure = startPressure,
                        YAxisMinimum = yAxisScaling.Min,
                        YAxisMaximum = yAxisScaling.Max,
                        OrigYScaleRange = new ScaleRange(yAxisScaling.Min, yAxisScaling.Max),
                        YAxisTickInterval = ToTickInterval(yAxisScaling.Ticks.Positions.Values),
                        XAxisMinimum = xAxisScaling.Min,
                        XAxisMaximum = xAxisScaling.Max,
                        XAxisTickInterval = ToTickInterval(xAxisScaling.Ticks.Positions.Values),
                        AutoSequence = OnOff.Off,
                        BaselineStatus = etfIntactDataGroup.Compensated ? OnOff.On : OnOff.Off,
                        InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName),
                        InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial),
                        OriginatingDevice = TympanometerTypes.TympStarPro,
                        ProbeSerialNumber = client.Session.ProbeSerialNumber,
                        ExaminerName = new ShortText(client.Session.Examiner),
                        Reliability = new ShortText(client.Session.Reliability)
                    };
                    // Only PositiveTail, NegativeTail and Auto are mapped. Any other value leaves
                    // BaselineConfiguration at the constructor's default.
                    if (Equals(etfIntactDataGroup.BaselineConfiguration, Two_Zero.BaselineConfiguration.PositiveTail)) etfIntactTymp.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.PositiveTail;
                    else if (Equals(etfIntactDataGroup.BaselineConfiguration, Two_Zero.BaselineConfiguration.NegativeTail)) etfIntactTymp.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.NegativeTail;
                    else if (Equals(etfIntactDataGroup.BaselineConfiguration, Two_Zero.BaselineConfiguration.Auto)) etfIntactTymp.BaselineConfiguration = IxtadorTympanometry.Domain.Model.BaselineConfiguration.Auto;

                    // The range is Wide when the X maximum is within 1 of 400. For example, 399.5
                    // gives Wide, while 300 or 401.2 gives Normal.
                    IxtadorTympanometry.Domain.Model.PressureRange pressureRange = Math.Abs(etfIntactDataGroup.DataScaling.XAxisScaling.Max - 400d) < 1 ? IxtadorTympanometry.Domain.Model.PressureRange.Wide : IxtadorTympanometry.Domain.Model.PressureRange.Normal;
                    PressureRate sweepRate = GetSweepRate(etfIntactDataGroup.SweepRate);
                    foreach (Two_Zero.EtfIntactData etfIntactData in etfIntactDataGroup.Items)
                    {
                        // Each item overwrites the volume, rounded to one decimal, so the last
                        // item's value wins. For example, 1.26 becomes 1.3.
                        etfIntactTymp.EarCanalVolumeOrC1 = Math.Round(etfIntactData.Volume, 1);
                        DiagnosticLine diagnosticLine = new DiagnosticLine
                        {
                            Volume = etfIntactData.Volume,
                            VolumeGradient = etfIntactData.VolumeGradient,
                            PressureGradient = etfIntactData.PressureGradient,
                            GradientStatus = tympGradient,
                            AdmittanceStatus = GetAdmittanceStatus(etfIntactDataGroup.Admittance),
                            PressureRange = pressureRange,
                            PressureRate = sweepRate,
                            SweepDirection =
                                etfIntactData.TestDirection == Two_Zero.TestDirection.NegativeToPositive
                                    ? SweepDirection.NegativeToPositive
                                    : SweepDirection.PositiveToNegative
                        };

                        // Values of the session gradient other than the three listed leave
                        // Gradient untouched.
                        switch (sessionGradient)
                        {
                            case Two_Zero.Gradient.Off:
                                diagnosticLine.Gradient = null;
                                break;
                            case Two_Zero.Gradient.Ratio:
                                // The cast truncates toward zero, so a gradient of 0.8 is stored
                                // as 0 and -1.7 as -1. Ratio takes its value from VolumeGradient
                                // and TympWidth from PressureGradient.
                                diagnosticLine.Gradient = (int)etfIntactData.VolumeGradient;
                                break;
                            case Two_Zero.Gradient.TympWidth:
                                diagnosticLine.Gradient = (int)etfIntactData.PressureGradient;
                                break;
                        }

                        // Acquire other tympanogram values and add to the tympanogram
                        List<TympanometryPeak> peaks = new List<TympanometryPeak>();
                        // ToPeakPoint converts each device peak. The list's first entry then
                        // supplies the line's peak compliance and pressure.
                        foreach (Two_Zero.TympanometryPeak peakPoint in etfIntactData.Peaks) peaks.Add(ToPeakPoint(peakPoint));
                        // The first peak gives the line's summary; an item with no peaks leaves
                        // it unset.
                        if (peaks.Count > 0)
                        {
                            diagnosticLine.PeakCompliance = peaks[0].Impedance;
                            diagnosticLine.PeakPressure = peaks[0].Pressure;
                        }
                        // Each peak is re-created from its four fields before being added to the
                        // line.
                        foreach (TympanometryPeak peakPoint in peaks) diagnosticLine.Add(new TympanometryPeak(peakPoint.Admittance, peakPoint.Pressure, peakPoint.Impedance, peakPoint.Phase));

                        // Acquire all the XY pairs
                        foreach (string tempPoint in ConvertPointsToList(etfIntactData.Points))
                        {
                            // Unparseable points return null and are not added, as in the multi-Hz
                            // paths.
                            XyPair xyPair = ToXyPair(tempPoint);
                            if (xyPair != null) diagnosticLine.Add(xyPair);
                        }

                        // Acquire all admittance shifts
                        foreach (Two_Zero.Shift shift in etfIntactData.Shifts)
                        {
                            // Each shift keeps its own admittance status, independent of the
                            // group's admittance.
                            AdmittanceStatus admittanceStatus = GetAdmittanceStatus(shift.Admittance);
                            // A NaN Dapa gives a null pressure. Any other value is truncated
                            // toward zero, so -25.9 becomes -25.
                            Pressure shiftPressure = double.IsNaN(shift.Dapa) ? null : new Pressure((int)shift.Dapa);
                            diagnosticLine.Add(new EtfShift(admittanceStatus, shiftPressure));
                        }

                        // Add the tympanogram to the overall Tympanometry
                        etfIntactTymp.Add(diagnosticLine);
                    }
                    // A group with no items is still added, with no diagnostic lines.
                    tymps.Add(etfIntactTymp);
                }
                return tymps;
            }
            catch (Exception exception)
            {
                // The whole exception is logged. A failure in any group discards every result
                // built so far, and the method returns null.
                Logger.Error(exception);
            }
            return null;
        }

        #endregion



    }

}
