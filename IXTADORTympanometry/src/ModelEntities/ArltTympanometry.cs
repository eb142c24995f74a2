/*
 * Models a tympanometry test whose peak point, averaging count, prestimulus time, latency results,
 * calculated results, selected trace and selected amplitude are each held in a Property created in
 * CtorHelper. The three constructors differ only in the value chooser they pass (none, a copied
 * test, or a deserializer), so every property takes its starting value through one path. Changes
 * are raised through OnPropertyChangedEvent, and when Traces changes the first trace becomes the
 * selected one. Serialization, equality and hashing go through the propertyFactory field, while
 * the selected trace and amplitude are made by a second, local factory instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
  public class ArltTympanometry : ReflexTympanometry, IArltTympanometry
  {
    /// <summary>
    /// Written as the serializer's name in Serialize, after the base class and the properties have
    /// been written.
    /// </summary>
    public const string Moniker = "ArltTympanometry";

    /// <summary>
    /// Written with the name in Serialize by SerializableUtil.WriteVersion.
    /// </summary>
    private const string VersionValue = "1.0";

    /// <summary>
    /// Property keys are taken from member expressions through TypeUtil, so each key matches the
    /// name of the property it stores.
    /// </summary>
    public static readonly string PeakPointPropertyName =
        GetPropertyName(x => x.PeakPoint);

    public static readonly string NumberAveragedPropertyName =
        GetPropertyName(x => x.NumberAveraged);

    public static readonly string PrestimulusTimePropertyName = 
        GetPropertyName(x => x.PrestimulusTime);

    public static readonly string LatencyResultsPropertyName =
        GetPropertyName(x => x.LatencyResults);

    public static readonly string CalculatedResultsPropertyName =
        GetPropertyName(x => x.CalculatedResults);

    /// <summary>
    /// Owns the five main properties; Serialize, Equals and GetHashCode all delegate to it.
    /// </summary>
    private PropertyFactory<ArltTympanometry> propertyFactory;
    private Property<XyPair> peakPointProperty;
    private Property<int> numberAveragedProperty;
    private Property<Millisecond> prestimulusTimeProperty;
    private Property<List<LatencyResult>> latencyResultsProperty;
    private Property<List<CalculatedLatencyResult>> calculatedResultsProperty;
    private Property<Trace> selectedTraceProperty;
    private Property<double?> selectedAmplitudeProperty;

    public ArltTympanometry()
    {
      // No source test is given here, so the chooser is built around a null instance rather than a
      // test to copy from.
      CtorHelper(new DelegateValueChooser<ArltTympanometry>((ArltTympanometry)null));
    }

    public ArltTympanometry(ArltTympanometry other) : base(other)
    {
      // The base constructor has already run with other by the time this check executes.
      var argOther = ArgumentUtil.VerifyMandatoryArgument(other, "other");
      CtorHelper(new DelegateValueChooser<ArltTympanometry>(argOther));
    }

    public ArltTympanometry(IObjectSource objectSource) : base(objectSource)
    {
      var argObjectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
      CtorHelper(new DeserializerValueChooser<ArltTympanometry>(argObjectSource));
    }

    protected void CtorHelper(IValueChooser<ArltTympanometry> initialValueChooser)
    {
      // Choose returns a function from property name to starting value, which the factory calls
      // with that name when it creates the property.
      Func<string, XyPair> pointPairValueChooser = initialValueChooser.Choose(x => x.PeakPoint);

      // initialize properties
      propertyFactory = new PropertyFactory<ArltTympanometry>(OnPropertyChangedEvent);
      propertyFactory.CreateProperty(PeakPointPropertyName, out peakPointProperty, pointPairValueChooser);
      propertyFactory.CreateProperty(PrestimulusTimePropertyName, out prestimulusTimeProperty,
          initialValueChooser.Choose(x => x.PrestimulusTime));
      propertyFactory.CreateProperty(NumberAveragedPropertyName, out numberAveragedProperty,
          initialValueChooser.Choose(x => x.NumberAveraged));

      propertyFactory.CreateProperty(LatencyResultsPropertyName, out latencyResultsProperty,
          initialValueChooser.Choose(x => x.LatencyResults));

      propertyFactory.CreateProperty(CalculatedResultsPropertyName, out calculatedResultsProperty,
          initialValueChooser.Choose(x => x.CalculatedResults));

      // The chooser function is called at once here with TracesPropertyName, so the selection
      // reflects the source's traces; with no traces both the trace and the amplitude start as
      // null.
      var traces = initialValueChooser.Choose(x => x.Traces)(TracesPropertyName);
      var trace = FindSelectedTrace(traces);

      var otherFactory = new PropertyFactory<ArltTympanometry>(OnPropertyChangedEvent);
      otherFactory.CreateProperty(SelectedTracePropertyName, out selectedTraceProperty, trace);
      otherFactory.CreateProperty(SelectedAmplitudePropertyName, out selectedAmplitudeProperty,
        FindSelectedAmplitude(trace));

      // Subscribed only after all properties exist, so later changes to Traces can reselect the
      // trace and amplitude.
      MyPropertyChanged += OnMyPropertyChanged;
    }

    public XyPair PeakPoint
    {
      get { return peakPointProperty.Value; }
      set { peakPointProperty.Value = value; }
    }

    public Millisecond PrestimulusTime
    {
      get { return prestimulusTimeProperty.Value; }
      set { prestimulusTimeProperty.Value = value; }
    }

    public int NumberAveraged
    {
      get { return numberAveragedProperty.Value; }
      set { numberAveragedProperty.Value = value; }
    }

    /// <summary>
    /// Exposed read-only as a sequence; the Add overloads are the members here that change the
    /// list.
    /// </summary>
    public IEnumerable<LatencyResult> LatencyResults
    {
      get
      {
        return latencyResultsProperty.Value;
      }
    }

    public IEnumerable<CalculatedLatencyResult> CalculatedResults
    {
      get
      {
        return calculatedResultsProperty.Value;
      }
    }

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
        return string.Format(
            Resources.TestDescriptionPhrase,
            ProbeTone);
      }
    }

    /// <summary>
    /// Always reports the test as non-empty, whatever its contents.
    /// </summary>
    public override bool IsEmpty
    {
      get
      {
        return false;
      }
    }

    public LatencyMeasurementType MeasurementType { get; set; }

    /// <summary>
    /// A null result is ignored and raises no event; the list is changed in place, so the change
    /// event is raised by hand.
    /// </summary>
    public void Add(LatencyResult result)
    {
        if (result == null) { return; }

        latencyResultsProperty.Value.Add(result);
        OnPropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs("LatencyResults"));
    }

    public void Add(List<LatencyResult> results)
    {
      // A null or empty list returns early, so no change event is raised for a no-op.
      if (results == null || !results.Any()) { return; }

      latencyResultsProperty.Value.AddRange(results);
      OnPropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs("LatencyResults"));
    }

    public void Add(CalculatedLatencyResult result)
    {
      // Same pattern as the latency overloads, raising the CalculatedResults event instead.
      if (result == null) { return; }

      calculatedResultsProperty.Value.Add(result);
      OnPropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs("CalculatedResults"));
    }

    public void Add(List<CalculatedLatencyResult> results)
    {
      if (results == null || !results.Any()) { return; }

      calculatedResultsProperty.Value.AddRange(results);
      OnPropertyChangedEvent(this, new System.ComponentModel.PropertyChangedEventArgs("CalculatedResults"));
    }

    private void OnMyPropertyChanged(string propertyName)
    {
        // If Traces becomes empty, the previous selection is left as it was.
        if (TracesPropertyName == propertyName && Traces.Any())
        {
            var trace = Traces.First();
            selectedTraceProperty.Value = trace;
            selectedAmplitudeProperty.Value = trace.Amplitude;
        }
    }

    private static Trace FindSelectedTrace(IEnumerable<Trace> traces)
    {
      // Gives the first trace, or the default value when the sequence is empty.
      return traces.ElementAtOrDefault(0);
    }

    private static double? FindSelectedAmplitude(ITrace selectedTrace)
    {
      // With no selected trace there is no amplitude to report.
      if (selectedTrace == null)
      {
        return null;
      }

      return selectedTrace.Amplitude;
    }

    public override bool IsSameKind(IKind other)
    {
      // Both the runtime type and the base class's own test must agree.
      return (other is ArltTympanometry) && base.IsSameKind(other);
    }

    private static string GetPropertyName(System.Linq.Expressions.Expression<Func<ArltTympanometry, object>> propertyExpression)
    {
      return TypeUtil.GetPropertyName(propertyExpression);
    }

    public override ITest Clone()
    {
      return new ArltTympanometry(this);
    }


    /// <summary>
    /// Looks only at the first result labelled P1; a missing P1 and an invalid P1 both lead to the
    /// NR text.
    /// </summary>
    public string GetFirstLatencyTime()
    {
        LatencyResult result = latencyResultsProperty.Value.FirstOrDefault(x => Equals(x.Label, LatencyLabel.P1));
        if(result != null && result.IsValid)
        {
            // If the latency result is valid, return the time.
            return Convert.ToString(result.Time);
        }

        // Otherwise return NR
        return ReflexTestResults.NR.ToString();
    }

    public override void Serialize(ISerializer serializer)
    {
      // A null serializer is ignored, so nothing is written.
      if (serializer == null) { return; }

      base.Serialize(serializer);
      propertyFactory.Serialize(serializer);

      // Name and version are set after the base class and the properties have been written.
      serializer.Name = Moniker;
      SerializableUtil.WriteVersion(serializer, VersionValue);
    }

    public override bool Equals(object obj)
    {
      // The same instance short-circuits before any property comparison.
      if (ReferenceEquals(this, obj)) { return true; }

      var other = obj as ArltTympanometry;
      if (other == null ||
          !base.Equals(obj) ||
          !propertyFactory.Equals(other.propertyFactory))
      {
        return false;
      }

      return true;
    }

    public override int GetHashCode()
    {
      // Combines the same two parts Equals compares, the base state and the property factory, so
      // equal tests hash alike.
      return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory);
    }

    public static IComparer<ArltTympanometry> EntityIdComparer
    {
      // Each read returns a new comparer instance.
      get { return new ReflexComparer<ArltTympanometry>(); }
    }

    /// <summary>
    /// Builds fresh placeholder results whose numeric fields hold int.MinValue and NaN. Norris
    /// yields four entries, P1 and P2 on stimulus on and P3 and P4 on stimulus off; every other
    /// type yields three, P1 and P2 on and P3 off.
    /// </summary>
    public static List<LatencyResult> DefaultResults(LatencyMeasurementType type)
    {
        switch(type)
        {
            case LatencyMeasurementType.Norris:
                return new List<LatencyResult>
                {
                    new LatencyResult(LatencyLabel.P1, int.MinValue, StimulusEvent.On, "10", null, new Millisecond(int.MinValue), double.NaN),
                    new LatencyResult(LatencyLabel.P2, int.MinValue, StimulusEvent.On, "90", null, new Millisecond(int.MinValue), double.NaN),
                    new LatencyResult(LatencyLabel.P3, int.MinValue, StimulusEvent.Off, "90", null, new Millisecond(int.MinValue), double.NaN),
                    new LatencyResult(LatencyLabel.P4, int.MinValue, StimulusEvent.Off, "10", null, new Millisecond(int.MinValue), double.NaN)
                };
            default:
                return new List<LatencyResult>
                {
                    new LatencyResult(LatencyLabel.P1, int.MinValue, StimulusEvent.On, "1", null, new Millisecond(int.MinValue), double.NaN),
                    new LatencyResult(LatencyLabel.P2, int.MinValue, StimulusEvent.On, "100", null, new Millisecond(int.MinValue), double.NaN),
                    new LatencyResult(LatencyLabel.P3, int.MinValue, StimulusEvent.Off, "5", null, new Millisecond(int.MinValue), double.NaN)
                };
        }
    }
    /// <summary>
    /// Rise and Fall are always present, so any non-Norris type gets two entries and Norris gets
    /// three, since it also adds Total.
    /// </summary>
    public static List<CalculatedLatencyResult> DefaultCalculatedResults(LatencyMeasurementType type)
    {
        
        List<CalculatedLatencyResult> calculatedResults = new List<CalculatedLatencyResult>
        {
            new CalculatedLatencyResult(LatencyLabel.Rise, int.MinValue, "NA", null),
            new CalculatedLatencyResult(LatencyLabel.Fall, int.MinValue, "NA", null)
        };

        if(type == LatencyMeasurementType.Norris)
        {
            calculatedResults.Add(new CalculatedLatencyResult(LatencyLabel.Total, int.MinValue, "NA", null));
        }

        return calculatedResults;
    }

  }
}
