/*
 * Models a multi-frequency diagnostic tympanometry test whose settings live in observable Property
 * objects created by two PropertyFactory instances. The stored factory holds the inputs: auto
 * sequence, start pressure, baseline, gradient, ear canal volume, cursor and the list of
 * diagnostic lines. Only these are serialized, compared in Equals and hashed. A second factory,
 * which is not kept in a field, holds values derived from the lines, the probe tone and the
 * baseline status. Add, Remove and RemoveLines change a private list, republish it and recompute
 * the derived values. OnMyPropertyChanged keeps the unit and the labels in step with changes
 * reported by property name.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Linq.Expressions;
  using System.Xml.Serialization;

  using ValbeLia.IxtadorCore.Domain.Model;
  using ValbeLia.IxtadorCore.Framework;
  using ValbeLia.IxtadorCore.Framework.Property;
  using ValbeLia.IxtadorCore.Util;
  using ValbeLia.IxtadorTympanometry.Domain.Model;

  /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
  /// <inheritdoc cref="TympanometryMultiHzProperties" />
  public class MultiHzStandardTympanometry : TympanometryMultiHzProperties, IDiagnosticTympanometryMultiHz<DiagnosticLine>, ICustomSerializableEx
  {
    /// <summary>
    /// Moniker of test class - that is in same time a moniker of element 
    /// used by serializer.
    /// </summary>
    public const string Moniker = "MultiHzStandardTympanometry";

    /// <summary>
    /// Serialize writes this version string, and CreateValueChooser accepts stored data only when
    /// its "Version" entry equals it exactly.
    /// </summary>
    private const string VersionValue = "1.0";

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string AutoSequencePropertyName =
      GetPropertyName(x => x.AutoSequence);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string StartPressurePropertyName =
      GetPropertyName(x => x.StartPressure);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string BaselineStatusPropertyName =
      GetPropertyName(x => x.BaselineStatus);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string GradientStatusPropertyName =
      GetPropertyName(x => x.GradientStatus);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string EarCanalVolumeOrC1PropertyName =
      GetPropertyName(x => x.EarCanalVolumeOrC1);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string CursorXValuePropertyName =
      GetPropertyName(x => x.CursorXValue);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public static readonly string LinesPropertyName =
      GetPropertyName(x => x.Lines);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string AdmittanceStatusPropertyName =
      GetPropertyName(x => x.AdmittanceStatus);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string PressureRangePropertyName =
      GetPropertyName(x => x.PressureRange);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string UnitPropertyName =
      GetPropertyName(x => x.Unit);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string EarCanalVolumeOrC1LabelPropertyName =
      GetPropertyName(x => x.EarCanalVolumeOrC1Label);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string AdmittanceStatusLabelPropertyName =
      GetPropertyName(x => x.AdmittanceStatusLabel);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string PressureRatePropertyName =
      GetPropertyName(x => x.PressureRate);

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public static readonly string SweepDirectionPropertyName =
      GetPropertyName(x => x.SweepDirection);

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<OnOff> autoSequenceProperty;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<Pressure> startPresureProperty;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<OnOff> baselineStatusProperty;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<GradientStatus> gradientStatusProperty;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<double> earCanalVolumeOrC1Property;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<Pressure> cursorXValueProperty;

    /// <inheritdoc cref="IDiagnosticTympanometry{DiagnosticLine}" />
    private Property<List<DiagnosticLine>> linesProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private PropertyFactory<MultiHzStandardTympanometry> propertyFactory;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<AdmittanceStatus> admittanceStatusProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<PressureRange> pressureRangeProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<Unit> unitProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<string> earCanalVolumeOrC1LabelProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<string> admittanceStatusLabelProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<PressureRate> pressureRateProperty;

    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    private Property<SweepDirection> sweepDirectionProperty;

    /// <summary>
    /// Diagnostic lines.
    /// </summary>
    private List<DiagnosticLine> lines;


    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MultiHzStandardTympanometry"/> class.
    /// </summary>
    public MultiHzStandardTympanometry()
    {
      // Builds the value chooser over a null source, unlike the other two constructors, which
      // build it over a copied instance or over serialized data.
      CtorHelper(new DelegateValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>>(null));
    }


    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MultiHzStandardTympanometry"/> class.
    /// This "copy" constructor creates a shallow copy of the specified
    /// <paramref name="other"/>.
    /// </summary>
    /// <param name="other">The other.</param>
    public MultiHzStandardTympanometry(MultiHzStandardTympanometry other) :
      base(other)
    {
      // The chooser reads initial values through the other instance's interface properties. The
      // new object therefore starts from other's stored values, while its derived values are
      // recomputed from the lines it copies.
      CtorHelper(new DelegateValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>>(
        ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
    }


    /// <summary>
    /// Initializes a new instance of the
    /// <see cref="MultiHzStandardTympanometry"/> class.
    /// </summary>
    /// <param name="objectSource">The source for deserializing this 
    /// object.</param>
    public MultiHzStandardTympanometry(IObjectSource objectSource) :
      base(objectSource)
    {
      // CreateValueChooser throws before CtorHelper runs when the stored version does not match,
      // so no properties are created for data in an unknown format.
      CtorHelper(
        CreateValueChooser(
          ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource))));
    }


    /// <summary>
    /// A hint for presenters on how to handle the test 
    /// (for example a Text presenter treats tests with empty results 
    /// different than other tests . . .).
    /// </summary>
    /// <seealso cref="IsEmpty"/>
    public override string TestDescription =>
      string.Format(Properties.Resources.
        MultiHzStandardTestDescriptionPhrase);


    /// <inheritdoc/>
    public override bool IsEmpty => false;


    #region IDiagnosticTympanometry & IDiagnosticTympanometryMultiHz Properties
    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public Pressure StartPressure
    {
      get { return startPresureProperty.Value; }
      set { startPresureProperty.Value = value; }
    }


    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public OnOff BaselineStatus
    {
      get { return baselineStatusProperty.Value; }
      set { baselineStatusProperty.Value = value; }
    }


    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public GradientStatus GradientStatus
    {
      get { return gradientStatusProperty.Value; }
      set { gradientStatusProperty.Value = value; }
    }


    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public double EarCanalVolumeOrC1
    {
      get { return earCanalVolumeOrC1Property.Value; }
      set { earCanalVolumeOrC1Property.Value = value; }
    }


    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public Pressure CursorXValue
    {
      get { return cursorXValueProperty.Value; }
      set { cursorXValueProperty.Value = value; }
    }


    /// <inheritdoc  cref="IDiagnosticTympanometry{DiagnosticLine}" />
    public IEnumerable<DiagnosticLine> Lines => linesProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public AdmittanceStatus AdmittanceStatus
    {
      get { return admittanceStatusProperty.Value; }
      set { admittanceStatusProperty.Value = value; }
    }


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public PressureRange PressureRange => pressureRangeProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public Unit Unit => unitProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public string EarCanalVolumeOrC1Label => earCanalVolumeOrC1LabelProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public string AdmittanceStatusLabel => admittanceStatusLabelProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public PressureRate PressureRate => pressureRateProperty.Value;


    /// <inheritdoc cref="IDiagnosticTympanometryMultiHz{DiagnosticLine}" />
    public SweepDirection SweepDirection => sweepDirectionProperty.Value;


    /// <inheritdoc/>
    /// <remarks> There should exist just one diagnostic tympanometry which 
    /// differentiates only in this property (baseline ON / OFF) because 
    /// it is not possible to save test states dynamically to the system
    /// history . . . . </remarks>
    [XmlIgnore]
    public OnOff OrigBaselineStatus { get; set; }


    /// <inheritdoc/>
    [XmlIgnore]
    public ProbeTone ProbeTone { get; set; }


    /// <inheritdoc/>
    [XmlIgnore]
    public OnOff AutoSequence
    {
      get { return autoSequenceProperty.Value; }
      set { autoSequenceProperty.Value = value; }
    }


    /// <inheritdoc/>
    [XmlIgnore]
    public BaselineConfiguration BaselineConfiguration { get; set; }
    #endregion IDiagnosticTympanometry & IDiagnosticTympanometryMultiHz Properties


    /// <summary>
    /// Gets the name of the property.
    /// </summary>
    /// <param name="propertyExpression">The property expression.</param>
    /// <returns></returns>
    private static string GetPropertyName(Expression<Func<MultiHzStandardTympanometry, object>> propertyExpression)
    {
      // Turns a lambda such as x => x.Lines into the property name. The static name fields are
      // computed this way once, and they are both the keys the factories register properties under
      // and the names OnMyPropertyChanged compares against.
      return TypeUtil.GetPropertyName(propertyExpression);
    }


    #region IDiagnosticTympanometryMultiHz
    /// <summary>
    /// Try to add the value to the list of diagnostic lines.
    /// The reject criteria are following:
    /// - the value is already contained in the list of diagnostic lines or
    /// - the list of diagnostic lines is full.
    /// </summary>
    /// <param name="diagnosticLine">Diagnostic line.</param>
    /// <returns>
    /// <c>true</c> if the specified value was added to the list of 
    /// diagnostic lines;
    /// otherwise, <c>false</c>.
    /// </returns>
    public bool Add(DiagnosticLine diagnosticLine)
    {
      // Rejects the line when three are already held or when this exact instance is already in the
      // list. For example, with three distinct lines present, a fourth distinct line returns
      // false. The duplicate check compares references, so an equal but separate line object
      // passes it.
      if (lines.Count >= 3 ||
          lines.Find(x => ReferenceEquals(x, diagnosticLine)) != null)
      {
        return false;
      }

      lines.Add(diagnosticLine);

      // Assigns the result of ObjectUtil.Clone instead of the private list itself, setting the
      // published Lines value anew on each change.
      linesProperty.Value = ObjectUtil.Clone(lines);

      // Each Find helper scans the lines in order and takes the first value it finds, so the
      // earliest added line that carries a value decides the result.
      admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
      pressureRangeProperty.Value = FindPressureRange(lines);
      pressureRateProperty.Value = FindPressureRate(lines);
      sweepDirectionProperty.Value = FindSweepDirection(lines);

      return true;
    }


    /// <summary>
    /// Removes all the diagnostic lines.
    /// </summary>
    public void RemoveLines()
    {
      // Derived values are recomputed after the lines are cleared.
      lines.Clear();

      // Once the list is empty, every Find helper returns null, so all four derived values end up
      // null.
      linesProperty.Value = ObjectUtil.Clone(lines);

      admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
      pressureRangeProperty.Value = FindPressureRange(lines);
      pressureRateProperty.Value = FindPressureRate(lines);
      sweepDirectionProperty.Value = FindSweepDirection(lines);
    }


    /// <inheritdoc/>
    public bool Remove(DiagnosticLine diagnosticLine)
    {
      // List.Remove matches by the element's equality, whereas Add's duplicate check matches by
      // reference.
      bool remove = lines.Remove(diagnosticLine);

      // When nothing was removed, the published lines and the derived values stay untouched, and
      // the method returns false.
      if (remove)
      {
        // Admittance status, pressure range, pressure rate and sweep direction are recomputed
        // from the remaining lines.
        linesProperty.Value = ObjectUtil.Clone(lines);

        admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
        pressureRangeProperty.Value = FindPressureRange(lines);
        pressureRateProperty.Value = FindPressureRate(lines);
        sweepDirectionProperty.Value = FindSweepDirection(lines);
      }

      return remove;
    }
    #endregion IDiagnosticTympanometryMultiHz


    /// <inheritdoc/>
    public override bool IsSameKind(IKind other)
    {
      // Same kind means the same test type with the same ear and probe tone.
      return other is MultiHzStandardTympanometry &&
        base.IsSameKind(other);
    }


    /// <inheritdoc/>
    public override ITest Clone()
    {
      // Delegates to the copy constructor, so the clone gets this instance's stored values and
      // recomputes its derived values.
      return new MultiHzStandardTympanometry(this);
    }


    /// <inheritdoc/>
    public override void Serialize(ISerializer serializer)
    {
      // A null serializer makes the call return without writing anything and without throwing.
      if (serializer == null)
      {
        return;
      }

      base.Serialize(serializer);

      // Only the stored factory is written. The derived values are rebuilt from the lines in
      // CtorHelper when the object is read back.
      propertyFactory.Serialize(serializer);

      // The element is named with Moniker after the base and property content is written. The
      // version is then appended for CreateValueChooser to check on read.
      serializer.Name = Moniker;

      SerializableUtil.WriteVersion(serializer, VersionValue);
    }


    /// <inheritdoc/>
    public override bool Equals(object obj)
    {
      if (ReferenceEquals(this, obj))
      {
        return true;
      }

      var other = obj as MultiHzStandardTympanometry;

      if (other == null)
      {
        return false;
      }

      // Equality needs base equality plus equal stored properties. Derived values and the
      // non-property members, such as ProbeTone and BaselineConfiguration, are not compared.
      return base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
    }


    /// <inheritdoc/>
    public override string ToString()
    {
      Type type = typeof(MultiHzStandardTympanometry);

      return string.Format("{0}: Entity Id = {1}", type.Name, EntityId);
    }


    /// <inheritdoc/>
    public override int GetHashCode()
    {
      // Combines the same two parts that Equals compares, so equal instances produce equal hash
      // codes.
      return ObjectUtil.CalculateHashCode(
        base.GetHashCode(),
        propertyFactory.GetHashCode());
    }


    /// <inheritdoc/>
    public override string CreateStateSnapshot()
    {
      // Uses the base class's ToString, not the override above, followed by the stored factory's
      // string form.
      return base.ToString() + ", " + propertyFactory;
    }
    #region Helpers


    /// <summary>
    /// Perform constructor actions to avoid code repetition in all ctors.
    /// </summary>
    /// <param name="initialValueChooser"></param>
    protected void CtorHelper(IValueChooser<IDiagnosticTympanometryMultiHz<DiagnosticLine>> initialValueChooser)
    {
      // OnPropertyChangedEvent is the change callback for every property this factory creates.
      propertyFactory = new PropertyFactory<MultiHzStandardTympanometry>(OnPropertyChangedEvent);

      // Each CreateProperty call creates the field's Property, registers it under the given name
      // and seeds it with the value the chooser picks for that member.
      propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty,
        initialValueChooser.Choose(x => x.AutoSequence));

      propertyFactory.CreateProperty(StartPressurePropertyName, out startPresureProperty,
        initialValueChooser.Choose(x => x.StartPressure));

      propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty,
        initialValueChooser.Choose(x => x.BaselineStatus));

      // Always reset to PositiveTail, whichever constructor runs. It is a plain auto-property
      // outside the factories, so the chooser never supplies it.
      BaselineConfiguration = BaselineConfiguration.PositiveTail;

      propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty,
        initialValueChooser.Choose(x => x.GradientStatus));

      propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property,
        initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));

      propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty,
        initialValueChooser.Choose(x => x.CursorXValue));

      propertyFactory.CreateProperty(LinesPropertyName, out linesProperty,
        initialValueChooser.Choose(x => x.Lines));

      // The private working list is seeded from the chosen lines. A null value, for example when
      // the chooser supplies no lines, becomes an empty list, so Add and Remove never see a null
      // list.
      var otherLines = linesProperty.Value;

      lines = otherLines == null ? new List<DiagnosticLine>() : ObjectUtil.Clone(otherLines);

      // The derived properties share the change callback but live in a local factory. That keeps
      // them out of Serialize, Equals, GetHashCode and Dispose, which use only propertyFactory.
      var derivedProperties = new PropertyFactory<MultiHzStandardTympanometry>(OnPropertyChangedEvent);

      // The derived values are computed from the private list created above, so it must exist
      // before these calls.
      derivedProperties.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty,
        FindAdmittanceStatus(lines));

      derivedProperties.CreateProperty(PressureRangePropertyName, out pressureRangeProperty,
        FindPressureRange(lines));

      // Reads admittanceStatusProperty, so the unit must be created after it, and uses the
      // inherited MultiHzProbeTone.
      derivedProperties.CreateProperty(UnitPropertyName, out unitProperty,
        FindUnit(admittanceStatusProperty.Value, MultiHzProbeTone));

      // The label starts as the fixed resource phrase and is only ever set back to that same
      // phrase.
      derivedProperties.CreateProperty(EarCanalVolumeOrC1LabelPropertyName, out earCanalVolumeOrC1LabelProperty,
        Properties.Resources.VeaCm3Phrase);

      // Needs both baselineStatusProperty and admittanceStatusProperty to exist already, which the
      // order above ensures.
      derivedProperties.CreateProperty(AdmittanceStatusLabelPropertyName, out admittanceStatusLabelProperty,
        FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value));

      derivedProperties.CreateProperty(PressureRatePropertyName, out pressureRateProperty,
        FindPressureRate(lines));

      derivedProperties.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty,
        FindSweepDirection(lines));

      // The handler is subscribed last because it reads the derived properties, all of which exist
      // by this point.
      MyPropertyChanged += OnMyPropertyChanged;
    }


    /// <summary>
    /// Reacts to change notifications by property name and recomputes only the derived values that
    /// depend on the named property.
    /// </summary>
    private void OnMyPropertyChanged(string propertyName)
    {
      // The unit depends on the probe tone and the admittance status, so a change to either one
      // recomputes it.
      if (MultiHzProbeTonePropertyName == propertyName ||
          AdmittanceStatusPropertyName == propertyName)
      {
        unitProperty.Value = FindUnit(admittanceStatusProperty.Value,
          MultiHzProbeTone);
      }

      // A baseline change sets this label again to the same resource phrase CtorHelper uses.
      if (BaselineStatusPropertyName == propertyName)
      {
        earCanalVolumeOrC1LabelProperty.Value = Properties.Resources.VeaCm3Phrase;
      }

      // The admittance label depends on both the baseline and the admittance status, so a change
      // to either one recomputes it.
      if (BaselineStatusPropertyName == propertyName ||
          AdmittanceStatusPropertyName == propertyName)
      {
        admittanceStatusLabelProperty.Value = FindAdmittanceStatusLabel(baselineStatusProperty.Value,
          admittanceStatusProperty.Value);
      }
    }


    /// <summary>
    /// For status Y, the status text gets "tm" appended when the baseline is On and "a" appended
    /// otherwise. Every other status, null included, is returned as its plain string form. For
    /// example, Y with the baseline Off gives the status text followed by "a".
    /// </summary>
    private static string FindAdmittanceStatusLabel(OnOff baselineStatus, AdmittanceStatus admittanceStatus)
    {
      return Equals(AdmittanceStatus.Y, admittanceStatus) ?
        string.Format(Equals(OnOff.On, baselineStatus) ? "{0}tm" : "{0}a", admittanceStatus) :
        $"{admittanceStatus}";
    }


    /// <summary>
    /// Millilitres apply only when the probe tone is 226 Hz and the status is Y. For example, 226
    /// Hz with a status other than Y gives Mmho, and any other tone with Y also gives Mmho.
    /// </summary>
    private static Unit FindUnit(AdmittanceStatus admittanceStatus, MultiHzProbeTone probeTone)
    {
      return Equals(MultiHzProbeTone.Hz226, probeTone) && Equals(AdmittanceStatus.Y, admittanceStatus) ?
        Unit.Ml :
        Unit.Mmho;
    }


    /// <summary>
    /// Returns the admittance status of the first line that has one. It returns null for a null
    /// sequence, an empty sequence or lines that all lack a status.
    /// </summary>
    private static AdmittanceStatus FindAdmittanceStatus(IEnumerable<DiagnosticLine> diagnosticLines)
    {
      if (diagnosticLines == null)
      {
        return null;
      }

      foreach (var diagnosticLine in diagnosticLines)
      {
        if (diagnosticLine.AdmittanceStatus != null) return diagnosticLine.AdmittanceStatus;
      }

      return null;
    }


    private static PressureRate FindPressureRate(IEnumerable<DiagnosticLine> diagnosticLines)
    {
      if (diagnosticLines == null)
      {
        return null;
      }

      // Applies the same first-non-null rule as FindAdmittanceStatus, written with LINQ.
      // FirstOrDefault yields null when no line has a rate.
      return diagnosticLines.
        Where(diagnosticLine => diagnosticLine.PressureRate != null).
        Select(diagnosticLine => diagnosticLine.PressureRate).
        FirstOrDefault();
    }


    private static SweepDirection FindSweepDirection(IEnumerable<DiagnosticLine> diagnosticLines)
    {
      if (diagnosticLines == null)
      {
        return null;
      }

      // The scan stops at the first line that has a sweep direction. If that line's pressure rate
      // is Manual, the result is null even when a later line has a sweep direction with another
      // rate.
      foreach (var diagnosticLine in diagnosticLines)
      {
        if (diagnosticLine.SweepDirection != null)
        {
          return Equals(diagnosticLine.PressureRate, PressureRate.Manual) ?
            null :
            diagnosticLine.SweepDirection;
        }
      }

      return null;
    }


    private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
    {
      if (diagnosticLines == null)
      {
        return null;
      }

      // Returns the pressure range of the first line that has one, or null, following the same
      // rule as the other Find helpers.
      foreach (var diagnosticLine in diagnosticLines)
      {
        if (diagnosticLine.PressureRange != null) return diagnosticLine.PressureRange;
      }

      return null;
    }


    private static DeserializerValueChooser<MultiHzStandardTympanometry> CreateValueChooser(IObjectSource objectSource)
    {
      // Reads the "Version" entry from the source before any property is created.
      objectSource.Choose("Version", out string version);

      // Only an exact match with VersionValue is accepted. Any other value, or an entry the source
      // does not supply, falls through to the exception.
      if (version == VersionValue)
      {
        return new DeserializerValueChooser<MultiHzStandardTympanometry>(objectSource);
      }

      // Any stored version other than VersionValue is reported as data newer than this class can
      // read.
      throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
    }


    /// <inheritdoc/>
    public override void Dispose()
    {
      // Disposes only the stored factory. The derived factory was never kept in a field.
      propertyFactory.Dispose();

      // Disposes each line held in the published list, then empties that list. The
      // null-conditional operators skip both steps when no list was published.
      linesProperty.Value?.ForEach(line => line.Dispose());
      linesProperty.Value?.Clear();

      // Unsubscribes the handler attached in CtorHelper so that later notifications do not reach
      // this instance.
      MyPropertyChanged -= OnMyPropertyChanged;
    }
    #endregion Helpers
  }
}
