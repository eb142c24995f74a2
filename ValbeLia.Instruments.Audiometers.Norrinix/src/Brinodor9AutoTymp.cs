/*
 * Turns result messages from a screening audiometer with automatic tympanometry into domain tests
 * and publishes them as test batteries through change-notifying properties. Each incoming output
 * message first rotates three builders (audiometry, 226 Hz tympanometry and 1000 Hz tympanometry)
 * that are keyed by the message sequence number. It is then decoded by type into an Audiometry or
 * a ScreeningTympanometry with its reflex data, and that result is handed to the matching builder.
 * When a builder finishes, it pushes its results into shared buffers and restarts a one-second
 * timer. When the timer elapses, the buffered results are published as batteries and the buffers
 * are cleared. Builder fields are guarded by locking the instance, while buffers and the timer are
 * guarded by bufferLock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Communication;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output;
using ValbeLia.Instruments.Legacy.Communication;
using NLog;
using AdmittanceStatus = ValbeLia.IxtadorTympanometry.Domain.Model.AdmittanceStatus;
using PressureRange = ValbeLia.IxtadorTympanometry.Domain.Model.PressureRange;
using PressureRate = ValbeLia.IxtadorTympanometry.Domain.Model.PressureRate;
using ProbeTone = ValbeLia.IxtadorTympanometry.Domain.Model.ProbeTone;
using Stimulus = ValbeLia.IxtadorTympanometry.Domain.Model.Stimulus;
using StimulusEarStatus = ValbeLia.IxtadorTympanometry.Domain.Model.StimulusEarStatus;
using SweepDirection = ValbeLia.IxtadorTympanometry.Domain.Model.SweepDirection;
using Trace = ValbeLia.IxtadorTympanometry.Domain.Model.Trace;
using TympanometerTypes = ValbeLia.IxtadorTympanometry.Domain.Model.TympanometerTypes;

namespace ValbeLia.Instruments.Audiometers.Norrinix
{
  /// <summary>
  /// Acts as both an audiometer and a tympanometer on one message channel, so a single device
  /// object yields an audiometry battery and a tympanometry battery.
  /// </summary>
  public class Brinodor9AutoTymp : Audiometer, ITympanometer<Tympanometry>, IDevice
  {
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    public static readonly ShortText DeviceDescription = new ShortText("IXTADOR 39 Auto Tymp");
    /// <summary>
    /// Taken from the TympanometryTestBattery property expression, so the name follows a rename of
    /// that property.
    /// </summary>
    public static readonly string TympanometryTestBatteryPropertyName =
        TypeUtil.GetPropertyName<Brinodor9AutoTymp>(x => x.TympanometryTestBattery);
    private readonly IMessageChannel messageChannel;

    /// <summary>
    /// Current builders, one per result kind. All three are replaced together whenever a message
    /// carries a different sequence number, and they are read and swapped only while the instance
    /// is locked.
    /// </summary>
    private AudBatteryBuilder audBatteryBuilder;
    private ScreeningTympanometryBuilder hz226Builder;
    private ScreeningTympanometryBuilder hz1000Builder;

    private readonly Property<bool> isEnabledProperty;

    private readonly Property<ITestBattery> audiometryTestBatteryProperty;

    private readonly Property<ITestBattery> tympanometryTestBatteryProperty;

    /// <summary>
    /// Buffers of finished tests waiting to be published. They are filled by the builder completion
    /// handlers and emptied by TransferTimerOnElapsed, always under bufferLock.
    /// </summary>
    private readonly List<Tympanometry> tympanometries;
    private readonly List<Audiometry> audiometries;

    private ShortText serialNumber;

    /// <summary>
    /// The timer is restarted (Stop then Start) on each buffered result, so the batteries are
    /// published only after a full interval passes with no new result.
    /// </summary>
    private Timer transferTimer;

    private readonly object bufferLock = new object();

    /// <summary>
    /// The quiet period after the last finished test before the tests are published.
    /// </summary>
    private const double TransferIntervalMilliseconds = 1000;

    public event Action<object, EventArgs> IoActivityEvent;
    public event Action<object, EventArgs> CommunicationErrorEvent;
    public event Action<int, EventArgs> InstrumentErrorMessage;
    public event Action<Tympanometry> NewTestEvent;
    public event Action<string> UnsupportedTestEvent;
    public event Action<string> MessageErrorEvent;

    /// <summary>
    /// The channel subscriptions are made last, after the properties, buffers and timer exist, so
    /// that a message arriving at once finds every field it needs.
    /// </summary>
    public Brinodor9AutoTymp(IMessageChannel messageChannel)
    {
      this.messageChannel = messageChannel.VerifyMandatoryArgument(nameof(messageChannel));
      var propertyFactory = new PropertyFactory<Brinodor9AutoTymp>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(IsEnabledPropertyName, out isEnabledProperty, true);
      propertyFactory.CreateProperty(TestBatteryPropertyName, out audiometryTestBatteryProperty);
      propertyFactory.CreateProperty(TympanometryTestBatteryPropertyName, out tympanometryTestBatteryProperty);
      tympanometries = new List<Tympanometry>();
      audiometries = new List<Audiometry>();
      transferTimer = new Timer(TransferIntervalMilliseconds);
      transferTimer.Elapsed += TransferTimerOnElapsed;
      messageChannel.MessageReceivedEvent += OnMessageReceivedEvent;
      messageChannel.CommunicationErrorEvent += OnCommunicationError;
    }

    public override bool IsEnabled => isEnabledProperty.Value;
    public override ShortText SerialNumber => serialNumber;

    public ShortText ProbeSerialNumber { get; set; }

    public override ShortText Description => DeviceDescription;

    public override ITestBattery TestBattery => audiometryTestBatteryProperty.Value;
    public ITestBattery TympanometryTestBattery => tympanometryTestBatteryProperty.Value;

    public override AudiometerType AudiometerType
    {
      get { return AudiometerType.Norrinix; }
    }

    public TympanometerTypes TympanometerType => TympanometerTypes.Norrinix;

    public override Version FirmwareVersion => null; // no firmware version for Norrinix auto tymp

    public void SetSerialNumber(ShortText newSerialNumber)
    {
      serialNumber = newSerialNumber;
    }

    /// <summary>
    /// Detaches and disposes the transfer timer before disposing the message channel.
    /// </summary>
    public override void Dispose()
    {
      if (transferTimer!=null)
      {
        transferTimer.Elapsed -= TransferTimerOnElapsed;
        transferTimer.Dispose();
      }
      messageChannel.Dispose();
    }

    public void ClearTympanometryBuffer()
    {
      tympanometries.Clear();
    }

    public void ClearAudiometryBuffer()
    {
      audiometries.Clear();
    }

    private void OnCommunicationError()
    {
      CommunicationErrorEvent(null, null);
    }

    /// <summary>
    /// Messages that are not IOutputMessage are dropped before any builder is touched. Every output
    /// message, including one of an unrecognised type, still rotates the builders and raises IO
    /// activity.
    /// </summary>
    private void OnMessageReceivedEvent(IMessage iMessage)
    {
      if (!(iMessage is IOutputMessage))
      {
        return;
      }

      // Builders retired by this message are collected here so they can be completed outside the
      // lock.
      AudBatteryBuilder builderToComplete = null;
      ScreeningTympanometryBuilder hz226ToComplete = null;
      ScreeningTympanometryBuilder hz1000ToComplete = null;

      var outputMessage = iMessage as IOutputMessage;
      // The builder fields are swapped under the lock, but the old builders are completed after it
      // is released. Their completion handlers then touch the shared buffers and the transfer
      // timer under bufferLock, not this lock.
      lock (this)
      {
        // A builder is created lazily on the first message. It is retired when the sequence number
        // changes: with the builders at 7, a message numbered 8 retires all three and starts new
        // ones at 8.
        if (audBatteryBuilder == null)
        {
          audBatteryBuilder = new AudBatteryBuilder(outputMessage.SequenceNumber, OnAudBuilderComplete);

        }
        else if (audBatteryBuilder.SequenceNumber != outputMessage.SequenceNumber)
        {
          builderToComplete = audBatteryBuilder;
          audBatteryBuilder = new AudBatteryBuilder(outputMessage.SequenceNumber, OnAudBuilderComplete);
        }
        if (hz226Builder == null)
        {
          hz226Builder = new ScreeningTympanometryBuilder(outputMessage.SequenceNumber, OnScreeningTympanometryBuilderComplete);
        }
        else if (hz226Builder.SequenceNumber != outputMessage.SequenceNumber)
        {
          hz226ToComplete = hz226Builder;
          hz226Builder = new ScreeningTympanometryBuilder(outputMessage.SequenceNumber, OnScreeningTympanometryBuilderComplete);
        }
        if (hz1000Builder == null)
        {
          hz1000Builder = new ScreeningTympanometryBuilder(outputMessage.SequenceNumber, OnScreeningTympanometryBuilderComplete);
        }
        else if (hz1000Builder.SequenceNumber != outputMessage.SequenceNumber)
        {
          hz1000ToComplete = hz1000Builder;
          hz1000Builder = new ScreeningTympanometryBuilder(outputMessage.SequenceNumber, OnScreeningTympanometryBuilderComplete);
        }
      }
      if (builderToComplete != null)
      {
        builderToComplete.Complete();
      }
      if (hz226ToComplete != null)
      {
        hz226ToComplete.Complete();
      }
      if (hz1000ToComplete != null)
      {
        hz1000ToComplete.Complete();
      }

      RaiseIoActivityEvent(null, null);

      // Dispatch happens after rotation, so the decoded result always goes to a builder carrying
      // this message's sequence number.
      if (iMessage is AudiometryTestResultsMessage)
      {
        OnMessageReceived(iMessage as AudiometryTestResultsMessage);
      }

      else if (iMessage is TympanometryAndReflexTestResults226HzMessage)
      {
        OnMessageReceived(iMessage as TympanometryAndReflexTestResults226HzMessage);
      }

      else if (iMessage is TympanometryAndReflexTestResults1000HzMessage)
      {
        OnMessageReceived(iMessage as TympanometryAndReflexTestResults1000HzMessage);
      }

      else
      {
        Logger.Debug($"Unknown message received. It was not processed. The message is = {iMessage}");
      }
    }

    /// <summary>
    /// Buffers a finished screening tympanometry unless one with the same ear and probe tone is
    /// already waiting. Until the timer flushes the buffer, the first result for a given ear and
    /// tone is the one kept.
    /// </summary>
    private void OnScreeningTympanometryBuilderComplete(ScreeningTympanometry screeningTympanometry)
    {
      lock (bufferLock)
      {
        // The duplicate check enumerates a copy of the buffer.
        if (!new List<Tympanometry>(tympanometries).Any(t =>
            Equals(t.Ear, screeningTympanometry.Ear) &&
            Equals(t.ProbeTone, screeningTympanometry.ProbeTone)))
        {
          // Restarting the timer here postpones publication for another full interval after each
          // accepted result.
          transferTimer.Stop();
          tympanometries.Add(screeningTympanometry);
          transferTimer.Start();
        }
      }
    }

    /// <summary>
    /// Buffers each Audiometry in the finished battery and ignores entries of any other type. The
    /// timer is stopped first and restarted afterwards, so publication waits one full interval
    /// after the last battery.
    /// </summary>
    private void OnAudBuilderComplete(ITestBattery iTestBattery)
    {
      lock (bufferLock)
      {
        transferTimer.Stop();
        foreach (var test in iTestBattery)
        {
          var audiometry = test as Audiometry;
          if (audiometry != null)
          {
            audiometries.Add(audiometry);
          }
        }
        transferTimer.Start();
      }
    }

    /// <summary>
    /// Builds the 1000 Hz tympanometry and hands it to the current 1000 Hz builder, then attaches
    /// screener reflex data to that same object. The builder stores the reference, so these later
    /// additions reach whatever the builder completes.
    /// </summary>
    private void OnMessageReceived(TympanometryAndReflexTestResults1000HzMessage message)
    {
      var tymp = ExtractTympanometryTest(message);

      // Locking the instance stops another message from swapping hz1000Builder while it is being
      // used.
      lock (this)
      {
        hz1000Builder.Add(tymp);
      }

      foreach (var reflexTympanometry in ExtractReflexThresholdTympanometryTests(message))
      {
        // Only Ipsilateral maps to the ipsilateral screening status; anything else, including
        // SteadyContralateral from the extractor, becomes Contralateral.
        var stimulusEarStatus = Equals(reflexTympanometry.StimulusEarStatus, StimulusEarStatus.Ipsilateral)
            ? ScreeningStimulusEarStatus.Ipsilateral
            : ScreeningStimulusEarStatus.Contralateral;
        var stimulus = reflexTympanometry.Activator;
        var traces = reflexTympanometry.Traces;
        var stopHearingLevel = reflexTympanometry.StopHearingLevel;

        // A reflex test whose traces are null or empty adds no screener data. Only the first trace
        // supplies the reflex result, and the intensity is stored as the text of StopHearingLevel.
        if (traces != null)
        {
          var trace = traces.FirstOrDefault();
          if (trace != null)
          {
            var reflexResult = trace.ReflexResult;

            tymp.Add(new ScreenerReflexData()
            {
                StimulusEarStatus = stimulusEarStatus,
                ReflexFrequency = stimulus,
                ReflexResult = reflexResult,
                Intensity = stopHearingLevel.ToString()
            });
          }
        }
      }
    }

    /// <summary>
    /// Same flow as the 1000 Hz overload, but for 226 Hz results, which go to hz226Builder.
    /// </summary>
    private void OnMessageReceived(TympanometryAndReflexTestResults226HzMessage message)
    {
      var tymp = ExtractTympanometryTest(message);
      lock (this)
      {
        hz226Builder.Add(tymp);
      }

      foreach (var reflexTympanometry in ExtractReflexThresholdTympanometryTests(message))
      {
        var stimulusEarStatus = Equals(reflexTympanometry.StimulusEarStatus, StimulusEarStatus.Ipsilateral)
            ? ScreeningStimulusEarStatus.Ipsilateral
            : ScreeningStimulusEarStatus.Contralateral;
        var stimulus = reflexTympanometry.Activator;
        var traces = reflexTympanometry.Traces;
        var stopHearingLevel = reflexTympanometry.StopHearingLevel;

        if (traces != null)
        {
          var trace = traces.FirstOrDefault();
          if (trace != null)
          {
            var reflexResult = trace.ReflexResult;

            tymp.Add(new ScreenerReflexData()
            {
              StimulusEarStatus = stimulusEarStatus,
              ReflexFrequency = stimulus,
              ReflexResult = reflexResult,
              Intensity = stopHearingLevel.ToString()
            });
          }
        }
      }
    }

    /// <summary>
    /// Maps a 1000 Hz result message to a ScreeningTympanometry holding one smoothed diagnostic
    /// line whose points come from the message's pressure/compliance measurements.
    /// </summary>
    private ScreeningTympanometry ExtractTympanometryTest(TympanometryAndReflexTestResults1000HzMessage message)
    {
      // An axis scale of exactly 5.0 selects Scale11; any other value selects Scale12. The chosen
      // scale supplies the Y axis bounds.
      var yAxisScale = Equals(message.ComplianceAxisScale.Value, 5.0) ?
          YAxisScale.Scale11 :
          YAxisScale.Scale12;

      var tymp = new ScreeningTympanometry
      {
          Ear = message.EarSide,
          CreationDate = DateTime.Now,
          EarCanalVolumeOrC1 = message.EarCanalVolume.Value,
          GradientStatus = GradientStatus.TympWithDaPa,
          ProbeTone = ProbeTone.Hz1000,
          StartPressure = message.GradientPressure,
          YAxisMinimum = yAxisScale.MinimumValue,
          YAxisMaximum = yAxisScale.MaximumValue,
          BaselineStatus = OnOff.Off,
          InstrumentDescription = Description,
          InstrumentSerialNumber = serialNumber,
          ProbeSerialNumber = (string)ProbeSerialNumber,
          OriginatingDevice = TympanometerTypes.Norrinix
      };

      // A peak compliance below 0.1 is stored as NaN here, while the 226 Hz extractor stores null
      // for the same case.
      var line = new DiagnosticLine
      {
          AdmittanceStatus = AdmittanceStatus.Y,
          PeakCompliance = message.PeakComplianceVolume.Value < 0.1 ? double.NaN : (double?) message.PeakComplianceVolume.Value,
          PeakPressure = message.PeakPressure,
          PressureRange = PressureRange.Normal,
          PressureRate = PressureRate._200DaPaSec,
          SweepDirection = SweepDirection.PositiveToNegative,
      };

      // The gradient is set only when the message carries a gradient pressure; otherwise the line
      // keeps its default.
      if (message.GradientPressure != null)
      {
        line.Gradient = (double) message.GradientPressure.Value;
      }
      // Points are added in message order, which is the order TrySmooth averages over.
      foreach (var measurementPoint in message.MeasurementPoints)
      {
        line.Add(new XyPair(measurementPoint.Pressure.Value, measurementPoint.Compliance.Value));
      }

      // Smoothing must run before the line is attached, because it rewrites Y values in place.
      TrySmooth(line);
      tymp.Add(line);

      return tymp;
    }
    /// <summary>
    /// 226 Hz counterpart of the 1000 Hz extractor, differing in axis scales, baseline status,
    /// pressure rate, probe tone and how a small peak is stored.
    /// </summary>
    private ScreeningTympanometry ExtractTympanometryTest(TympanometryAndReflexTestResults226HzMessage message)
    {
      // An axis scale of exactly 1.5 selects Scale9; any other value selects Scale10.
      var yAxisScale = Equals(message.ComplianceAxisScale.Value, 1.5) ?
          YAxisScale.Scale9 :
          YAxisScale.Scale10;

      var tymp = new ScreeningTympanometry
      {
          Ear = message.EarSide,
          CreationDate = DateTime.Now,
          EarCanalVolumeOrC1 = message.EarCanalVolume.Value,
          GradientStatus = GradientStatus.TympWithDaPa,
          ProbeTone = ProbeTone.Hz226,
          StartPressure = message.GradientPressure,
          YAxisMinimum = yAxisScale.MinimumValue,
          YAxisMaximum = yAxisScale.MaximumValue,
          BaselineStatus = OnOff.On,
          InstrumentDescription = Description,
          InstrumentSerialNumber = serialNumber,
          ProbeSerialNumber = (string)ProbeSerialNumber,
          OriginatingDevice = TympanometerTypes.Norrinix
      };

      // A peak compliance below 0.1 is stored as null.
      var line = new DiagnosticLine
      {
          AdmittanceStatus = AdmittanceStatus.Y,
          PeakCompliance = message.PeakComplianceVolume.Value < 0.1 ? (double?) null : message.PeakComplianceVolume.Value,
          PeakPressure = message.PeakPressure,
          PressureRange = PressureRange.Normal,
          PressureRate = PressureRate._600DaPaSec,
          SweepDirection = SweepDirection.PositiveToNegative,
      };

      if (message.GradientPressure != null)
      {
        line.Gradient = (double)message.GradientPressure.Value;
      }

      foreach (var measurementPoint in message.MeasurementPoints)
      {
        line.Add(new XyPair(measurementPoint.Pressure.Value, measurementPoint.Compliance.Value));
      }

      TrySmooth(line);
      tymp.Add(line);

      return tymp;
    }

    /// <summary>
    /// Replaces each Y value with the mean of up to three recent original Y values, always
    /// including its own, and leaves points within 0.001 of the maximum untouched so the peak
    /// survives. For Ys 0.2, 0.4, 0.6, 0.8, 1.0 the result is 0.2, 0.3, 0.4, 0.6, 1.0.
    /// </summary>
    private void TrySmooth(DiagnosticLine line)
    {
      var values = new List<double>();
      var count = 0;
      // Enumerable.Max throws InvalidOperationException when the line has no points.
      var max = line.XyPairs.Max(x => x.Y);
      foreach (var pair in line.XyPairs)
      {
        // Once the window is full, the oldest value (at the end of the list) is dropped. A skipped
        // peak still shrinks the window, so the point after a peak averages over at most three
        // values again.
        if (count >= 3)
        {
          count--;
          values.RemoveAt(count);
        }
        if (Math.Abs(pair.Y - max) <= 0.001)
        {
          continue;
        }
        // The original value is inserted before Y is overwritten, so later averages use raw
        // values, not smoothed ones.
        values.Insert(0, pair.Y);
        pair.Y = values.Sum() / ++count;
      }
    }

    /// <summary>
    /// Creates one ReflexThresholdTympanometry for each reflex test in the 226 Hz message. Each
    /// covers a single intensity (start equals stop), its stimulus comes from ToStimulus, and its
    /// pressure is the message's peak pressure.
    /// </summary>
    private IEnumerable<ReflexThresholdTympanometry> ExtractReflexThresholdTympanometryTests(TympanometryAndReflexTestResults226HzMessage message)
    {
      var result = new List<ReflexThresholdTympanometry>();
      foreach (var reflexTest in message.ReflexTests)
      {
        var data = new ReflexThresholdTympanometry
        {
            Ear = message.EarSide,
            CreationDate = DateTime.Now,
            AutoSequence = OnOff.On,
            ProbeTone = ProbeTone.Hz226,
            Timebase = new Millisecond(1000),
            AdmittanceStatus = AdmittanceStatus.Y,
            StimulusEarStatus = reflexTest.IsIpsi ? StimulusEarStatus.Ipsilateral : StimulusEarStatus.SteadyContralateral,
            OnDuration = new Millisecond(1000),
            StartHearingLevel = reflexTest.IntensityLevel,
            StopHearingLevel = reflexTest.IntensityLevel,
            Activator = ToStimulus(reflexTest.Frequency),
            Pressure = new Pressure(message.PeakPressure.Value),
            IntensityUnit = IntensityUnit.HearingLevel,
            TraceMark = 0,
            TraceType = TraceType.AsteriskTs,
            ReflexResult = reflexTest.ReflexResult,
            InstrumentDescription = Description,
            InstrumentSerialNumber = serialNumber,
            ProbeSerialNumber = (string)ProbeSerialNumber,
            OriginatingDevice = TympanometerTypes.Norrinix
        };

        // The summary trace pairs the test's intensity with its reflex average and result.
        data.Add(new Trace(reflexTest.IntensityLevel, reflexTest.ReflexAverage.Value) { ReflexResult = reflexTest.ReflexResult });

        /*
         IXTADOR-39 is supposed to record the baseline compliance, but only sends zero value measures,
         then it also makes the peak as the last point and peak pressure 0
         this is not correct within the spec, hence this corrections here are made 
         */
        var traceStart = 0.0;
        var baseline = reflexTest.BaselineAverage.Value;
        // The curve starts at the origin, and each measurement follows at 0.125 steps relative to
        // the baseline. With baseline 0.5 and measurements 0.52 and 0.55 the points are (0, 0),
        // (0.125, about 0.02) and (0.25, about 0.05).
        data.Add(new XyPair(0.0, 0.0));
        traceStart += 0.125;

        foreach (var measurement in reflexTest.ReflexComplianceMeasurements)
        {
          data.Add(new XyPair(traceStart, measurement.Compliance.Value - baseline));
          traceStart += 0.125;
        }
        result.Add(data);
      }
      return result;
    }

    /// <summary>
    /// 1000 Hz counterpart of the reflex extractor. It adds no timebase and no ReflexResult in the
    /// initializer, and it adds curve points only for a detected reflex.
    /// </summary>
    private IEnumerable<ReflexThresholdTympanometry> ExtractReflexThresholdTympanometryTests(TympanometryAndReflexTestResults1000HzMessage message)
    {
      var result = new List<ReflexThresholdTympanometry>();
      foreach (var reflexTest in message.ReflexTests)
      {
        var data = new ReflexThresholdTympanometry
        {
            Ear = message.EarSide,
            CreationDate = DateTime.Now,
            AutoSequence = OnOff.On,
            ProbeTone = ProbeTone.Hz1000,
            AdmittanceStatus = AdmittanceStatus.Y,
            StimulusEarStatus = reflexTest.IsIpsi ? StimulusEarStatus.Ipsilateral : StimulusEarStatus.SteadyContralateral,
            OnDuration = new Millisecond(1000),
            StartHearingLevel = reflexTest.IntensityLevel,
            StopHearingLevel = reflexTest.IntensityLevel,
            Activator = ToStimulus(reflexTest.Frequency),
            Pressure = new Pressure(message.PeakPressure.Value),
            IntensityUnit = IntensityUnit.HearingLevel,
            TraceMark = 0,
            TraceType = TraceType.AsteriskTs,
            InstrumentDescription = Description,
            InstrumentSerialNumber = serialNumber,
            ProbeSerialNumber = (string)ProbeSerialNumber,
            OriginatingDevice = TympanometerTypes.Norrinix
        };

        data.Add(new Trace(reflexTest.IntensityLevel, reflexTest.ReflexAverage.Value) { ReflexResult = reflexTest.ReflexResult });

        // When no reflex was detected, the test keeps only its summary trace.
        if (Equals(reflexTest.ReflexResult, ReflexTestResults.RefexDetected))
        {
          var traceStart = 0.0;
          var canalVolume = message.EarCanalVolume.Value;

          foreach (var measurement in reflexTest.ReflexComplianceMeasurements)
          {
            // X advances by 1 per measurement from 0, and Y is the ear canal volume minus the
            // compliance. With a canal volume of 1.2 and measurements 1.1 and 1.0 the points are
            // (0, about 0.1) and (1, about 0.2).
            data.Add(new XyPair(traceStart, canalVolume - measurement.Compliance.Value));
            traceStart++;
          }
        }
        result.Add(data);
      }
      return result;
    }

    /// <summary>
    /// Maps the four supported reflex frequencies to tone stimuli by equality against the
    /// FrequencyUtil constants.
    /// </summary>
    private static Stimulus ToStimulus(Hertz frequency)
    {
      if (frequency == FrequencyUtil.F500)
      {
        return Stimulus.Tone500Hz;
      }
      if (frequency == FrequencyUtil.F1000)
      {
        return Stimulus.Tone1000Hz;
      }
      if (frequency == FrequencyUtil.F2000)
      {
        return Stimulus.Tone2000Hz;
      }
      if (frequency == FrequencyUtil.F4000)
      {
        return Stimulus.Tone4000Hz;
      }
      // Any other frequency yields null, which then becomes the reflex test's Activator and the
      // screener's ReflexFrequency.
      return null;
    }

    /// <summary>
    /// Builds one air-conduction audiometry for the message's ear from the measured supported
    /// frequencies, then hands it to the current audiometry builder.
    /// </summary>
    private void OnMessageReceived(AudiometryTestResultsMessage message)
    {
      var details = new List<SoundAudiometryDetail>();
      foreach (var frequency in AudiometryTestResultsMessage.SupportedFrequencies)
      {
        var measurement = message.GetMeasurement(frequency);
        // Frequencies with no measurement are skipped. A measurement with no response is still
        // recorded, with the NoResponse status.
        if (measurement != null)
        {
          var soundAudiometryDetail = new SoundAudiometryDetail(
              measurement.HasNoResponse ? CompletionStatus.NoResponse : CompletionStatus.Successful,
              message.EarSide,
              frequency,
              measurement.HearingLevel,
              (Decibel) null,
              ConductionType.Air,
              TestType.PureToneLowFrequency);
          details.Add(soundAudiometryDetail);
        }
      }
      // A message with no measured frequency produces nothing and leaves the builder unchanged.
      if (details.Count <= 0)
      {
        return;
      }
      var audiometry = SoundAudiometryUtil.CreateSoundAudiometry(
          GaldaLin.GaldaLin.Domain.Model.MeasurementType.HearingLevel,
          ConductionType.Air,
          Assist.Unaided, 
          message.EarSide,
          TestType.PureToneLowFrequency,
          Enumeration<BoneVibrator>.DefaultValue,
          null,
          new ShortText("deviceDescription"),
          GaldaLin.Domain.Model.Stimulus.Tone,
          true);
      // The instrument fields set by the factory call are overwritten with this device's
      // description, serial number and type, and SII is cleared.
      audiometry.InstrumentDescription = Description;
      audiometry.InstrumentSerialNumber = SerialNumber;
      audiometry.OriginatingAudiometer = AudiometerType.Norrinix;
      audiometry.SII = null;
      audiometry.Add(details);

      // Guarded like the tympanometry paths, because audBatteryBuilder may be swapped by a
      // concurrent message.
      lock (this)
      {
        audBatteryBuilder.Add(audiometry);
      }
    }

    /// <summary>
    /// Publishes whatever has been buffered once the quiet interval passes. It holds bufferLock so
    /// that no completion handler can add to the buffers between publishing and clearing.
    /// </summary>
    private void TransferTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
    {
      lock (bufferLock)
      {
        // Stopping the timer keeps it from firing again until a new result restarts it.
        transferTimer.Stop();
        if (tympanometries.Any())
        {
          // A property is assigned only when its buffer is non-empty, so an empty flush leaves the
          // previously published battery in place.
          tympanometryTestBatteryProperty.Value = new TestBattery<Tympanometry>(ObjectUtil.Clone(tympanometries));
        }
        if (audiometries.Any())
        {
          audiometryTestBatteryProperty.Value = new TestBattery<Audiometry>(ObjectUtil.Clone(audiometries));
        }
        // The buffers are emptied after publishing; the batteries are built from ObjectUtil.Clone
        // results rather than from the lists being cleared.
        ClearTympanometryBuffer();
        ClearAudiometryBuffer();
      }
    }

    /// <summary>
    /// Collects the latest screening tympanometry for each ear within one sequence number. It
    /// reports them through the completion handler when eventHystereses calls OnQuiesent.
    /// </summary>
    private class ScreeningTympanometryBuilder
    {
      private readonly Action<ScreeningTympanometry> completionHandler;

      private ScreeningTympanometry leftEarScreeningTympanometry;
      private ScreeningTympanometry rightEarScreeningTympanometry;

      private readonly EventHystereses eventHystereses;
      private readonly int sequenceNumber;

      public ScreeningTympanometryBuilder(int sequenceNumber, Action<ScreeningTympanometry> completionHandler)
      {
        this.completionHandler = completionHandler;
        // eventHystereses is signalled on every Add, receives Expire from Complete, and has
        // OnQuiesent as its callback.
        eventHystereses = new EventHystereses(() => { }, OnQuiesent, 3000);
        this.sequenceNumber = sequenceNumber;
      }

      public int SequenceNumber
      {
        get { return sequenceNumber; }
      }

      /// <summary>
      /// Null results are ignored. Otherwise the result becomes the current one for its ear,
      /// replacing any earlier result for that ear in this builder.
      /// </summary>
      public void Add(ScreeningTympanometry screeningTympanometry)
      {
        Logger.Debug("++++ Add screeningTympanometry");
        if (screeningTympanometry == null)
        {
          return;
        }

        eventHystereses.OnEvent();

        // Any ear other than Left is stored in the right-ear slot.
        var previous = Equals(screeningTympanometry.Ear, Ear.Left) ? leftEarScreeningTympanometry : rightEarScreeningTympanometry;
        if (Equals(screeningTympanometry.Ear, Ear.Left))
        {
          leftEarScreeningTympanometry = screeningTympanometry;
        }
        else
        {
          rightEarScreeningTympanometry = screeningTympanometry;
        }
        if (previous == null)
        {
          return;
        }

        // When the earlier result differs from the new one in probe tone and also in Y axis
        // bounds, the earlier object's lines are replaced by the new result's lines. The earlier
        // object is already out of its slot at this point.
        if (!(Equals(previous.ProbeTone, screeningTympanometry.ProbeTone)) && !(Equals(previous.YAxisMinimum, screeningTympanometry.YAxisMinimum) && Equals(previous.YAxisMaximum, screeningTympanometry.YAxisMaximum)))
        {
          previous.RemoveLines();
          foreach (var line in screeningTympanometry.Lines)
          {
            previous.Add(line);
          }
        }
      }

      /// <summary>
      /// Forces completion when a newer sequence number retires this builder.
      /// </summary>
      public void Complete()
      {
        eventHystereses.Expire();
      }

      /// <summary>
      /// Reports the left ear first and then the right, skipping whichever is missing.
      /// </summary>
      private void OnQuiesent()
      {
        Logger.Debug("++++ OnQuiesent screeningTympanometry");
        if (leftEarScreeningTympanometry != null)
        {
          completionHandler(leftEarScreeningTympanometry);
        }
        if (rightEarScreeningTympanometry != null)
        {
          completionHandler(rightEarScreeningTympanometry);
        }
      }
    }

    /// <summary>
    /// Gathers audiometries within one sequence number, keeping the newest sound audiometry per ear
    /// and test type, and hands them on as a battery when OnQuiesent runs.
    /// </summary>
    private class AudBatteryBuilder
    {
      private readonly Action<ITestBattery> completedTestBatteryHandler;
      private readonly List<Audiometry> list = new List<Audiometry>();
      private readonly EventHystereses eventHystereses;
      private readonly int sequenceNumber;

      public AudBatteryBuilder(int sequenceNumber, Action<ITestBattery> completedTestBatteryHandler)
      {
        this.completedTestBatteryHandler = completedTestBatteryHandler;
        eventHystereses = new EventHystereses(() => { }, OnQuiesent, 3000);
        this.sequenceNumber = sequenceNumber;
      }

      public int SequenceNumber
      {
        get { return sequenceNumber; }
      }

      public void Add(Audiometry audiometry)
      {
        Logger.Debug("++++ Add audiometry");
        if (audiometry == null)
        {
          return;
        }

        var soundAudiometry = audiometry as SoundAudiometry;
        if (soundAudiometry != null)
        {
          // Earlier sound audiometries with the same ear and test type are removed, so the new one
          // replaces them. The matches are copied with ToList first so the list can be modified
          // while removing.
          foreach (var soundAudiometryOld in list.Select(audio => audio as SoundAudiometry).Where(sa => sa != null && Equals(sa.Ear, soundAudiometry.Ear) && Equals(((Audiometry)sa).TestType, ((Audiometry)soundAudiometry).TestType)).ToList())
          {
            list.Remove(soundAudiometryOld);
          }
        }

        list.Add(audiometry);
        eventHystereses.OnEvent();
      }

      /// <summary>
      /// Clear runs after Expire. OnQuiesent returns without publishing when the list is empty.
      /// </summary>
      public void Complete()
      {
        eventHystereses.Expire();
        list.Clear();
      }

      private void OnQuiesent()
      {
        Logger.Debug("++++ OnQuiesent");
        if (list.Count <= 0)
        {
          return;
        }
        // The handler receives a battery built from a clone, so the builder's own list is not
        // handed out.
        var newList = ObjectUtil.Clone(list);
        completedTestBatteryHandler(new TestBattery<Audiometry>(newList));
      }
    }
  }
}
