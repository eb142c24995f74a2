/*
 * Turns a TympStar Pro multi-frequency data group into domain results: a delta chart, a resonance
 * tympanogram, and the saved tympanograms. Each builder reads its record from the data group. It
 * then looks up the already-built raw tympanogram with the matching probe tone and takes its
 * volume, pressures, peaks and curve points. Probe tones are matched either through the frequency
 * pairs in MultiHzProbeTone.ProbeToneIntTuples or as text such as "1000Hz". The builders catch
 * exceptions, log only the message, and return null, except the empty-saved builder, which returns
 * a minimal placeholder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

using NLog;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public partial class TympStarProConverter
  {
    public static MultiHzDelta BuildMultiHzDelta(
      Two_Zero.Client client,
      Two_Zero.MultiHzDataGroup dataGroup,
      ObservableCollection<MultiHzRawTympanometry> multiHzRawTympanometries,
      Pressure peakPressure
    )
    {
      try
      {
        if (multiHzRawTympanometries is null)
          return null;

        var multiHzDeltaData = dataGroup?.MultiHzDeltaData;

        if (multiHzDeltaData is null)
          return null;

        var resonanceFrequency =
          dataGroup.MultiHzResonanceTympData?.Frequency;

        // -1 marks a missing resonance frequency. A missing resonance record gives null instead,
        // which passes this check and leaves the probe tone at its default.
        if (resonanceFrequency == -1)
          return null;

        var multiHzProbeTone = default(MultiHzProbeTone);

        // Reverse lookup: each tuple pairs a probe tone with its frequency. The first tuple whose
        // frequency equals the resonance frequency wins, and with no match the probe tone stays
        // default.
        foreach (var probeToneTuple in MultiHzProbeTone.ProbeToneIntTuples)
        {
          if (object.Equals(probeToneTuple.Item2, resonanceFrequency))
          {
            multiHzProbeTone = probeToneTuple.Item1;
            break;
          }
        }

        var multiHzDelta = new MultiHzDelta
        {
          Ear = GetEar(dataGroup.EarSide),
          AdmittanceStatus = GetAdmittanceStatus(multiHzDeltaData.Admittance),
          MultiHzProbeTone = multiHzProbeTone,
          OriginatingDevice = TympanometerTypes.TympStarPro
        };

        // Without a peak pressure, only the header is returned, and Lines and Lines2 stay unset.
        if (peakPressure is null)
          return multiHzDelta;

        var multiHzDeltaLine1 = new MultiHzDeltaLine();
        var multiHzDeltaLine2 = new MultiHzDeltaLine();
        var multiHzDeltaLine3 = new MultiHzDeltaLine();
        var rawTympanometries = new ObservableCollection<MultiHzRawTympanometry>();

        // Each raw tympanogram is rebuilt field by field into a new instance, so the delta pass
        // works on its own collection instead of the caller's objects.
        foreach (
          var rawTymp in multiHzRawTympanometries.ToList()
        )
        {
          var tempRawTymp = new MultiHzRawTympanometry
          {
            TestTime = rawTymp.TestTime,
            Ear = rawTymp.Ear,
            MultiHzProbeTone = rawTymp.MultiHzProbeTone,
            TestType = rawTymp.TestType,
            Volume = rawTymp.Volume,
            VolumeGradient = rawTymp.VolumeGradient,
            PressureGradient = rawTymp.PressureGradient,
            TestDirection = rawTymp.TestDirection,
            StartPressure = rawTymp.StartPressure,
            Peaks = rawTymp.Peaks,
            XyPoints = rawTymp.XyPoints
          };

          rawTympanometries.Add(tempRawTymp);
        }

        foreach (var rawTymp in rawTympanometries)
        {
          var decreasingPressureXyPoints = new ObservableCollection<XyPair>();

          // A raw tympanogram with no points adds no point to any of the three lines.
          if (rawTymp.XyPoints.ToList().Count > 0)
          {
            foreach (var xyPoint in rawTymp.XyPoints)
            {
              // Null points are dropped so that First and the peak search below only see real
              // points.
              if (xyPoint is null)
                continue;

              decreasingPressureXyPoints.Add(xyPoint);
            }

            // The first remaining point is the start of the sweep and serves as the baseline for
            // both deltas.
            var firstPointXy = decreasingPressureXyPoints.First();

            // This picks the first point whose X lies within 0.1 of the peak pressure. For
            // example, a peak of -25 matches X = -25.05 but not -25.2. If nothing matches, First
            // throws, the catch below logs it, and the whole delta is null.
            var peakPressureXy = decreasingPressureXyPoints.ToList()
              .First(x => Math.Abs(x.X - peakPressure.Value) < .1);

            // The immittance delta is the immittance at the peak minus the immittance at the sweep
            // start, each computed from Y and phase under the group's admittance status.
            var immittance = ImmittanceCalculator.GetImmittance(
              peakPressureXy.Y, peakPressureXy.Phase, multiHzDelta.AdmittanceStatus
            ) - ImmittanceCalculator.GetImmittance(
              firstPointXy.Y, firstPointXy.Phase, multiHzDelta.AdmittanceStatus
            );

            double phase = peakPressureXy.Phase - firstPointXy.Phase;

            // need OS Probe frequency, not index
            var osProbeFrequency =
              Convert.ToDouble(
                MultiHzProbeTone.ProbeToneIntTuples.Where(
                  tuple => object.Equals(
                    tuple.Item1,
                    rawTymp.MultiHzProbeTone
                  )
                ).Select(
                  tuple => tuple.Item2
                ).FirstOrDefault()
              );

            var multiHzDeltaXyPair1 = new XyPair(osProbeFrequency, immittance);
            multiHzDeltaLine1.Add(multiHzDeltaXyPair1);

            // Line 2 plots phase delta against the probe frequency of each raw tympanogram, and is
            // only filled when a resonance result is present.
            if (dataGroup.MultiHzResonanceTympData != null)
            {
              var multiHzDeltaXyPair2 = new XyPair(
                osProbeFrequency,
                phase
              );

              multiHzDeltaLine2.Add(multiHzDeltaXyPair2);
            }

            var multiHzDeltaXyPair3 = new XyPair(osProbeFrequency, 0);
            multiHzDeltaLine3.Add(multiHzDeltaXyPair3);

          }
        }

        // Lines keeps the order immittance, phase, zero. Lines2 reuses the zero line and the phase
        // line, in that order.
        multiHzDelta.Lines = new List<MultiHzDeltaLine>
        {
          multiHzDeltaLine1,
          multiHzDeltaLine2,
          multiHzDeltaLine3
        };

        multiHzDelta.Lines2 = new List<MultiHzDeltaLine>
        {
          multiHzDeltaLine3,
          multiHzDeltaLine2
        };

        return multiHzDelta;
      }
      catch (Exception ex)
      {
        // Only the exception message is logged. Control then falls through to the null return.
        Logger.Error($"FindMultiHzDelta exception: {ex.Message}");
      }

      return null;
    }

    /// <summary>
    /// Builds the resonance tympanogram from the resonance record and the raw tympanogram recorded
    /// at the resonance frequency. It returns null if the record is missing, its frequency is -1,
    /// or no raw tympanogram has that probe tone.
    /// </summary>
    public static MultiHzResonanceTympanometry BuildMultiHzResonanceTympanometry(
      Two_Zero.Client client,
      Two_Zero.MultiHzDataGroup dataGroup,
      ObservableCollection<MultiHzRawTympanometry> multiHzRawTympanometries
    )
    {
      try
      {
        var multiHzResonanceTympData =
          dataGroup?.MultiHzResonanceTympData;

        if (multiHzResonanceTympData is null)
          return null;

        if (multiHzResonanceTympData.Frequency == -1)
          return null;

        // The probe tone is found by text. A frequency of 1000 becomes "1000Hz", which
        // GetMultiHzProbeTone maps to a tone.
        var resonanceProbeFrequency =
          GetMultiHzProbeTone(
            Convert.ToString(multiHzResonanceTympData.Frequency) + "Hz"
          );

        // A null raw collection makes FirstOrDefault throw. The catch then returns null for the
        // whole result.
        var multiHzRawTymp = multiHzRawTympanometries.FirstOrDefault(
          multiHzRawTympanometry => Equals(
            multiHzRawTympanometry.MultiHzProbeTone,
            resonanceProbeFrequency
          )
        );

        if (multiHzRawTymp is null)
          return null;

        var xaxisScaling = dataGroup.MultiHzResonanceTympData.DataScaling.XAxisScaling;
        var xaxisMin = xaxisScaling.Min;
        var xaxisMax = xaxisScaling.Max;
        // The first tick comes from the label positions. A NaN result is replaced by the axis
        // minimum when the object is built.
        var xAxisFirstTick = ToFirstTick(xaxisScaling.Labels.Positions.Values);

        var yaxisScaling = dataGroup.MultiHzResonanceTympData.DataScaling.YAxisScaling;
        var yaxisMin = yaxisScaling.Min;
        var yaxisMax = yaxisScaling.Max;
        var yAxisFirstTick = ToFirstTick(yaxisScaling.Labels.Positions.Values);

        // The calibration date is parsed with the invariant culture. A missing or unparseable date
        // throws, so the whole tympanogram comes back null.
        var calDate = DateTime.Parse(
          client.Session.DeviceInfo.LastCalDate,
          DateTimeFormatInfo.InvariantInfo
        );

        // The NaN tests use Equals because an == comparison with NaN is never true. Axis limits,
        // tick spacing and baseline status come from the resonance record, while volume and start
        // pressure come from the matched raw tympanogram.
        var multiHzResonanceTymp = new MultiHzResonanceTympanometry
        {
          Ear = GetEar(dataGroup.EarSide),
          MultiHzProbeTone = resonanceProbeFrequency,
          CreationDate = dataGroup.TestTime,
          EarCanalVolumeOrC1 = multiHzRawTymp.Volume,
          GradientStatus = GradientStatus.Off,
          StartPressure = multiHzRawTymp.StartPressure,
          YAxisMinimum = yaxisMin,
          YAxisMaximum = yaxisMax,
          OrigYScaleRange = new ScaleRange(yaxisMin, yaxisMax),
          YAxisFirstTick = Convert.ToDecimal(
            Equals(yAxisFirstTick, double.NaN)
              ? yaxisScaling.Min
              : yAxisFirstTick
          ),
          YAxisTickInterval = ToTickInterval(yaxisScaling.Labels.Positions.Values),
          XAxisMinimum = xaxisMin,
          XAxisMaximum = xaxisMax,
          XAxisFirstTick = Convert.ToDecimal(
            Equals(xAxisFirstTick, double.NaN)
              ? xaxisScaling.Min
              : xAxisFirstTick
          ),
          XAxisTickInterval = ToTickInterval(xaxisScaling.Labels.Positions.Values),
          BaselineStatus = multiHzResonanceTympData.Compensated
            ? OnOff.On
            : OnOff.Off,
          InstrumentDescription = new ShortText(client?.Session?.DeviceInfo?.DeviceName),
          InstrumentSerialNumber = new ShortText(client?.Session?.DeviceInfo?.Serial),
          OriginatingDevice = TympanometerTypes.TympStarPro,
          ProbeSerialNumber = client.Session.ProbeSerialNumber,
          ExaminerName = new ShortText(client.Session.Examiner),
          Reliability = new ShortText(client.Session.Reliability),
          AdmittanceStatus = GetAdmittanceStatus(multiHzResonanceTympData.Admittance),
          InstrumentCalibrationDate = calDate,
          OrigBaselineStatus = multiHzResonanceTympData.Compensated
            ? OnOff.On
            : OnOff.Off
        };

        // Pressure range and sweep rate are mapped from the data group settings, not from the raw
        // tympanogram.
        var pressureRange = GetPressureRange(dataGroup.PressureRange);
        var sweepRate = GetSweepRate(dataGroup.SweepRate);

        var diagnosticLine = new DiagnosticLine
        {
          TestDateTime = multiHzRawTymp.TestTime,
          Volume = multiHzRawTymp.Volume,
          VolumeGradient = multiHzRawTymp.VolumeGradient,
          PressureGradient = multiHzRawTymp.PressureGradient,
          GradientStatus = GradientStatus.Off
        };

        // GradientStatus was set to Off just above, so Gradient is always cleared here.
        if (Equals(diagnosticLine.GradientStatus, GradientStatus.Off))
          diagnosticLine.Gradient = null;

        // The peaks are copied into a list so the first one can be read by index.
        var tempPeaks = new List<TympanometryPeak>();

        foreach (var peak in multiHzRawTymp.Peaks)
        {
          tempPeaks.Add(peak);
        }

        diagnosticLine.AdmittanceStatus = GetAdmittanceStatus(
          multiHzResonanceTympData.Admittance
        );

        // Peak compliance and pressure come from the first peak; with no peaks they stay unset.
        if (tempPeaks.Count > 0)
        {
          diagnosticLine.PeakCompliance = tempPeaks[0].Impedance;
          diagnosticLine.PeakPressure = tempPeaks[0].Pressure;
        }
        diagnosticLine.PressureRange = pressureRange;
        diagnosticLine.PressureRate = sweepRate;

        // Only NegativeToPositive maps to that direction. Every other test direction becomes
        // PositiveToNegative.
        diagnosticLine.SweepDirection =
          GetTestDirection(multiHzRawTymp.TestDirection)
          == Two_Zero.TestDirection.NegativeToPositive
          ? SweepDirection.NegativeToPositive
          : SweepDirection.PositiveToNegative;

        diagnosticLine.TympanogramSubTypeY = string.Empty;
        diagnosticLine.TympanogramSubTypeY = string.Empty;
        diagnosticLine.TympanogramTypeBg = string.Empty;

        // Peaks and non-null points go onto one diagnostic line, which becomes the tympanogram's
        // only line.
        foreach (var peak in multiHzRawTymp.Peaks)
          diagnosticLine.Add(peak);

        foreach (var xyPoint in multiHzRawTymp.XyPoints)
        {
          if (xyPoint is null)
            continue;

          diagnosticLine.Add(xyPoint);
        }

        multiHzResonanceTymp.Add(diagnosticLine);

        return multiHzResonanceTymp;
      }
      catch (Exception ex)
      {
        Logger.Error($"FindMultiHzResonanceTympanometry exception: {ex.Message}");
      }

      return null;
    }

    public static ObservableCollection<MultiHzStandardTympanometry>
      BuildMultiHzSavedTympanometries(
        Two_Zero.Client client,
        Two_Zero.MultiHzDataGroup dataGroup,
        ObservableCollection<MultiHzRawTympanometry> multiHzRawTympanometries
      )
    {
      // These checks run outside the try. A null group, an empty or missing saved list, or missing
      // raw records all return null without logging.
      var multiHzSavedTympDatas = dataGroup?.MultiHzSavedTympDatas;

      if (multiHzSavedTympDatas is null)
        return null;

      if (multiHzSavedTympDatas.Length == 0)
        return null;

      if (dataGroup?.MultiHzRawTympDatas is null)
        return null;

      try
      {
        var multiHzSavedTymps = new ObservableCollection<MultiHzStandardTympanometry>();

        var index = 0;

        foreach (
          var multiHzSavedTympData in multiHzSavedTympDatas
        )
        {
          // A frequency of -1 maps to the invalid probe tone. Any other frequency is looked up as
          // text, for example 226 as "226Hz".
          var savedProbeFrequency = (multiHzSavedTympData.Frequency == -1)
            ? MultiHzProbeTone.InvalidMultiHzProbeTone
            : GetMultiHzProbeTone(
              Convert.ToString(multiHzSavedTympData.Frequency) + "Hz"
            );

          // The raw tympanogram is matched by probe tone. A null raw collection throws here, and
          // the catch returns null for the whole list.
          var multiHzRawTymp = multiHzRawTympanometries.FirstOrDefault(
            multiHzRawTympanometry => Equals(
              multiHzRawTympanometry.MultiHzProbeTone,
              savedProbeFrequency
            )
          );

          // The index is increased in both branches, so it is the 1-based position of the saved
          // record. For example, the third record gets 3 whether it is empty or not.
          if (multiHzRawTymp is null)
          {
            index++;

            // The raw argument is always null in this branch.
            var emptyMultiHzSavedTymp = BuildEmptyMultiHzSavedTympanometry(
              client,
              dataGroup,
              multiHzSavedTympData,
              multiHzRawTymp,
              index
            );

            multiHzSavedTymps.Add(emptyMultiHzSavedTymp);

            continue;
          }

          index++;

          var multiHzSavedTymp = BuildMultiHzSavedTympanometry(
            client,
            dataGroup,
            multiHzSavedTympData,
            multiHzRawTymp,
            index
          );

          multiHzSavedTymps.Add(multiHzSavedTymp);
        }

        // The result holds one entry per saved record, in input order.
        return multiHzSavedTymps;
      }
      catch (Exception ex)
      {
        Logger.Error($"FindMultiHzSavedTympnometries exception: {ex.Message}");
      }

      return null;
    }

    /// <summary>
    /// Builds a placeholder saved tympanogram for a saved record with no matching raw data. It has
    /// an invalid probe tone and no curve, and carries only header fields; rawTympData is not read.
    /// </summary>
    public static MultiHzStandardTympanometry BuildEmptyMultiHzSavedTympanometry(
      Two_Zero.Client client,
      Two_Zero.MultiHzDataGroup dataGroup,
      Two_Zero.MultiHzSavedTympData
        savedTympData,
      MultiHzRawTympanometry rawTympData,
      int index
    )
    {
      if (savedTympData is null)
        return null;

      try
      {
        // A null client or session makes this line throw, so the fallback at the end is returned.
        var calDate = DateTime.Parse(
          client.Session.DeviceInfo.LastCalDate,
          DateTimeFormatInfo.InvariantInfo
        );

        var multiHzStandardTymp = new MultiHzStandardTympanometry
        {
          Ear = GetEar(dataGroup.EarSide),
          MultiHzProbeTone = MultiHzProbeTone.InvalidMultiHzProbeTone,
          CreationDate = dataGroup.TestTime,
          GradientStatus = GradientStatus.Off,
          BaselineStatus = savedTympData.Compensated
            ? OnOff.On
            : OnOff.Off,
          InstrumentDescription = new ShortText(client?.Session?.DeviceInfo?.DeviceName),
          InstrumentSerialNumber = new ShortText(client?.Session?.DeviceInfo?.Serial),
          OriginatingDevice = TympanometerTypes.TympStarPro,
          ProbeSerialNumber = client?.Session.ProbeSerialNumber,
          ExaminerName = new ShortText(client?.Session.Examiner),
          Reliability = new ShortText(client?.Session.Reliability),
          AdmittanceStatus = GetAdmittanceStatus(savedTympData.Admittance),
          InstrumentCalibrationDate = calDate,
          OrigBaselineStatus = savedTympData.Compensated
            ? OnOff.On
            : OnOff.Off
        };

        // Indexes 1 to 3 select SavedTymp1 to SavedTymp3. Any other index leaves the subtype
        // unset.
        if (index == 1)
          multiHzStandardTymp.MultiHzSubTestType = MultiHzSubTestType.SavedTymp1;

        if (index == 2)
          multiHzStandardTymp.MultiHzSubTestType = MultiHzSubTestType.SavedTymp2;

        if (index == 3)
          multiHzStandardTymp.MultiHzSubTestType = MultiHzSubTestType.SavedTymp3;

        return multiHzStandardTymp;
      }
      catch (Exception ex)
      {
        Logger.Error($"FindMultiHzStandardTympanometry exception: {ex.Message}");
      }

      // After a logged exception this returns a minimal object instead of null: admittance B,
      // baseline off and the invalid probe tone.
      return new MultiHzStandardTympanometry
      {
        AdmittanceStatus = AdmittanceStatus.B,
        BaselineStatus = OnOff.Off,
        MultiHzProbeTone = MultiHzProbeTone.InvalidMultiHzProbeTone
      };
    }
  }
}
