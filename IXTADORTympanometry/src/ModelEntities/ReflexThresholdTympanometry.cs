/*
 * Holds the settings and results of a reflex threshold tympanometry test as change-notifying
 * properties layered on the base reflex test. All three constructors (default, copy, deserialize)
 * route through CtorHelper, differing only in the value chooser that supplies initial values. The
 * persisted settings live in one property factory, which serialization, equality, hashing and the
 * state snapshot use. The selected trace and its amplitude are derived from the traces, trace mark
 * and trace type, kept in a second factory that none of those use, and recomputed by a change
 * handler whenever one of their inputs changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
  // ReSharper disable once InconsistentNaming
  public class ReflexThresholdTympanometry : ReflexTympanometry, IReflexThresholdTympanometry
  {
    /// <summary>
    /// Written as the serializer name in Serialize, alongside the version.
    /// </summary>
    public const string Moniker = "ReflexThresholdTympanometry";
    private const string VersionValue = "1.2";

    /// <summary>
    /// Names are taken from property expressions so these keys follow the property declarations;
    /// they key both the factory properties and the change notifications.
    /// </summary>
    public static readonly string TimingPropertyName = GetPropertyName(x => x.Timing);
    public static readonly string OffDurationPropertyName = GetPropertyName(x => x.OffDuration);
    public static readonly string ThresholdSeekPropertyName = GetPropertyName(x => x.ThresholdSeek);
    public static readonly string MinimumChangePropertyName = GetPropertyName(x => x.MinimumChange);
    public static readonly string StartHearingLevelPropertyName = GetPropertyName(x => x.StartHearingLevel);
    public static readonly string StopHearingLevelPropertyName = GetPropertyName(x => x.StopHearingLevel);
    public static readonly string TraceMarkPropertyName = GetPropertyName(x => x.TraceMark);
    public static readonly string TraceTypePropertyName = GetPropertyName(x => x.TraceType);
    public static readonly string MarkedPropertyName = GetPropertyName(x => x.Marked);
    public static readonly string ReflexTypePropertyName = GetPropertyName(x => x.ReflexType);

    /// <summary>
    /// Holds only the persisted settings; Serialize, Equals, GetHashCode and CreateStateSnapshot
    /// read this factory alone.
    /// </summary>
    private PropertyFactory<ReflexThresholdTympanometry> propertyFactory;
    private Property<Execution> timingProperty;
    private Property<Millisecond> offDurationProperty;
    private Property<OnOff> thresholdSeekProperty;
    private Property<double?> minimumChangeProperty;
    private Property<Decibel> startHearingLevelProperty;
    private Property<Decibel> stopHearingLevelProperty;
    private Property<int?> traceMarkProperty;
    private Property<TraceType> traceTypeProperty;
    private Property<bool> markedProperty;
    private Property<ReflexTypes> reflexTypeProperty;

    /// <summary>
    /// Derived values, rebuilt from traces, trace mark and trace type rather than stored.
    /// </summary>
    private Property<Trace> selectedTraceProperty;
    private Property<double?> selectedAmplitudeProperty;

    private PropertyFactory<ReflexThresholdTympanometry> nonSerializablePropertyFactory;

    public ReflexThresholdTympanometry()
    {
      // The default constructor passes a chooser wrapping null, so no source object supplies the
      // initial values.
      CtorHelper(new DelegateValueChooser<IReflexThresholdTympanometry>(null));
    }

    public ReflexThresholdTympanometry(ReflexThresholdTympanometry other)
      : base(other)
    {
      // Copies initial values from the other instance's properties through a delegate chooser.
      CtorHelper(new DelegateValueChooser<IReflexThresholdTympanometry>(ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
    }

    public ReflexThresholdTympanometry(IObjectSource objectSource)
      : base(objectSource)
    {
      var deserializeSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
      // Reads initial values from the deserialization source, so the derived trace and amplitude
      // are rebuilt on load rather than read back.
      CtorHelper(new DeserializerValueChooser<IReflexThresholdTympanometry>(deserializeSource));
    }

    private void CtorHelper(IValueChooser<IReflexThresholdTympanometry> initialValueChooser)
    {
      propertyFactory = new PropertyFactory<ReflexThresholdTympanometry>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(TimingPropertyName, out timingProperty, initialValueChooser.Choose(x => x.Timing));
      propertyFactory.CreateProperty(OffDurationPropertyName, out offDurationProperty, initialValueChooser.Choose(x => x.OffDuration));
      propertyFactory.CreateProperty(ThresholdSeekPropertyName, out thresholdSeekProperty, initialValueChooser.Choose(x => x.ThresholdSeek));
      // When the chooser yields no value, threshold seek defaults to Off, so readers of
      // ThresholdSeek do not see null.
      if (thresholdSeekProperty.Value == null)
      {
        thresholdSeekProperty.Value = OnOff.Off;
      }
      propertyFactory.CreateProperty(MinimumChangePropertyName, out minimumChangeProperty, initialValueChooser.Choose(x => x.MinimumChange));
      propertyFactory.CreateProperty(StartHearingLevelPropertyName, out startHearingLevelProperty, initialValueChooser.Choose(x => x.StartHearingLevel));
      propertyFactory.CreateProperty(StopHearingLevelPropertyName, out stopHearingLevelProperty, initialValueChooser.Choose(x => x.StopHearingLevel));
      propertyFactory.CreateProperty(TraceMarkPropertyName, out traceMarkProperty, initialValueChooser.Choose(x => x.TraceMark));
      propertyFactory.CreateProperty(TraceTypePropertyName, out traceTypeProperty, initialValueChooser.Choose(x => x.TraceType));
      propertyFactory.CreateProperty(MarkedPropertyName, out markedProperty, initialValueChooser.Choose(x => x.Marked));
      propertyFactory.CreateProperty(ReflexTypePropertyName, out reflexTypeProperty, initialValueChooser.Choose(x => x.ReflexType));
      // Traces belong to the base class, so they are fetched through the same chooser using the
      // base property name. The selected trace is worked out here, from the initial traces and
      // trace mark, before any change handler exists.
      var selectedTrace = FindSelectedTrace(initialValueChooser.Choose(x => x.Traces)(TracesPropertyName), traceMarkProperty.Value);

      // A separate factory keeps the derived values out of Serialize, Equals and GetHashCode,
      // which consult propertyFactory only.
      nonSerializablePropertyFactory = new PropertyFactory<ReflexThresholdTympanometry>(OnPropertyChangedEvent);
      nonSerializablePropertyFactory.CreateProperty(SelectedTracePropertyName, out selectedTraceProperty, selectedTrace);
      nonSerializablePropertyFactory.CreateProperty(SelectedAmplitudePropertyName, out selectedAmplitudeProperty, FindSelectedAmplitude(traceTypeProperty.Value, selectedTrace));

      // Subscribed last because the handler writes the derived properties, which must already
      // exist when the first change arrives.
      MyPropertyChanged += OnMyPropertyChanged;
    }

    /// <summary>
    /// This test type always reports itself as non-empty.
    /// </summary>
    public override bool IsEmpty
    {
      get { return false; }
    }

    public Execution Timing
    {
      get { return timingProperty.Value; }
      set { timingProperty.Value = value; }
    }

    public Millisecond OffDuration
    {
      get { return offDurationProperty.Value; }
      set { offDurationProperty.Value = value; }
    }

    public OnOff ThresholdSeek
    {
      get { return thresholdSeekProperty.Value; }
      set { thresholdSeekProperty.Value = value; }
    }

    public double? MinimumChange
    {
      get { return minimumChangeProperty.Value; }
      set { minimumChangeProperty.Value = value; }
    }

    public Decibel StartHearingLevel
    {
      get { return startHearingLevelProperty.Value; }
      set { startHearingLevelProperty.Value = value; }
    }

    public Decibel StopHearingLevel
    {
      get { return stopHearingLevelProperty.Value; }
      set { stopHearingLevelProperty.Value = value; }
    }

    public int? TraceMark
    {
      get { return traceMarkProperty.Value; }
      set { traceMarkProperty.Value = value; }
    }

    public TraceType TraceType
    {
      get { return traceTypeProperty.Value; }
      set { traceTypeProperty.Value = value; }
    }

    /// <summary>
    /// The setter is protected; the value is normally maintained by OnMyPropertyChanged.
    /// </summary>
    public override Trace SelectedTrace
    {
      get { return selectedTraceProperty.Value; }
      protected set { selectedTraceProperty.Value = value; }
    }

    public override double? SelectedAmplitude
    {
      get { return selectedAmplitudeProperty.Value; }
      protected set { selectedAmplitudeProperty.Value = value; }
    }

    public override string TestDescription
    {
      get
      {
        // Inserts the probe tone into the resource phrase.
        return string.Format(Resources.TestDescriptionPhrase, ProbeTone);
      }
    }

    public bool Marked
    {
      get { return markedProperty.Value; }
      set { markedProperty.Value = value; }
    }

    public ReflexTypes ReflexType
    {
      get { return reflexTypeProperty.Value; }
      set { reflexTypeProperty.Value = value; }
    }

    /// <summary>
    /// Returns a fresh comparer on each access.
    /// </summary>
    public static IComparer<ReflexThresholdTympanometry> EntityIdComparer
    {
      get
      {
        return new ReflexComparer<ReflexThresholdTympanometry>();
      }
    }

    /// <summary>
    /// A null or negative mark selects index 0, and a mark past the end yields null. For example,
    /// with three traces a mark of -2 gives the first trace and a mark of 5 gives null.
    /// </summary>
    private static Trace FindSelectedTrace(IEnumerable<Trace> traces, int? tracemark)
    {
      return traces.ElementAtOrDefault(Math.Max(0, tracemark ?? 0));
    }

    /// <summary>
    /// A no-response trace type gives NaN even when a trace exists, while a missing trace gives
    /// null; otherwise the selected trace's amplitude is returned.
    /// </summary>
    private static double? FindSelectedAmplitude(TraceType traceType, ITrace selectedTrace)
    {
      if (traceType != null && traceType.IsNoResponse())
      {
        return double.NaN;
      }
      return selectedTrace?.Amplitude;
    }

    /// <summary>
    /// Both derived values are computed from current state before either is assigned, so the
    /// amplitude always matches the newly selected trace. Changes to any other property leave them
    /// untouched.
    /// </summary>
    private void OnMyPropertyChanged(string propertyName)
    {
      if (propertyName == TracesPropertyName || propertyName == TraceMarkPropertyName || propertyName == TraceTypePropertyName)
      {
        var selectedTrace = FindSelectedTrace(Traces, traceMarkProperty.Value);
        var amplitude = FindSelectedAmplitude(traceTypeProperty.Value, selectedTrace);
        selectedTraceProperty.Value = selectedTrace;
        selectedAmplitudeProperty.Value = amplitude;
      }
    }

    /// <summary>
    /// Requires both this exact type and whatever the base class counts as the same kind.
    /// </summary>
    public override bool IsSameKind(IKind other)
    {
      return other is ReflexThresholdTympanometry && base.IsSameKind(other);
    }

    private static string GetPropertyName(Expression<Func<ReflexThresholdTympanometry, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }

    public override ITest Clone()
    {
      return new ReflexThresholdTympanometry(this);
    }

    /// <summary>
    /// A null serializer makes this a no-op. The base state is written first, then this class's
    /// persisted properties, then the name and version. The selected trace and amplitude are not
    /// written.
    /// </summary>
    public override void Serialize(ISerializer serializer)
    {
      if (serializer == null)
        return;

      base.Serialize(serializer);
      propertyFactory.Serialize(serializer);
      serializer.Name = Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }

    /// <summary>
    /// The derived selection is not compared, since it follows from the compared traces, mark and
    /// type.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj)) return true;
      var other = obj as ReflexThresholdTympanometry;
      return other != null
             && base.Equals(obj)
             && propertyFactory.Equals(other.propertyFactory);
    }

    public override string ToString()
    {
      Type typeInfo = typeof(ReflexThresholdTympanometry);
      return string.Format("{0}: Entity Id = {1}", typeInfo.Name, EntityId);
    }

    /// <summary>
    /// Built from the same parts as Equals, keeping hash codes consistent with equality.
    /// </summary>
    public override int GetHashCode()
    {
      return ObjectUtil.CalculateHashCode(
        base.GetHashCode(),
        propertyFactory);
    }

    /// <summary>
    /// Unlike ToString, this includes the base description and every persisted property value.
    /// </summary>
    public override string CreateStateSnapshot()
    {
      return base.ToString() + ", " + propertyFactory?.ToString();
    }

    /// <summary>
    /// Disposes both factories and detaches the handler, so later change events no longer reach the
    /// derived values.
    /// </summary>
    public override void Dispose()
    {
      base.Dispose();
      propertyFactory.Dispose();
      nonSerializablePropertyFactory.Dispose();
      MyPropertyChanged -= OnMyPropertyChanged;
    }
  }
}
