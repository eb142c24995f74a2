/*
 * Converts the wide band section of a parsed session into domain WideBandTympanometry objects, one
 * per data group and in file order. The norm list and the gradient setting are read once from the
 * data set and shared by every group. Baseline configuration, admittance and the user-tab helpers
 * are rebuilt for each group. Within a group, FrequencyList is set first, then the probe-tone
 * tympanograms, then the calculated absorbance rows whose pressures form PressureList.
 * Pressure-based curves find their row by matching pressure within 0.1, frequency-based curves
 * index FrequencyList, and user tabs build on the group's converted tympanograms, average peak and
 * norms.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
using BaselineConfiguration = ValbeLia.IxtadorTympanometry.Domain.Model.BaselineConfiguration;
using Client = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client;
using Gradient = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Gradient;
using TympanometryPeak = ValbeLia.IxtadorTympanometry.Domain.ModelEntities.TympanometryPeak;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        /// <summary>
        ///     Extracts a Wide Band tympanometry from the Load response OR Import.
        /// </summary>
        /// <param name="client">Client.</param>
        /// <returns>Wide Band tympanometries.</returns>
        public static IEnumerable<WideBandTympanometry> FindWideBandTympanometries(Client client)
        {
            // Builds one WideBandTympanometry per WbTympDataGroup, in file order. Returns null,
            // not an empty list, when the session has no wide band data set or no data groups, so
            // callers must check for null.
            var tympanometries = new List<WideBandTympanometry>();
            // The null-conditional chain treats a null client, Session or TestDataSet the same as
            // a missing wide band data set. For any of them the method returns null instead of
            // throwing, before any other field is read.
            if (client?.Session?.TestDataSet?.WbTympDataSet == null)
            {
                return null;
            }
            var wbTympDataSet = client.Session.TestDataSet.WbTympDataSet;
            // ToList takes one snapshot of the groups. Its Count later decides which tympanometry
            // receives the norm curves, so it counts every group in the file, whatever each group
            // contains.
            var wbTympDataGroups = wbTympDataSet.WbTympDataGroup?.ToList();

            // A group list that is present but empty passes this check. The loop below then never
            // runs, and the caller gets an empty list rather than null.
            if (wbTympDataGroups == null)
            {
                return null;
            }

            // A data set with no WbNorms element gives a null norm list here.
            var wbNormData = wbTympDataSet.WbNorms?.WbNorm;
            // DisplayPeaks is read once, and the same value is copied onto every tympanometry
            // built below, so all ears of one file share that setting.
            var displayPeaks = wbTympDataSet.DisplayPeaks;

            // Gradient defaults to Off when the file has no Gradient element. The status read here
            // is shared by every diagnostic line in every ear.
            var gradient = Gradient.Off;
            var gradStatus = GradientStatus.Off;

            if (client.Session?.TestDataSet?.WbTympDataSet?.Gradient != null)
            {
                // GetGradientStatus maps the file's value to the status stored on every
                // tympanogram and diagnostic line. The raw value kept in gradient decides, per
                // line, which measured gradient is stored. Both come from the same element, so
                // status and stored value agree for every line.
                gradStatus = GetGradientStatus(client.Session.TestDataSet.WbTympDataSet.Gradient);
                gradient = client.Session.TestDataSet.WbTympDataSet.Gradient;
            }

            // This is declared outside the group loop but reassigned for every group, so each ear
            // gets its own baseline configuration. Any value other than PositiveTail or
            // NegativeTail maps to Auto.
            BaselineConfiguration httBaselineConfiguration = BaselineConfiguration.Auto;

            // The norm list is built once and the same collection instance is handed to the
            // tympanometry that receives NormDatas. User tabs in every ear also look norms up in
            // it by Id.
            var wbNormDatasTemp = new ObservableCollection<WBNorm>();
            if (wbNormData != null)
            {
                foreach (var wbNorm in wbNormData)
                {
                    // Id must be a Guid string. new Guid throws for null or badly formatted input,
                    // and that stops the whole conversion. The parsed Id is what the absorbance
                    // and diff tabs later match their WbNormId against.
                    var aWbNorm = new WBNorm
                    {
                        Title = wbNorm.Title,
                        Description = wbNorm.Description,
                        ClientAge = wbNorm.ClientAge,
                        Id = new Guid(wbNorm.Id),
                        Version = wbNorm.Version
                    };

                    // Only one of these three casts can succeed for a given Item. The matching
                    // branch sets PointList. If Item is none of the three, PointList is left unset
                    // on that norm.
                    var wbNormDataQuadPointList = wbNorm.Item as WbNormDataQuadPointList;
                    var wbNormDataDualPointList = wbNorm.Item as WbNormDataDualPointList;
                    var wbNormDataMonoPointList = wbNorm.Item as WbNormDataMonoPointList;

                    // A fresh list is made for every norm, so two norms never share a point list,
                    // even when both use the quad format.
                    var aPointList = new List<WideBandNormDataPoint>();

                    if (wbNormDataQuadPointList != null)
                    {
                        // Each QuadPoint becomes one norm point, in file order, with its Frequency
                        // copied as it is. An empty QuadPoint list still sets PointList, to an
                        // empty list.
                        foreach (var aQuadPoint in wbNormDataQuadPointList.QuadPoint.ToList())
                        {
                            var point = new WideBandNormDataPoint()
                            {
                                Frequency = aQuadPoint.Frequency,
                                ValuesType = WideBandNormDataPointType.QuadPoint
                            };
                            // Values gets a new collection here. For a quad point with values 0.2,
                            // 0.4, 0.6 and 0.8, Values becomes [0.2, 0.4, 0.6, 0.8] and P1 to P4
                            // hold the same four numbers.
                            point.Values = new ObservableCollection<double>();
                            // A quad point needs at least four values. Value[0..3] are copied both
                            // into Values, in order, and into P1..P4, so Values[i] always equals
                            // the matching P(i+1).
                            point.Values.Add(aQuadPoint.Value[0]);
                            point.Values.Add(aQuadPoint.Value[1]);
                            point.Values.Add(aQuadPoint.Value[2]);
                            point.Values.Add(aQuadPoint.Value[3]);
                            point.P1 = aQuadPoint.Value[0];
                            point.P2 = aQuadPoint.Value[1];
                            point.P3 = aQuadPoint.Value[2];
                            point.P4 = aQuadPoint.Value[3];
                            aPointList.Add(point);
                        }
                        aWbNorm.PointList = aPointList;
                    }


                    var dualPointTempList = new List<WideBandNormDataPoint>();
                    // The dual branch follows the quad branch but reads only Value[0] and
                    // Value[1]. Each DualPoint must carry at least two values, and its Values ends
                    // up with exactly two entries.
                    if (wbNormDataDualPointList != null)
                    {
                        foreach (var aMonoPoint in wbNormDataDualPointList.DualPoint.ToList())
                        {
                            var point = new WideBandNormDataPoint()
                            {
                                Frequency = aMonoPoint.Frequency,
                                ValuesType = WideBandNormDataPointType.DualPoint
                            };

                            // For a dual point with values 0.3 and 0.7, Values is [0.3, 0.7], P1
                            // is 0.3, P2 is 0.7, and P3 and P4 are set to NaN just below.
                            point.Values = new ObservableCollection<double>();
                            point.Values.Add(aMonoPoint.Value[0]);
                            point.Values.Add(aMonoPoint.Value[1]);
                            point.P1 = aMonoPoint.Value[0];
                            point.P2 = aMonoPoint.Value[1];
                            // A dual point fills only P1 and P2. P3 and P4 are NaN so consumers
                            // can tell the unused slots from a real zero.
                            point.P3 = double.NaN;
                            point.P4 = double.NaN;
                            dualPointTempList.Add(point);
                        }
                        aWbNorm.PointList = dualPointTempList;
                    }


                    var monoPointTempList = new List<WideBandNormDataPoint>();

                    // In a mono list, Value is a single number rather than an array. Each point
                    // copies it once, into Values and into P1.
                    if (wbNormDataMonoPointList != null)
                    {
                        foreach (var aMonoPoint in wbNormDataMonoPointList.MonoPoint.ToList())
                        {
                            var point = new WideBandNormDataPoint()
                            {
                                Frequency = aMonoPoint.Frequency,
                                ValuesType = WideBandNormDataPointType.MonoPoint
                            };

                            // Values is replaced on the next lines anyway. A mono point ends up
                            // with a single-element Values and NaN in P2..P4.
                            if (point.Values == null)
                            {
                                point.Values = new ObservableCollection<double>();
                            }
                            // The one-element collection built here is what Values holds
                            // afterwards. For a mono value of 0.55, Values is [0.55] and P1 is
                            // 0.55.
                            var localPoints = new ObservableCollection<double>();
                            localPoints.Add(aMonoPoint.Value);
                            point.Values = localPoints;
                            point.P1 = aMonoPoint.Value;
                            point.P2 = double.NaN;
                            point.P3 = double.NaN;
                            point.P4 = double.NaN;
                            monoPointTempList.Add(point);
                        }
                        aWbNorm.PointList = monoPointTempList;
                    }

                    // Every norm is added, even one whose Item matched no point-list type. Its Id
                    // can then still be found by the tab lookups below, although it has no
                    // PointList.
                    wbNormDatasTemp.Add(aWbNorm);
                }
            }

            // This is always true here, because a null list has already returned above.
            if (wbTympDataGroups != null)
            {
                // Groups are converted independently. Only wbNormDatasTemp, displayPeaks, gradient
                // and gradStatus carry over between iterations; everything else is built fresh for
                // each group.
                foreach (WbTympDataGroup wbTympDataGroup in wbTympDataGroups)
                {
                    // Header fields come straight from the group. DeviceTestGuid is parsed with
                    // new Guid, so a missing or malformed Guid throws and aborts the conversion.
                    // The examiner comes from the session, so every ear in one session carries the
                    // same name.
                    var wideBandTympanometry = new WideBandTympanometry
                    {
                        Ear = GetEar(wbTympDataGroup.EarSide),
                        CreationDate = wbTympDataGroup.TestTime,
                        DeviceTestGuid = new Guid(wbTympDataGroup.Guid),
                        TestErrorCode = GetTestErrorCode(wbTympDataGroup.TestErrorCode),
                        IsComplete = wbTympDataGroup.IsComplete,
                        StartPressure = new Pressure(wbTympDataGroup.StartPressure),
                        PressureRange = GetPressureRange(wbTympDataGroup.PressureRange),
                        PressureRate = GetSweepRate(wbTympDataGroup.SweepRate),
                        ExaminerName = (string)new ShortText(client.Session.Examiner),
                        OriginatingDevice = TympanometerTypes.TympStarPro2,
                        ClientAge = GetClientAge(wbTympDataGroup.ClientAge),
                        DisplayPeaks = displayPeaks,
                    };

                    // The file's baseline value is compared with Equals against each tail value in
                    // turn. For example, a group marked NegativeTail fails the first test and
                    // passes the second, and every tympanogram of that group then gets
                    // NegativeTail.
                    if (Equals(wbTympDataGroup.BaselineConfiguration,
                            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineConfiguration
                                .PositiveTail))
                    {
                        httBaselineConfiguration = BaselineConfiguration.PositiveTail;
                    }
                    else if (Equals(wbTympDataGroup.BaselineConfiguration,
                                 ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineConfiguration
                                     .NegativeTail))
                    {
                        httBaselineConfiguration = BaselineConfiguration.NegativeTail;
                    }
                    else // ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.BaselineConfiguration.Auto;
                    {
                        httBaselineConfiguration = BaselineConfiguration.Auto;
                    }

                    // Norm curves are attached by group count. With one group, that group gets
                    // them. With two, only the Left ear gets them. With three or more groups, no
                    // tympanometry gets NormDatas.
                    switch (wbTympDataGroups.Count)
                    {
                        case 1: // RightEarOnly

                            wideBandTympanometry.NormDatas = wbNormDatasTemp;
                            break;

                        case 2: // BinauralTestResults

                            // Ear was set from the group's EarSide above, so this test depends on
                            // GetEar mapping that side to Ear.Left. The other ear of a two-group
                            // file is not given NormDatas here.
                            if (Equals(wideBandTympanometry.Ear, Ear.Left))
                            {
                                wideBandTympanometry.NormDatas = wbNormDatasTemp;
                            }
                            break;

                        default:
                            break;
                    }

                    // This must run before anything reads FrequencyList. Everything below
                    // (frequency-curve indexes, absorbance-vs-frequency lines, diff tabs) indexes
                    // FrequencyList in this order.
                    wideBandTympanometry.SetWbtDeviceFrequencies(wbTympDataGroup.Frequencies);

                    if (wbTympDataGroup.WbClientAge != null)
                    {
                        // Name and Id are written into the tympanometry's existing WBClientAge
                        // object rather than replacing it, and a missing Name or Id becomes an
                        // empty string. Without a WbClientAge element, the code does not touch
                        // those properties.
                        wideBandTympanometry.WBClientAge.Name = wbTympDataGroup.WbClientAge.Name ?? string.Empty;
                        wideBandTympanometry.WBClientAge.Id = wbTympDataGroup.WbClientAge.Id ?? string.Empty;
                    }

                    var wbTympData = wbTympDataGroup.TympData;
                    // Admittance defaults to Y when the group has no TympData. Baseline status
                    // further down defaults to Off in that case.
                    var admittanceStatus = AdmittanceStatus.Y;
                    if (wbTympData != null)
                    {
                        // Admittance status and the selected probe tone both come from the group's
                        // TympData. The status chosen here is then applied to every tympanogram
                        // and every diagnostic line of the group below.
                        admittanceStatus = GetAdmittanceStatus(wbTympData.Admittance);

                        wideBandTympanometry.SelectedStandardTympProbeTone = wbTympData.Frequency;
                    }
                    var wbCustomFreqAvg = wbTympDataGroup.WbCustomFreqAvg;
                    if (wbCustomFreqAvg != null)
                    {
                        // When WbCustomFreqAvg is present, its Peak element is read without a null
                        // check, so the file must supply Peak alongside it. The range and the
                        // enabled flag are copied unchanged.
                        var wbCustomFreqAvgTwoZero = new WBCustomFreqAvg()
                        {
                            Enabled = wbCustomFreqAvg.Enabled,
                            MinFrequency = wbCustomFreqAvg.MinFrequency,
                            MaxFrequency = wbCustomFreqAvg.MaxFrequency,
                            PeakPressure = wbCustomFreqAvg.Peak.Pressure,
                            PeakAbsorbance = wbCustomFreqAvg.Peak.Absorbance
                        };

                        wideBandTympanometry.WBCustomFreqAvg = wbCustomFreqAvgTwoZero;
                    }
                    // Each item produces one probe-tone tympanogram. It is stored in two forms: a
                    // DiagnosticTympanometry (diagTymp) and a WideBandStandardTympanometry
                    // (wbstd). Both forms share the same DiagnosticLine.
                    var wbTympDatasList =
                        wbTympDataGroup.WbTympDatas.ToList(); // Extra local list; used in next statement.
                    // Each item must carry MultiHzTympanometryData, because its fields are read
                    // directly. Items are handled in file order, so where two items share a tone,
                    // the later one is the one left in that tone's slot.
                    foreach (var item in wbTympDatasList)
                    {
                        // Note:  That the Admittance, Pressure, and SweepRate are handled above.

                        MultiHzTympanometryData multiHzTympanometryData = item.MultiHzTympanometryData;
                        // diagTymp and wbstd are filled from the same sources field for field. A
                        // field added to one should also be added to the other, or the two forms
                        // of one tympanogram will disagree.
                        var diagTymp = new DiagnosticTympanometry();
                        diagTymp.CreationDate = multiHzTympanometryData.TestTime;
                        // Ear and CreationDate come from the item, not the group. They are stored
                        // as the file gives them, even if they differ from the owning
                        // WideBandTympanometry's values.
                        diagTymp.Ear = GetEar(multiHzTympanometryData.EarSide);
                        diagTymp.ProbeTone =
                            GetProbeTone(multiHzTympanometryData.ProbeToneFrequency);
                        // Ear-canal volume is rounded to one decimal, for example 1.26 becomes
                        // 1.3. The raw value is kept on the line's Volume.
                        diagTymp.EarCanalVolumeOrC1 = Math.Round(multiHzTympanometryData.Volume, 1);
                        // multiHzTympanometryData has already been dereferenced above, so the null
                        // branch here never decides anything.
                        diagTymp.StartPressure = multiHzTympanometryData != null
                            ? new Pressure(multiHzTympanometryData.StartPressure)
                            : null;
                        // Device name, serial, probe serial, examiner and reliability all come
                        // from the session, so every tympanogram in the file carries the same
                        // instrument details. DeviceInfo must be present for these reads.
                        diagTymp.InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName);
                        diagTymp.InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial);
                        diagTymp.OriginatingDevice = TympanometerTypes.TympStarPro2;
                        diagTymp.ProbeSerialNumber = client.Session.ProbeSerialNumber;
                        diagTymp.ExaminerName = (string)new ShortText(client.Session.Examiner);
                        diagTymp.Reliability = (string)new ShortText(client.Session.Reliability);
                        // The calibration date is parsed with invariant culture. A missing or
                        // unparseable LastCalDate throws and aborts the whole conversion.
                        diagTymp.InstrumentCalibrationDate = DateTime.Parse(
                            client.Session.DeviceInfo.LastCalDate,
                            System.Globalization.CultureInfo.InvariantCulture);
                        // This is the status read before the group loop, so it never varies
                        // between items or between ears.
                        diagTymp.GradientStatus = gradStatus;
                        diagTymp.AdmittanceStatus = admittanceStatus;
                        // Compensated is read from the group's TympData, so all items of a group
                        // share one baseline status. The current and the original status start
                        // equal, for example both On when Compensated is true, and both Off when
                        // TympData is missing.
                        diagTymp.BaselineStatus = wbTympData?.Compensated == true ? OnOff.On : OnOff.Off;
                        diagTymp.OrigBaselineStatus = wbTympData?.Compensated == true ? OnOff.On : OnOff.Off;
                        // The Y axis is fixed at -0.5 to 1.5 for every imported tympanogram,
                        // whatever the measured range.
                        diagTymp.YAxisMinimum = -0.5;
                        diagTymp.YAxisMaximum = 1.5;
                        // This is the baseline configuration chosen for the current group by the
                        // tail tests above, copied onto each of its tympanograms.
                        diagTymp.BaselineConfiguration = httBaselineConfiguration;

                        var wbstd = new WideBandStandardTympanometry();
                        wbstd.CreationDate = multiHzTympanometryData.TestTime;
                        wbstd.Ear = GetEar(multiHzTympanometryData.EarSide);
                        wbstd.ProbeTone =
                            GetProbeTone(multiHzTympanometryData.ProbeToneFrequency);
                        // Math.Round uses its default midpoint rule, which rounds to even, so a
                        // volume of exactly 0.25 becomes 0.2, not 0.3. The diagnostic form above
                        // rounds the same way, so both forms show the same volume.
                        wbstd.EarCanalVolumeOrC1 = Math.Round(multiHzTympanometryData.Volume, 1);
                        wbstd.StartPressure = multiHzTympanometryData != null
                             ? new Pressure(multiHzTympanometryData.StartPressure)
                             : null;
                        wbstd.InstrumentDescription = new ShortText(client.Session.DeviceInfo.DeviceName);
                        wbstd.InstrumentSerialNumber = new ShortText(client.Session.DeviceInfo.Serial);
                        wbstd.OriginatingDevice = TympanometerTypes.TympStarPro2;
                        wbstd.ProbeSerialNumber = client.Session.ProbeSerialNumber;
                        wbstd.ExaminerName = (string)new ShortText(client.Session.Examiner);
                        wbstd.Reliability = (string)new ShortText(client.Session.Reliability);
                        // This parse reads the same session value as the one for diagTymp, so both
                        // forms always carry the same calibration date.
                        wbstd.InstrumentCalibrationDate = DateTime.Parse(
                            client.Session.DeviceInfo.LastCalDate,
                            System.Globalization.CultureInfo.InvariantCulture);
                        wbstd.GradientStatus = gradStatus;
                        wbstd.AdmittanceStatus = admittanceStatus;
                        wbstd.BaselineStatus = wbTympData?.Compensated == true ? OnOff.On : OnOff.Off;
                        wbstd.OrigBaselineStatus = wbTympData?.Compensated == true ? OnOff.On : OnOff.Off;
                        wbstd.YAxisMinimum = -0.5;
                        wbstd.YAxisMaximum = 1.5;
                        wbstd.BaselineConfiguration = httBaselineConfiguration;

                        // One DiagnosticLine per item holds the unrounded volume, both measured
                        // gradients, and the gradient status shared with the tympanograms.
                        var tempDiagLine = new DiagnosticLine
                        {
                            TestDateTime = multiHzTympanometryData.TestTime,
                            Volume = multiHzTympanometryData.Volume,
                            VolumeGradient = multiHzTympanometryData.VolumeGradient,
                            PressureGradient = multiHzTympanometryData.PressureGradient,
                            GradientStatus = gradStatus
                        };

                        // Only Off clears the gradient. Ratio stores VolumeGradient and TympWidth
                        // PressureGradient, truncated toward zero by the int cast, for example 87.9
                        // becomes 87 and -3.6 becomes -3.
                        switch (gradient)
                        {
                            case Gradient.Off:
                                tempDiagLine.Gradient = null;
                                break;
                            case Gradient.Ratio:
                                // With Ratio selected, a VolumeGradient of 0.74 is truncated to 0,
                                // so small ratios are stored as 0 on the line.
                                tempDiagLine.Gradient = (int)multiHzTympanometryData.VolumeGradient;
                                break;
                            case Gradient.TympWidth:
                                tempDiagLine.Gradient = (int)multiHzTympanometryData.PressureGradient;
                                break;
                        }

                        // Peaks keep file order. The first peak, if any, supplies PeakCompliance
                        // and PeakPressure; an item with no peaks leaves them unset.
                        List<TympanometryPeak> peaks = new List<TympanometryPeak>();
                        // Each file peak is converted with ToPeakPoint. Peaks must be a sequence;
                        // an empty one is fine and simply adds no peaks, leaving the peak values
                        // unset below.
                        foreach (var aPeak in multiHzTympanometryData.Peaks)
                        {
                            peaks.Add(ToPeakPoint(aPeak));
                        }

                        // The line takes the same admittance status as its two tympanograms, so
                        // the line and its owners agree.
                        tempDiagLine.AdmittanceStatus = admittanceStatus;
                        if (peaks.Count > 0)
                        {
                            // Only the first converted peak feeds PeakCompliance and PeakPressure,
                            // so with peaks at -50 and +20 the line reports the one at -50 if it
                            // comes first in the file.
                            tempDiagLine.PeakCompliance = peaks[0].Impedance;
                            tempDiagLine.PeakPressure = peaks[0].Pressure;
                        }
                        // Pressure range and sweep rate come from the group, not the item. Every
                        // line in a group therefore shares them, and they match the values set on
                        // the WideBandTympanometry.
                        tempDiagLine.PressureRange = GetPressureRange(wbTympDataGroup.PressureRange);
                        tempDiagLine.PressureRate = GetSweepRate(wbTympDataGroup.SweepRate);
                        // Any direction other than NegativeToPositive, including an unset value,
                        // is recorded as PositiveToNegative.
                        tempDiagLine.SweepDirection =
                            multiHzTympanometryData.TestDirection ==
                            ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.TestDirection
                                .NegativeToPositive
                                ? SweepDirection.NegativeToPositive
                                : SweepDirection.PositiveToNegative;

                        // A missing TympanogramTypeY gives empty strings for both the type and the
                        // subtype, so neither property is ever set to null here.
                        tempDiagLine.TympanogramTypeY = multiHzTympanometryData.TympanogramTypeY != null
                            ? multiHzTympanometryData.TympanogramTypeY.type
                            : string.Empty;

                        tempDiagLine.TympanogramSubTypeY = multiHzTympanometryData.TympanogramTypeY != null
                            ? multiHzTympanometryData.TympanogramTypeY.subtype
                            : string.Empty;

                        // For the BG classification only a type is taken; no subtype is stored for
                        // it.
                        tempDiagLine.TympanogramTypeBg = multiHzTympanometryData.TympanogramTypeBG != null
                            ? multiHzTympanometryData.TympanogramTypeBG.type
                            : string.Empty;

                        // All converted peaks are added in file order, after PeakCompliance and
                        // PeakPressure have been taken from the first one.
                        foreach (var tympPeak in peaks)
                        {
                            tempDiagLine.Add(tympPeak);
                        }

                        // Points that ToXyPair cannot turn into a pair come back as null and are
                        // skipped, so a bad point drops only itself.
                        foreach (string aGraphPoint in ConvertPointsToList(multiHzTympanometryData.Points))
                        {
                            // Each string from ConvertPointsToList goes to ToXyPair one at a time,
                            // so the line's points keep the order of the file's point list.
                            var pair = ToXyPair(aGraphPoint);
                            if (pair == null)
                            {
                                continue;
                            }

                            tempDiagLine.Add(pair);
                        }
                        // The same DiagnosticLine instance is added to both forms. Changing it
                        // through one form changes what the other shows.
                        diagTymp.Add(tempDiagLine);
                        wbstd.Add(tempDiagLine);

                        // The collection is created for the first item only when it is still null,
                        // and later items of the same group add to it. A group with no items never
                        // reaches this check.
                        if (wideBandTympanometry.WideBandStandardTympanometries == null)
                        {
                            wideBandTympanometry.WideBandStandardTympanometries = new System.Collections.ObjectModel.ObservableCollection<WideBandStandardTympanometry>();
                        }
                        // One slot exists per supported probe tone. A second item with the same
                        // tone overwrites the earlier diagTymp, but both wbstd entries stay in the
                        // list. Unsupported tones are logged and kept out of both.
                        if (diagTymp.ProbeTone == ProbeTone.Hz226)
                        {
                            wideBandTympanometry.StandardTympanometry226 = diagTymp;
                            // The wbstd entry is appended, so the list order follows the order of
                            // supported items in the file rather than the order of probe tones.
                            wideBandTympanometry.WideBandStandardTympanometries.Add(wbstd);
                        }
                        else if (diagTymp.ProbeTone == ProbeTone.Hz678)
                        {
                            wideBandTympanometry.StandardTympanometry678 = diagTymp;
                            wideBandTympanometry.WideBandStandardTympanometries.Add(wbstd);
                        }
                        else if (diagTymp.ProbeTone == ProbeTone.Hz800)
                        {
                            wideBandTympanometry.StandardTympanometry800 = diagTymp;
                            wideBandTympanometry.WideBandStandardTympanometries.Add(wbstd);
                        }
                        else if (diagTymp.ProbeTone == ProbeTone.Hz1000)
                        {
                            wideBandTympanometry.StandardTympanometry1000 = diagTymp;
                            wideBandTympanometry.WideBandStandardTympanometries.Add(wbstd);
                        }
                        else
                        {
                            // An unsupported tone is only logged. That item's line and both forms
                            // are dropped, and the loop moves on to the next item.
                            Logger.Error($"Wide band standard tympanometry has non-supported probe tone value.  The value is {diagTymp.ProbeTone}");
                        }
                    }


                    // Measured absorbance rows are copied as-is, in file order.
                    var wbAsorbanceDatasList = wbTympDataGroup.WbAsorbanceMeasured.ToList();
                    var wbAsorbanceMeasuredData = new ObservableCollection<WBAsorbanceData>();

                    foreach (var aWbAsorbanceListItem in wbAsorbanceDatasList)
                    {
                        var wbAsorbanceData = new WBAsorbanceData()
                        {
                            Pressure = aWbAsorbanceListItem.Pressure,
                            AdultAvg = aWbAsorbanceListItem.AdultAvg,
                            ChildAvg = aWbAsorbanceListItem.ChildAvg,
                            CustomAvg = aWbAsorbanceListItem.CustomAvg,
                            AsorbanceData = aWbAsorbanceListItem.Value
                        };

                        // Each measured row keeps its pressure, three averages and value array as
                        // read, one row per file entry.
                        wbAsorbanceMeasuredData.Add(wbAsorbanceData);
                    }

                    wideBandTympanometry.AsorbanceMeasuredDatas = wbAsorbanceMeasuredData;

                    // The calculated rows set PressureList in the same order. Every pressure
                    // lookup below relies on index i in AsorbanceCalculatedDatas matching index i
                    // in PressureList.
                    var wbAsorbanceCalculatedList = wbTympDataGroup.WbAsorbanceCalculated.ToList();
                    // The calculated rows are the data behind every curve built below. WBT curves
                    // walk all of them by pressure, and the absorbance tabs pick one row by
                    // pressure.
                    var wbAsorbanceCalculatedData = new ObservableCollection<WBAsorbanceData>();
                    var localPressureList = new ObservableCollection<double>();

                    foreach (var aWbAsorbanceListItem in wbAsorbanceCalculatedList)
                    {
                        var wbAsorbanceData = new WBAsorbanceData()
                        {
                            Pressure = aWbAsorbanceListItem.Pressure,
                            AdultAvg = aWbAsorbanceListItem.AdultAvg,
                            ChildAvg = aWbAsorbanceListItem.ChildAvg,
                            CustomAvg = aWbAsorbanceListItem.CustomAvg,
                            AsorbanceData = aWbAsorbanceListItem.Value
                        };

                        wbAsorbanceCalculatedData.Add(wbAsorbanceData);
                        // Pressure is recorded both in the row and in PressureList. For calculated
                        // rows at -200, -100 and 0, PressureList holds those three values in that
                        // same order.
                        localPressureList.Add(aWbAsorbanceListItem.Pressure);
                    }

                    // The calculated rows are stored on the tympanometry before any curve is
                    // built, because the absorbance tab below reads them back through
                    // AsorbanceCalculatedDatas.
                    wideBandTympanometry.AsorbanceCalculatedDatas = wbAsorbanceCalculatedData;
                    wideBandTympanometry.PressureList = localPressureList;

                    // WBT Plot Curve
                    var wbtAveragePeak = new WbtAveragePeak()
                    {
                        Pressure = wbTympDataGroup.WbtAvgPeak.Pressure,
                        Absorbance = wbTympDataGroup.WbtAvgPeak.Absorbance,
                        WbtFrequency = wbTympDataGroup.WbtData.Frequency,
                        ShowWbtCurve = wbTympDataGroup.WbtData.ShowWbtCurve,
                        ShowFrequencyCurve = wbTympDataGroup.WbtData.ShowFrequencyCurve,
                        ShowCustAvgCurve = wbTympDataGroup.WbtData.ShowCustAvgCurve,
                        ClientAge = GetClientAge(wbTympDataGroup.ClientAge),
                        EarCanalVolumeOrC1 = wideBandTympanometry.StandardTympanometry226?.EarCanalVolumeOrC1 ?? 0,
                        WideBandSubTestType = WideBandSubTestType.WBT,
                        OriginatingDevice = TympanometerTypes.TympStarPro2
                    };

                    // The average peak keeps the group's WbtData frequency and curve flags. Its
                    // EarCanalVolumeOrC1 comes from the 226 Hz tympanogram built above, or 0 when
                    // no 226 Hz item was imported, so the item loop must run before this point.
                    if (wbtAveragePeak.WideBandGraphLines == null)
                    {
                        wbtAveragePeak.WideBandGraphLines = new ObservableCollection<WideBandGraphLine>();
                    }

                    // The WBT average curve plots pressure against the age-group average, scaled
                    // to percent (for example 0.42 becomes 42). Any ClientAge other than Adult or
                    // Infant yields no points, and then no line is added.
                    if (wbTympDataGroup.WbtData.ShowWbtCurve)
                    {
                        // A fresh line and point list are made for this curve only; they are added
                        // to the average peak only when points were produced.
                        var wbGraphLine = new WideBandGraphLine();
                        var graphData = new List<XyPair>();
                        if (object.Equals(wbTympDataGroup.ClientAge,
                                ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ClientAge.Adult))
                        {
                            foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                            {
                                var pressure = wideBandAbsorbanceData.Pressure;
                                // Each calculated row gives one point, so three rows give a
                                // three-point curve, with pressures in row order.
                                var absorbance = wideBandAbsorbanceData.AdultAvg * 100;
                                var newGraphData = new XyPair()
                                {
                                    X = pressure,
                                    Y = absorbance
                                };
                                graphData.Add(newGraphData);
                            }
                        }
                        else if (object.Equals(wbTympDataGroup.ClientAge,
                                     ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.ClientAge.Infant))
                        {
                            foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                            {
                                var pressure = wideBandAbsorbanceData.Pressure;
                                // Infant groups plot ChildAvg instead of AdultAvg, with the same
                                // percent scaling and the same row order.
                                var absorbance = wideBandAbsorbanceData.ChildAvg * 100;
                                var newGraphData = new XyPair()
                                {
                                    X = pressure,
                                    Y = absorbance
                                };
                                graphData.Add(newGraphData);
                            }
                        }

                        if (wbtAveragePeak.WideBandGraphLines == null)
                        {
                            wbtAveragePeak.WideBandGraphLines = new ObservableCollection<WideBandGraphLine>();
                        }

                        // An empty curve adds no line. WideBandGraphLines can therefore end up
                        // with zero to three lines, depending on the flags and the data.
                        if (graphData.Count > 0)
                        {
                            wbGraphLine.Add(graphData);
                            wbGraphLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTAvgLine;
                            wbtAveragePeak.WideBandGraphLines.Add(wbGraphLine);
                        }
                    }

                    if (wbTympDataGroup.WbtData.ShowFrequencyCurve)
                    {
                        var wbGraphLine = new WideBandGraphLine();
                        var graphData = new List<XyPair>();

                        // The frequency curve needs WbtData.Frequency to appear exactly in
                        // FrequencyList, because IndexOf compares doubles for equality. If it is
                        // not found, no line is drawn.
                        var frequencyAverageIndex =
                            wideBandTympanometry.FrequencyList.ToList()
                                .IndexOf(wbTympDataGroup.WbtData.Frequency);
                        if (frequencyAverageIndex != -1)
                        {
                            // For example, with FrequencyList 226, 250, 280 and a WbtData
                            // frequency of 250, the index is 1, and each row contributes its
                            // AsorbanceDatasP3[1] value at its pressure.
                            foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                            {
                                var pressure = wideBandAbsorbanceData.Pressure;
                                // AsorbanceDatasP3 is indexed by frequency position. Each
                                // calculated row must hold at least as many values as the chosen
                                // index, or this throws.
                                var absorbance = wideBandAbsorbanceData.AsorbanceDatasP3[frequencyAverageIndex] * 100;
                                var newGraphData = new XyPair()
                                {
                                    X = pressure,
                                    Y = absorbance
                                };
                                graphData.Add(newGraphData);
                            }
                        }

                        if (wbtAveragePeak.WideBandGraphLines == null)
                        {
                            wbtAveragePeak.WideBandGraphLines = new ObservableCollection<WideBandGraphLine>();
                        }

                        // The frequency line is tagged WBTFreqLine so consumers can tell it from
                        // the average and custom curves, which are held in the same collection.
                        if (graphData.Count > 0)
                        {
                            wbGraphLine.Add(graphData);
                            wbGraphLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTFreqLine;
                            wbtAveragePeak.WideBandGraphLines.Add(wbGraphLine);
                        }
                    }

                    if (wbTympDataGroup.WbtData.ShowCustAvgCurve)
                    {
                        var wbGraphLine = new WideBandGraphLine();
                        var graphData = new List<XyPair>();

                        foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                        {
                            // Rows are visited in PressureList order, so the custom curve keeps
                            // that order even when some rows are dropped.
                            var pressure = wideBandAbsorbanceData.Pressure;
                            // NaN custom averages mark missing data. They are dropped instead of
                            // plotted, so the custom curve can have fewer points than there are
                            // pressures.
                            if (!double.IsNaN(wideBandAbsorbanceData.CustomAvg))
                            {
                                // For example, a CustomAvg of 0.5 at pressure 0 becomes the point
                                // (0, 50).
                                var absorbance = wideBandAbsorbanceData.CustomAvg * 100;
                                var newGraphData = new XyPair()
                                {
                                    X = pressure,
                                    Y = absorbance
                                };
                                graphData.Add(newGraphData);
                            }
                        }

                        if (wbtAveragePeak.WideBandGraphLines == null)
                        {
                            wbtAveragePeak.WideBandGraphLines = new ObservableCollection<WideBandGraphLine>();
                        }

                        if (graphData.Count > 0)
                        {
                            wbGraphLine.Add(graphData);
                            wbGraphLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTCustAvgLine;
                            wbtAveragePeak.WideBandGraphLines.Add(wbGraphLine);
                        }
                    }

                    // The average peak is stored on the tympanometry before the absorbance tab is
                    // built, because the peak line and every WBT user tab read WbtAveragePeak from
                    // the tympanometry.
                    wideBandTympanometry.WbtAveragePeak = wbtAveragePeak;

                    // The peak lists are passed through as the same references from the file
                    // model.
                    wideBandTympanometry.WbtTabPeaks = wbTympDataGroup.WbtTabPeaks;
                    wideBandTympanometry.AbsTabAbsPeaks = wbTympDataGroup.AbsTabAbsPeaks;
                    wideBandTympanometry.AbsTabReflPeaks = wbTympDataGroup.AbsTabReflPeaks;

                    // AbsData must be present in every group. Its Pressure selects the calculated
                    // row for the main absorbance curve, and its flags decide which further lines
                    // are added.
                    var wbAbs = wbTympDataGroup.AbsData;
                    var wideBandAbsData = new WBAbsData()
                    {
                        Pressure = wbAbs.Pressure,
                        WbAbsGraphType = GetAbsGraphType(wbTympDataGroup.AbsData.GraphType),
                        Peak = wbTympDataGroup.AbsData.Peak,
                        Ambient = wbTympDataGroup.AbsData.Ambient,
                        ShowNorm = wbTympDataGroup.AbsData.ShowNorm
                    };

                    // WbNormId is parsed only when it is non-empty, and a malformed non-empty
                    // value throws. An empty value leaves WbNormId at its default.
                    if (!string.IsNullOrEmpty(wbTympDataGroup.AbsData.WbNormId))
                    {
                        wideBandAbsData.WbNormId = new Guid(wbTympDataGroup.AbsData.WbNormId);
                    }

                    var wbGraphLineAbs = new WideBandGraphLine();
                    var graphDataAbs = new List<XyPair>();
                    // freqListAbs and absCalList are the tympanometry's own collections, so the
                    // curves read the frequencies set by SetWbtDeviceFrequencies and the rows
                    // stored just above.
                    var freqListAbs = wideBandTympanometry.FrequencyList;
                    var absCalList = wideBandTympanometry.AsorbanceCalculatedDatas;

                    var calIndex = -1;
                    // Pressure rows are matched within 0.1 of a target, not by exact equality. The
                    // first row within tolerance wins. For a target of -100, a row at -100.04
                    // matches, but a row at -99.8 does not.
                    var absList =
                        wideBandTympanometry.AsorbanceCalculatedDatas.ToList(); // Satisfy  "for" loop with index.
                    for (int i = 0; i < absList.Count; i++)
                    {
                        if (Math.Abs(absList[i].Pressure - wideBandAbsData.Pressure) < 0.1)
                        {
                            calIndex = i;
                            break;
                        }
                    }

                    // With no row near AbsData.Pressure, no main line is added at all. With a
                    // matching row but an unhandled graph type, an empty main line is still added.
                    if (calIndex != -1)
                    {
                        // The loop is limited by both FrequencyList and that row's
                        // AsorbanceDatasP2 count, whichever is shorter. A short row simply gives a
                        // shorter line instead of throwing.
                        for (int i = 0; i < freqListAbs.ToList().Count; i++)
                        {
                            // The row length is read on every pass, so a row shorter than
                            // FrequencyList ends the loop at its own length.
                            var absDatas = wideBandTympanometry
                                .AsorbanceCalculatedDatas[calIndex]
                                .AsorbanceDatasP2.Count;
                            if (i >= absDatas)
                            {
                                break;
                            }

                            double frequency = freqListAbs.ToList()[i];
                            // Frequency i is paired by position with AsorbanceDatasP2[i] of the
                            // chosen row, so both lists must follow the same frequency order.
                            double absorbance = absCalList[calIndex].AsorbanceDatasP2[i];
                            // Absorbance is plotted as percent. Reflectance is plotted as (1 -
                            // absorbance) percent, so absorbance 0.3 gives 30 on an absorbance
                            // graph and 70 on a reflectance graph. Any other graph type adds no
                            // points but still adds an empty line.
                            if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Absorbance))
                            {
                                var newGraphData = new XyPair()
                                {
                                    X = frequency,
                                    Y = absorbance * 100
                                };
                                graphDataAbs.Add(newGraphData);
                            }

                            if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Reflectance))
                            {
                                var newGraphData = new XyPair()
                                {
                                    X = frequency,
                                    Y = (1 - absorbance) * 100
                                };
                                graphDataAbs.Add(newGraphData);
                            }
                        }

                        wbGraphLineAbs.Add(graphDataAbs);
                        // The main line is tagged MainAbsLine, which separates it from the peak
                        // and ambient lines that may follow in the same collection.
                        wbGraphLineAbs.WbAbsGraphLineType = WbAbsGraphLineType.MainAbsLine;
                        wideBandAbsData.WideBandGraphLines.Add(wbGraphLineAbs);
                    }


                    var peakGraphData = new List<XyPair>();
                    // The peak line uses the WBT average peak pressure, not AbsData.Pressure, and
                    // the same 0.1 pressure matching.
                    if (wideBandAbsData.Peak)
                    {
                        if ((wideBandTympanometry.WbtAveragePeak != null))
                        {
                            int? pressurePeak = wideBandTympanometry.WbtAveragePeak?.Pressure;
                            int tempIndex = -1;
                            for (int i = 0; i < absList.Count; i++)
                            {
                                if (Math.Abs(absList[i].Pressure -
                                             Convert.ToDouble(pressurePeak,
                                                 System.Globalization.CultureInfo.InvariantCulture)) < 0.1)
                                {
                                    tempIndex = i;
                                    break;
                                }
                            }

                            // The peak line is created first but added only when a row matched, so
                            // an unmatched peak pressure leaves no trace in the graph lines.
                            var wbPeakLine = new WideBandGraphLine();
                            if (tempIndex != -1)
                            {
                                for (int i = 0; i < freqListAbs.ToList().Count; i++)
                                {
                                    var tempcalcount = wideBandTympanometry
                                        .AsorbanceCalculatedDatas[tempIndex]
                                        .AsorbanceDatasP2.Count;
                                    if (i >= tempcalcount)
                                    {
                                        break;
                                    }

                                    double frequency = freqListAbs.ToList()[i];
                                    double absorbance = absCalList[tempIndex].AsorbanceDatasP2[i];
                                    // The peak curve is built like the main curve, only from the
                                    // row at the peak pressure. When both pressures match the same
                                    // row, the two lines have identical points.
                                    if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Absorbance))
                                    {
                                        var newGraphData = new XyPair()
                                        {
                                            X = frequency,
                                            Y = absorbance * 100
                                        };
                                        peakGraphData.Add(newGraphData);
                                    }

                                    if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Reflectance))
                                    {
                                        var newGraphData = new XyPair()
                                        {
                                            X = frequency,
                                            Y = (1 - absorbance) * 100
                                        };
                                        peakGraphData.Add(newGraphData);
                                    }
                                }

                                wbPeakLine.Add(peakGraphData);
                                wbPeakLine.WbAbsGraphLineType = WbAbsGraphLineType.PeakLine;
                                wideBandAbsData.WideBandGraphLines.Add(wbPeakLine);
                            }
                        }
                    }

                    if (wideBandAbsData.Ambient)
                    {
                        // The ambient line is the calculated row nearest 0 pressure, using the
                        // same 0.1 tolerance.
                        double ambientPressure = 0;
                        int ambientIndex = -1;
                        // The ambient points are collected in their own list, separate from the
                        // main and peak data, so each line owns its points.
                        List<XyPair> ambientData = new List<XyPair>();

                        for (int i = 0; i < absList.Count; i++)
                        {
                            if (Math.Abs(absList[i].Pressure - ambientPressure) < 0.1)
                            {
                                ambientIndex = i;
                                break;
                            }
                        }

                        var wbAmbientLine = new WideBandGraphLine();
                        // Like the peak line, the ambient line is added only when a matching row
                        // exists. A sweep that never comes within 0.1 of 0 shows no ambient line.
                        if (ambientIndex != -1)
                        {
                            for (int i = 0; i < freqListAbs.ToList().Count; i++)
                            {
                                var tempcalcount =
                                    wideBandTympanometry.AsorbanceCalculatedDatas[ambientIndex]
                                        .AsorbanceDatasP2.Count;
                                if (i >= tempcalcount)
                                {
                                    break;
                                }

                                double frequency = freqListAbs.ToList()[i];
                                double absorbance = absCalList[ambientIndex].AsorbanceDatasP2[i];
                                if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Absorbance))
                                {
                                    var newGraphData = new XyPair()
                                    {
                                        X = frequency,
                                        Y = absorbance * 100
                                    };
                                    ambientData.Add(newGraphData);
                                }

                                if (object.Equals(wbTympDataGroup.AbsData.GraphType, WbGraphType.Reflectance))
                                {
                                    var newGraphData = new XyPair()
                                    {
                                        X = frequency,
                                        Y = (1 - absorbance) * 100
                                    };
                                    ambientData.Add(newGraphData);
                                }
                            }

                            wbAmbientLine.Add(ambientData);
                            wbAmbientLine.WbAbsGraphLineType = WbAbsGraphLineType.AmbientLine;
                            wideBandAbsData.WideBandGraphLines.Add(wbAmbientLine);
                        }
                    }

                    int normIndex = -1;
                    // The main absorbance tab's norm is matched by Guid. An unset WbNormId stays
                    // at its default and matches no norm unless one carries the same default Id.
                    for (int i = 0; i < (wbNormDatasTemp?.Count ?? 0); i++)
                    {
                        // Matching compares Guid values, so letter case and formatting differences
                        // in the file's Ids do not matter once both sides are parsed.
                        if (object.Equals(wideBandAbsData.WbNormId, wbNormDatasTemp[i].Id))
                        {
                            normIndex = i;
                            break;
                        }
                    }

                    if (normIndex >= 0 && normIndex < wbNormDatasTemp.Count)
                    {
                        // BuildNormDataLines builds the lines from the matched norm and this tab's
                        // converted graph type. They go to NormLines, kept apart from the measured
                        // curves in WideBandGraphLines.
                        foreach (var newNormLine in
                            BuildNormDataLines(wbNormDatasTemp[normIndex], wideBandAbsData.WbAbsGraphType))
                        {
                            wideBandAbsData.NormLines.Add(newNormLine);
                        }
                    }

                    // The main absorbance tab is attached before the user tabs are read, although
                    // none of the tab code below reads WBAbsData back.
                    wideBandTympanometry.WBAbsData = wideBandAbsData;

                    // Local helpers are declared after the main absorbance tab and capture
                    // absList, freqListAbs and absCalList of this group. The user-tab code below
                    // uses them.
                    int FindPressureIndex(double pressureToFind)
                    {
                        // Returns the first calculated row within 0.1 of the target pressure, or
                        // -1 if none is that close.
                        for (int pressureIndex = 0; pressureIndex < absList.Count; pressureIndex++)
                        {
                            if (Math.Abs(absList[pressureIndex].Pressure - pressureToFind) < 0.1)
                            {
                                return pressureIndex;
                            }
                        }

                        return -1;
                    }

                    // Builds the same frequency-vs-percent curve as the main absorbance tab, for
                    // the row at absorbanceIndex, capped at the shorter of the frequency list and
                    // that row's values.
                    List<XyPair> BuildAbsorbanceGraphData(int absorbanceIndex, WbGraphType graphType)
                    {
                        var absorbanceGraphData = new List<XyPair>();
                        // The frequency list is copied once per call. Each point index then reads
                        // both that copy and the row's values at the same position.
                        var frequencyValues = freqListAbs.ToList();
                        for (int pointIndex = 0; pointIndex < frequencyValues.Count; pointIndex++)
                        {
                            // Stopping at the row's value count means a row with 20 values and a
                            // 30-entry frequency list yields 20 points, not an error.
                            if (pointIndex >= absCalList[absorbanceIndex].AsorbanceDatasP2.Count)
                            {
                                break;
                            }

                            double absorbanceValue = absCalList[absorbanceIndex].AsorbanceDatasP2[pointIndex];
                            if (object.Equals(graphType, WbGraphType.Absorbance))
                            {
                                absorbanceGraphData.Add(new XyPair()
                                {
                                    X = frequencyValues[pointIndex],
                                    Y = absorbanceValue * 100
                                });
                            }

                            if (object.Equals(graphType, WbGraphType.Reflectance))
                            {
                                absorbanceGraphData.Add(new XyPair()
                                {
                                    X = frequencyValues[pointIndex],
                                    Y = (1 - absorbanceValue) * 100
                                });
                            }
                        }

                        return absorbanceGraphData;
                    }

                    // Only tab numbers 1 to 3 are kept. A fourth or later tab returns before being
                    // added to WBUserTabs, so it is silently dropped.
                    void AssignUserTab(int userTabNumber, WBUserTab userTab)
                    {
                        // userTabNumber is the 1-based position of the tab in the file, counted by
                        // tabIndex below, so the tab's slot follows its file position.
                        switch (userTabNumber)
                        {
                            case 1:
                                wideBandTympanometry.WBUserTab1 = userTab;
                                break;
                            case 2:
                                wideBandTympanometry.WBUserTab2 = userTab;
                                break;
                            case 3:
                                wideBandTympanometry.WBUserTab3 = userTab;
                                break;
                            default:
                                return;
                        }

                        // WBUserTabs keeps the accepted tabs in file order, and the numbered
                        // properties point at the same objects as the list entries.
                        wideBandTympanometry.WBUserTabs.Add(userTab);
                    }

                    // WbUserTabs is enumerated directly, so it must be a sequence, even an empty
                    // one. tabIndex restarts at 0 for every group.
                    var wbUserTabList = wbTympDataGroup.WbUserTabs;
                    var tabIndex = 0;
                    if (wideBandTympanometry.WBUserTabs == null)
                    {
                        wideBandTympanometry.WBUserTabs = new ObservableCollection<WBUserTab>();
                    }

                    foreach (var wbUserTab in wbUserTabList)
                    {
                        // tabIndex counts every user tab, including ones whose Item matches no
                        // known type. An unknown item still uses up one of the three slots.
                        tabIndex++;

                        // The four type tests are separate ifs, but each matches a different Item
                        // type, so at most one tab is built for each entry.
                        if (wbUserTab.Item is Two_Zero.WbtTabData wbtTabData)
                        {
                            var wbtTab = new WBUserTab()
                            {
                                WideBandSubTestType = WideBandSubTestType.WBT
                            };
                            // A WBT user tab reuses the group's peak pressure and absorbance but
                            // takes its own frequency and curve flags. It also takes the volume
                            // from StandardTympanometry226, or 0 when there is none.
                            var tabAveragePeak = new WbtAveragePeak()
                            {
                                Pressure = wideBandTympanometry.WbtAveragePeak.Pressure,
                                Absorbance = wideBandTympanometry.WbtAveragePeak.Absorbance,
                                WbtFrequency = wbtTabData.Frequency,
                                ShowWbtCurve = wbtTabData.ShowWbtCurve,
                                ShowFrequencyCurve = wbtTabData.ShowFrequencyCurve,
                                ShowCustAvgCurve = wbtTabData.ShowCustAvgCurve,
                                ClientAge = GetClientAge(wbTympDataGroup.ClientAge),
                                EarCanalVolumeOrC1 = wideBandTympanometry.StandardTympanometry226?.EarCanalVolumeOrC1 ?? 0,
                                WideBandSubTestType = WideBandSubTestType.WBT,
                                OriginatingDevice = TympanometerTypes.TympStarPro2
                            };

                            if (tabAveragePeak.WideBandGraphLines == null)
                            {
                                tabAveragePeak.WideBandGraphLines = new ObservableCollection<WideBandGraphLine>();
                            }

                            // The tab's curves are built from this group's calculated rows exactly
                            // as the main WBT curves are, only with the tab's own flags and
                            // frequency.
                            if (tabAveragePeak.ShowWbtCurve)
                            {
                                var wbtCurveData = new List<XyPair>();
                                foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                                {
                                    // The age test is inside the loop, so for an age other than
                                    // Adult or Infant, every row is skipped and no line is added.
                                    if (object.Equals(wbTympDataGroup.ClientAge, Two_Zero.ClientAge.Adult))
                                    {
                                        wbtCurveData.Add(new XyPair()
                                        {
                                            X = wideBandAbsorbanceData.Pressure,
                                            Y = wideBandAbsorbanceData.AdultAvg * 100
                                        });
                                    }
                                    else if (object.Equals(wbTympDataGroup.ClientAge, Two_Zero.ClientAge.Infant))
                                    {
                                        wbtCurveData.Add(new XyPair()
                                        {
                                            X = wideBandAbsorbanceData.Pressure,
                                            Y = wideBandAbsorbanceData.ChildAvg * 100
                                        });
                                    }
                                }

                                if (wbtCurveData.Count > 0)
                                {
                                    // The tab keeps its own line objects, so changing a tab curve
                                    // never alters the group's main average peak curves.
                                    var wbtCurveLine = new WideBandGraphLine();
                                    wbtCurveLine.Add(wbtCurveData);
                                    wbtCurveLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTAvgLine;
                                    tabAveragePeak.WideBandGraphLines.Add(wbtCurveLine);
                                }
                            }

                            if (tabAveragePeak.ShowFrequencyCurve)
                            {
                                var frequencyCurveData = new List<XyPair>();
                                // The tab frequency is looked up by exact equality, so a tab
                                // frequency of 1000 matches only when exactly 1000 appears in
                                // FrequencyList.
                                var tabFrequencyIndex =
                                    wideBandTympanometry.FrequencyList.ToList().IndexOf(tabAveragePeak.WbtFrequency);
                                if (tabFrequencyIndex != -1)
                                {
                                    // Each row contributes its value at the tab's frequency index,
                                    // so every calculated row must hold at least that many
                                    // AsorbanceDatasP3 values.
                                    foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                                    {
                                        frequencyCurveData.Add(new XyPair()
                                        {
                                            X = wideBandAbsorbanceData.Pressure,
                                            Y = wideBandAbsorbanceData.AsorbanceDatasP3[tabFrequencyIndex] * 100
                                        });
                                    }
                                }

                                if (frequencyCurveData.Count > 0)
                                {
                                    var frequencyCurveLine = new WideBandGraphLine();
                                    frequencyCurveLine.Add(frequencyCurveData);
                                    frequencyCurveLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTFreqLine;
                                    tabAveragePeak.WideBandGraphLines.Add(frequencyCurveLine);
                                }
                            }

                            if (tabAveragePeak.ShowCustAvgCurve)
                            {
                                var customCurveData = new List<XyPair>();
                                foreach (var wideBandAbsorbanceData in wbAsorbanceCalculatedData)
                                {
                                    // NaN custom averages are skipped here in the same way as on
                                    // the main curve, so the tab's custom curve may have fewer
                                    // points than PressureList.
                                    if (!double.IsNaN(wideBandAbsorbanceData.CustomAvg))
                                    {
                                        customCurveData.Add(new XyPair()
                                        {
                                            X = wideBandAbsorbanceData.Pressure,
                                            Y = wideBandAbsorbanceData.CustomAvg * 100
                                        });
                                    }
                                }

                                if (customCurveData.Count > 0)
                                {
                                    var customCurveLine = new WideBandGraphLine();
                                    customCurveLine.Add(customCurveData);
                                    customCurveLine.WbAbsGraphLineType = WbAbsGraphLineType.WBTCustAvgLine;
                                    tabAveragePeak.WideBandGraphLines.Add(customCurveLine);
                                }
                            }

                            // Item and WbtAveragePeak both point to the same average peak object.
                            wbtTab.Item = tabAveragePeak;
                            wbtTab.WbtAveragePeak = tabAveragePeak;
                            AssignUserTab(tabIndex, wbtTab);
                        }

                        if (wbUserTab.Item is Two_Zero.WbAbsTabData absTabData)
                        {
                            var absTab = new WBUserTab()
                            {
                                WideBandSubTestType = WideBandSubTestType.Absorbance
                            };
                            // Unlike the main tab, the tab's WBAbsData also records its sub test
                            // type, so a consumer can tell an absorbance tab apart from the main
                            // absorbance data.
                            var tabAbsData = new WBAbsData()
                            {
                                Pressure = absTabData.Pressure,
                                WbAbsGraphType = GetAbsGraphType(absTabData.GraphType),
                                Peak = absTabData.Peak,
                                Ambient = absTabData.Ambient,
                                ShowNorm = absTabData.ShowNorm,
                                WideBandSubTestType = WideBandSubTestType.Absorbance
                            };
                            if (!string.IsNullOrEmpty(absTabData.WbNormId))
                            {
                                tabAbsData.WbNormId = new Guid(absTabData.WbNormId);
                            }

                            // The main absorbance line is added only when a calculated row lies
                            // within 0.1 of the tab's pressure.
                            var tabPressureIndex = FindPressureIndex(tabAbsData.Pressure);
                            if (tabPressureIndex != -1)
                            {
                                var tabAbsLine = new WideBandGraphLine();
                                // The curve is built with the tab's file graph type, while the
                                // stored WbAbsGraphType is its converted form, so both describe
                                // the same choice.
                                tabAbsLine.Add(BuildAbsorbanceGraphData(tabPressureIndex, absTabData.GraphType));
                                tabAbsLine.WbAbsGraphLineType = WbAbsGraphLineType.MainAbsLine;
                                tabAbsData.WideBandGraphLines.Add(tabAbsLine);
                            }

                            if (tabAbsData.Peak && wideBandTympanometry.WbtAveragePeak != null)
                            {
                                // A null peak pressure converts to 0, in the same way as the main
                                // tab.
                                var tabPeakIndex = FindPressureIndex(Convert.ToDouble(
                                    wideBandTympanometry.WbtAveragePeak?.Pressure,
                                    System.Globalization.CultureInfo.InvariantCulture));
                                // The tab's peak line is added only when a row lies within 0.1 of
                                // the peak pressure, the same rule the main tab applies.
                                if (tabPeakIndex != -1)
                                {
                                    var tabPeakLine = new WideBandGraphLine();
                                    tabPeakLine.Add(BuildAbsorbanceGraphData(tabPeakIndex, absTabData.GraphType));
                                    tabPeakLine.WbAbsGraphLineType = WbAbsGraphLineType.PeakLine;
                                    tabAbsData.WideBandGraphLines.Add(tabPeakLine);
                                }
                            }

                            if (tabAbsData.Ambient)
                            {
                                // Ambient uses the row within 0.1 of zero pressure, exactly as the
                                // main tab does.
                                var tabAmbientIndex = FindPressureIndex(0);
                                if (tabAmbientIndex != -1)
                                {
                                    var tabAmbientLine = new WideBandGraphLine();
                                    tabAmbientLine.Add(BuildAbsorbanceGraphData(tabAmbientIndex, absTabData.GraphType));
                                    tabAmbientLine.WbAbsGraphLineType = WbAbsGraphLineType.AmbientLine;
                                    tabAbsData.WideBandGraphLines.Add(tabAmbientLine);
                                }
                            }

                            // Only the first norm whose Guid equals the tab's WbNormId contributes
                            // lines.
                            if (!string.IsNullOrEmpty(absTabData.WbNormId))
                            {
                                // wbNormDatasTemp is the collection built before the group loop,
                                // so a tab in any ear can use a norm even when that ear was not
                                // given NormDatas.
                                foreach (var normData in wbNormDatasTemp)
                                {
                                    if (object.Equals(tabAbsData.WbNormId, normData.Id))
                                    {
                                        foreach (var newNormLine in BuildNormDataLines(normData, tabAbsData.WbAbsGraphType))
                                        {
                                            tabAbsData.NormLines.Add(newNormLine);
                                        }
                                        break;
                                    }
                                }
                            }

                            absTab.Item = tabAbsData;
                            absTab.WBAbsData = tabAbsData;
                            AssignUserTab(tabIndex, absTab);
                        }

                        if (wbUserTab.Item is Two_Zero.WbDiffTabData diffTabData)
                        {
                            var diffTab = new WBUserTab()
                            {
                                WideBandSubTestType = WideBandSubTestType.Diff
                            };
                            // The diff data keeps its pressures, operands and raw CurveData text
                            // unchanged. Only the plotted points are derived from CurveData below.
                            var wbDiffData = new WBDiffData()
                            {
                                WbAbsGraphType = GetAbsGraphType(diffTabData.GraphType),
                                Pressure = diffTabData.Pressure,
                                SavedPressure = diffTabData.SavedPressure,
                                OperandLeft = diffTabData.OperandLeft,
                                OperandRight = diffTabData.OperandRight,
                                CurveData = diffTabData.CurveData,
                                WideBandSubTestType = WideBandSubTestType.Diff
                            };

                            // CurveData is a comma-separated list of numbers parsed with invariant
                            // culture. Empty entries from doubled or trailing commas are removed
                            // first. Any other non-numeric entry throws.
                            var curveValues = wbDiffData.CurveData.Split(new char[] { ',' }).ToList();
                            curveValues.RemoveAll(string.IsNullOrEmpty);

                            var diffPoints = new List<double>();
                            foreach (string aCurveValue in curveValues)
                            {
                                // For example, CurveData "0.1,,0.25," yields two values, 0.1 and
                                // 0.25, which are plotted as 10 and 25.
                                diffPoints.Add(Convert.ToDouble(aCurveValue, System.Globalization.CultureInfo.InvariantCulture));
                            }

                            // The diff points use the group's FrequencyList as the X axis, so the
                            // first curve value is paired with the first device frequency.
                            var diffFrequencies = freqListAbs.ToList();
                            // The diff curve pairs the i-th value with the i-th frequency, and
                            // uses only as many points as the shorter list. For example, 30
                            // frequencies and 28 values give 28 points, with values scaled to
                            // percent.
                            var numberOfPoints = Math.Min(diffFrequencies.Count, diffPoints.Count);

                            var diffGraphData = new List<XyPair>();
                            for (int diffIndex = 0; diffIndex < numberOfPoints; diffIndex++)
                            {
                                diffGraphData.Add(new XyPair()
                                {
                                    X = diffFrequencies[diffIndex],
                                    Y = diffPoints[diffIndex] * 100
                                });
                            }

                            // The diff line is added even when it has no points, for example when
                            // CurveData contains only commas.
                            var diffGraphLine = new WideBandGraphLine();
                            diffGraphLine.Add(diffGraphData);
                            diffGraphLine.WbAbsGraphLineType = WbAbsGraphLineType.MainDiffLine;
                            wbDiffData.WideBandGraphLines.Add(diffGraphLine);

                            diffTab.Item = wbDiffData;
                            diffTab.WBDiffData = wbDiffData;

                            if (!string.IsNullOrEmpty(diffTabData.WbNormId))
                            {
                                // The parsed Guid is stored even when no norm title matches in the
                                // search below.
                                wbDiffData.WbNormId = new Guid(diffTabData.WbNormId);
                                foreach (var normData in wbNormDatasTemp)
                                {
                                    // Unlike the absorbance tabs, the diff tab compares the raw
                                    // WbNormId string with the Guid's ToString(), which is
                                    // lowercase and hyphenated. A differently formatted Id in the
                                    // file finds no title, although the Guid parse above succeeds.
                                    if (object.Equals(diffTabData.WbNormId, normData.Id.ToString()))
                                    {
                                        // Only the title is taken from the matched norm; no norm
                                        // lines are built for a diff tab.
                                        wbDiffData.NormSettingName = normData.Title;
                                        break;
                                    }
                                }
                            }

                            AssignUserTab(tabIndex, diffTab);
                        }

                        // This tab type is tested with as and a null check, which has the same
                        // effect as the pattern tests above.
                        var tabTympData = wbUserTab.Item as Two_Zero.WbTympData;
                        if (tabTympData != null)
                        {
                            var standardTab = new WBUserTab();
                            var tabProbeTone = tabTympData.Frequency;
                            var tabAdmittanceStatus = GetAdmittanceStatus(tabTympData.Admittance);
                            // Baseline status comes from the tab's own Compensated flag, not from
                            // the group's TympData, so a tab can show compensation differently
                            // from the main tympanogram.
                            var tabBaselineStatus = tabTympData.Compensated ? OnOff.On : OnOff.Off;
                            DiagnosticTympanometry sourceTympanometry = null;

                            // Only 226, 678, 800 and 1000 Hz are recognised. Any other probe tone,
                            // or a tone whose tympanogram was not imported, leaves
                            // sourceTympanometry null and the tab is skipped.
                            if (tabProbeTone == 226)
                            {
                                standardTab.WideBandSubTestType = WideBandSubTestType.WBStandard226;
                                sourceTympanometry = wideBandTympanometry.StandardTympanometry226;
                            }
                            if (tabProbeTone == 678)
                            {
                                standardTab.WideBandSubTestType = WideBandSubTestType.WBStandard678;
                                sourceTympanometry = wideBandTympanometry.StandardTympanometry678;
                            }
                            if (tabProbeTone == 800)
                            {
                                standardTab.WideBandSubTestType = WideBandSubTestType.WBStandard800;
                                sourceTympanometry = wideBandTympanometry.StandardTympanometry800;
                            }
                            if (tabProbeTone == 1000)
                            {
                                standardTab.WideBandSubTestType = WideBandSubTestType.WBStandard1000;
                                sourceTympanometry = wideBandTympanometry.StandardTympanometry1000;
                            }

                            // A tab whose tone slot was not filled by any imported item is
                            // dropped, but it has already used up its position in tabIndex.
                            if (sourceTympanometry != null)
                            {
                                // The tab gets its own tympanogram copy, with admittance and
                                // baseline status taken from the tab and everything else from the
                                // matching probe-tone tympanogram.
                                var tabDiagTymp = new DiagnosticTympanometry();
                                // Every field except admittance and baseline status comes from the
                                // tympanogram already built for this tone, so the tab inherits its
                                // rounded volume, calibration date and Y-axis range.
                                tabDiagTymp.CreationDate = sourceTympanometry.CreationDate;
                                tabDiagTymp.Ear = sourceTympanometry.Ear;
                                tabDiagTymp.ProbeTone = sourceTympanometry.ProbeTone;
                                tabDiagTymp.EarCanalVolumeOrC1 = sourceTympanometry.EarCanalVolumeOrC1;
                                tabDiagTymp.StartPressure = sourceTympanometry.StartPressure;
                                // Instrument texts are rebuilt from their string form, so the tab
                                // gets its own ShortText values carrying the same text as the
                                // source.
                                tabDiagTymp.InstrumentDescription = new ShortText((string)sourceTympanometry.InstrumentDescription);
                                tabDiagTymp.InstrumentSerialNumber = new ShortText((string)sourceTympanometry.InstrumentSerialNumber);
                                tabDiagTymp.OriginatingDevice = TympanometerTypes.TympStarPro2;
                                tabDiagTymp.ProbeSerialNumber = sourceTympanometry.ProbeSerialNumber;
                                tabDiagTymp.ExaminerName = (string)new ShortText(sourceTympanometry.ExaminerName);
                                tabDiagTymp.Reliability = (string)new ShortText(sourceTympanometry.Reliability);
                                tabDiagTymp.InstrumentCalibrationDate = sourceTympanometry.InstrumentCalibrationDate;
                                tabDiagTymp.GradientStatus = sourceTympanometry.GradientStatus;
                                tabDiagTymp.AdmittanceStatus = tabAdmittanceStatus;
                                tabDiagTymp.BaselineStatus = tabBaselineStatus;
                                tabDiagTymp.OrigBaselineStatus = tabBaselineStatus;
                                tabDiagTymp.YAxisMinimum = sourceTympanometry.YAxisMinimum;
                                tabDiagTymp.YAxisMaximum = sourceTympanometry.YAxisMaximum;
                                tabDiagTymp.BaselineConfiguration = sourceTympanometry.BaselineConfiguration;

                                // tabWbStd receives the same values as tabDiagTymp, field for
                                // field, just as the two main forms were built in pairs.
                                var tabWbStd = new WideBandStandardTympanometry();
                                tabWbStd.CreationDate = sourceTympanometry.CreationDate;
                                tabWbStd.Ear = sourceTympanometry.Ear;
                                tabWbStd.ProbeTone = sourceTympanometry.ProbeTone;
                                tabWbStd.EarCanalVolumeOrC1 = sourceTympanometry.EarCanalVolumeOrC1;
                                tabWbStd.StartPressure = sourceTympanometry.StartPressure;
                                tabWbStd.InstrumentDescription = new ShortText((string)sourceTympanometry.InstrumentDescription);
                                tabWbStd.InstrumentSerialNumber = new ShortText((string)sourceTympanometry.InstrumentSerialNumber);
                                tabWbStd.OriginatingDevice = TympanometerTypes.TympStarPro2;
                                tabWbStd.ProbeSerialNumber = sourceTympanometry.ProbeSerialNumber;
                                tabWbStd.ExaminerName = (string)new ShortText(sourceTympanometry.ExaminerName);
                                tabWbStd.Reliability = (string)new ShortText(sourceTympanometry.Reliability);
                                tabWbStd.InstrumentCalibrationDate = sourceTympanometry.InstrumentCalibrationDate;
                                tabWbStd.GradientStatus = sourceTympanometry.GradientStatus;
                                tabWbStd.AdmittanceStatus = tabAdmittanceStatus;
                                tabWbStd.BaselineStatus = tabBaselineStatus;
                                tabWbStd.OrigBaselineStatus = tabBaselineStatus;
                                tabWbStd.YAxisMinimum = sourceTympanometry.YAxisMinimum;
                                tabWbStd.YAxisMaximum = sourceTympanometry.YAxisMaximum;
                                tabWbStd.BaselineConfiguration = sourceTympanometry.BaselineConfiguration;

                                // Each source line is copied into a new DiagnosticLine with the
                                // same summary values, so changing the properties of the tab's
                                // line leaves the source line unchanged.
                                foreach (var sourceLine in sourceTympanometry.Lines)
                                {
                                    var copiedLine = new DiagnosticLine
                                    {
                                        TestDateTime = sourceLine.TestDateTime,
                                        Volume = sourceLine.Volume,
                                        VolumeGradient = sourceLine.VolumeGradient,
                                        PressureGradient = sourceLine.PressureGradient,
                                        GradientStatus = sourceLine.GradientStatus,
                                        Gradient = sourceLine.Gradient,
                                        AdmittanceStatus = sourceLine.AdmittanceStatus,
                                        PeakCompliance = sourceLine.PeakCompliance,
                                        PeakPressure = sourceLine.PeakPressure,
                                        PressureRange = sourceLine.PressureRange,
                                        PressureRate = sourceLine.PressureRate,
                                        SweepDirection = sourceLine.SweepDirection,
                                        TympanogramTypeY = sourceLine.TympanogramTypeY,
                                        TympanogramSubTypeY = sourceLine.TympanogramSubTypeY,
                                        TympanogramTypeBg = sourceLine.TympanogramTypeBg
                                    };

                                    // Peak objects are shared with the source line, not copied.
                                    // Only the XyPairs are duplicated.
                                    foreach (var sourcePeak in sourceLine.Peaks)
                                    {
                                        copiedLine.Add(sourcePeak);
                                    }

                                    var copiedPoints = new List<XyPair>();
                                    foreach (var sourcePoint in sourceLine.XyPairs)
                                    {
                                        // Points are copied as new XyPair values holding X, Y and
                                        // Phase, so the tab can change its points without changing
                                        // the source tympanogram.
                                        copiedPoints.Add(new XyPair(sourcePoint.X, sourcePoint.Y, sourcePoint.Phase));
                                    }

                                    copiedLine.Add(copiedPoints);
                                    // As with the main tympanograms, one copied line is shared by
                                    // the tab's two forms.
                                    tabDiagTymp.Add(copiedLine);
                                    tabWbStd.Add(copiedLine);
                                }

                                // Item holds the diagnostic copy and WideBandStandardTympanometry
                                // holds the wide band copy. Both carry the same copied lines.
                                standardTab.Item = tabDiagTymp;
                                standardTab.WideBandStandardTympanometry = tabWbStd;
                                AssignUserTab(tabIndex, standardTab);
                            }
                        }
                    }

                    // This is set again after all tabs are built, so the device stays TympStarPro2
                    // even if anything above changed it.
                    wideBandTympanometry.OriginatingDevice = TympanometerTypes.TympStarPro2;

                    // The tympanometry is added only after all its tabs are assigned. If any step
                    // throws, the exception leaves this method and no list is returned.
                    tympanometries.Add(wideBandTympanometry);
                }
            }
            // Groups appear in the result in the same order as in the file, one tympanometry per
            // group, including groups whose items were all dropped for unsupported tones.
            return tympanometries;
        }
    }
}
