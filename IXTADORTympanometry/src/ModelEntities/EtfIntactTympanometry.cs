using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
   /// <summary>
   /// Domain entity representing ETF (Eustachian Tube Function) Tympanometry.
   /// </summary>
   public class EtfIntactTympanometry : Tympanometry, IDiagnosticTympanometry<DiagnosticLine>
   {
      /// <summary>Moniker used by serialization support.</summary>
      public const string Moniker = "EtfIntactTest";

      /// <summary>The version 1.3 value</summary>
      private const string VersionValue = "1.3";

      private PropertyFactory<EtfIntactTympanometry> propertyFactory;
      private Property<OnOff> autoSequenceProperty;
      private Property<Pressure> startPressureProperty;
      private Property<OnOff> baselineStatusProperty;
      private Property<BaselineConfiguration> baselineConfigurationProperty;
      private Property<GradientStatus> gradientStatusProperty;
      private Property<double> earCanalVolumeOrC1Property;
      private Property<Pressure> cursorXValueProperty;
      private Property<List<DiagnosticLine>> linesProperty;
      private Property<AdmittanceStatus> admittanceStatusProperty;
      private Property<PressureRange> pressureRangeProperty;
      private Property<Unit> unitProperty;
      private Property<string> earCanalVolumeOrC1LabelProperty;
      private Property<string> admittanceStatusLabelProperty;
      private Property<PressureRate> pressureRateProperty;
      private Property<SweepDirection> sweepDirectionProperty;
      private List<DiagnosticLine> lines;

      #region Property Statics

      public static readonly string AutoSequencePropertyName = GetPropertyName(x => x.AutoSequence);
      public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);
      public static readonly string BaselineStatusPropertyName = GetPropertyName(x => x.BaselineStatus);
      public static readonly string BaselineConfigurationPropertyName = GetPropertyName(x => x.BaselineConfiguration);
      public static readonly string GradientStatusPropertyName = GetPropertyName(x => x.GradientStatus);
      public static readonly string EarCanalVolumeOrC1PropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1);
      public static readonly string CursorXValuePropertyName = GetPropertyName(x => x.CursorXValue);
      public static readonly string LinesPropertyName = GetPropertyName(x => x.Lines);
      public static readonly string AdmittanceStatusPropertyName = GetPropertyName(x => x.AdmittanceStatus);
      public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);
      public static readonly string UnitPropertyName = GetPropertyName(x => x.Unit);
      public static readonly string EarCanalVolumeOrC1LabelPropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1Label);
      public static readonly string AdmittanceStatusLabelPropertyName = GetPropertyName(x => x.AdmittanceStatusLabel);
      public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);
      public static readonly string SweepDirectionPropertyName = GetPropertyName(x => x.SweepDirection);

      #endregion

      #region CTORS
      /// <summary>
      /// Constructs an instance prepared to be set from deserialization.
      /// </summary>
      public EtfIntactTympanometry()
      {
         CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(null));
      }

      /// <summary>
      /// Copy constructor.
      /// </summary>
      /// <param name="other">The instance to copy.</param>
      public EtfIntactTympanometry(EtfIntactTympanometry other)
         : base(other)
      {
         CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
         // The original baseline status lives outside the property factory, so it is copied by
         // hand.
         OrigBaselineStatus = other.OrigBaselineStatus;
      }

      /// <summary>
      /// Deserialization constructor.
      /// </summary>
      /// <param name="objectSource">The source of the serialized values.</param>
      public EtfIntactTympanometry(IObjectSource objectSource)
         : base(objectSource)
      {
         var valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
         CtorHelper(valueChooser);
         // OnCompletion must run after CtorHelper has created every property, because the
         // migration choosers read linesProperty and assign BaselineConfiguration on the finished
         // instance.
         valueChooser.OnCompletion(this);
         OnOff origBaselineStatus;
         objectSource.Choose("OrigBaselineStatus", out origBaselineStatus);
         // A null stored OrigBaselineStatus falls back to the baseline status just read, so data
         // saved without that field still gets a value. This runs after OnCompletion so any
         // migrated baseline settings are already in place.
         OrigBaselineStatus = origBaselineStatus ?? BaselineStatus;
         // Deserialization and migration assign properties through the factory, which marks them
         // changed; clearing the flags here makes a freshly loaded test report no edits.
         propertyFactory.ResetIsChanged();
      }

      /// <summary>
      /// Constructs an instance with the specified original baseline status.
      /// </summary>
      /// <param name="baselineStatus">The original baseline status.</param>
      public EtfIntactTympanometry(OnOff baselineStatus)
      {
         CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(null));
         OrigBaselineStatus = baselineStatus;
      }

      /// <summary>
      /// Construction helper.
      /// </summary>
      private void CtorHelper(IValueChooser<IDiagnosticTympanometry<DiagnosticLine>> initialValueChooser)
      {
         // Setup factory
         propertyFactory = new PropertyFactory<EtfIntactTympanometry>(OnPropertyChangedEvent);

         // The initialValueChooser parameter wraps a null source when accessed via the constructor EtfIntactTympanometry()
         // Exceptions would not occur when calling the ValueHolder properties below when deep extracting from the
         // initialValueChooser.

         // First, create properties that do not need processing of the lines. NOTE: If additional properties need
         // additional processing following the lines processing below, they should be added in section two. Following
         // the processing of the IEnumerable<DiagnosticLine> (which is deep copied), create properties of type other
         // than IEnumerable in a third section at the end. This extra effort is required due to IEnumerables' non-value
         // semantics.
         // SECTION ONE

         propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty, initialValueChooser.Choose(x => x.AutoSequence));

         propertyFactory.CreateProperty(StartPressurePropertyName, out startPressureProperty, initialValueChooser.Choose(x => x.StartPressure));

         propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty, initialValueChooser.Choose(x => x.BaselineStatus));

         propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out baselineConfigurationProperty, initialValueChooser.Choose(x => x.BaselineConfiguration));
         // Data that carries no baseline configuration starts as PositiveTail; the migration
         // choosers later override this with Auto for older versions that lack the field.
         if (baselineConfigurationProperty.Value == null)
         {
            baselineConfigurationProperty.Value = BaselineConfiguration.PositiveTail;
         }

         propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty, initialValueChooser.Choose(x => x.GradientStatus));

         propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property, initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));

         propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty, initialValueChooser.Choose(x => x.CursorXValue));

         // Handle lines property in section for it specially
         propertyFactory.CreateProperty(LinesPropertyName, out linesProperty, initialValueChooser.Choose<DiagnosticLine>(x => x.Lines));
         var localLines = linesProperty.Value;
         // The working list is cloned from the property value so that later edits through Add and
         // Remove never mutate the list the property holds; a missing list becomes an empty one.
         lines = localLines == null
                    ? new List<DiagnosticLine>()
                    : localLines.Clone();

         // SECTION TWO

         // Create a new instance of PropertyFactory so as to provide safety in the event of an error occurring in the
         // middle and partway completed mutation. This ensures that we mutate the real PropertyFactory or we don't mutate
         // at all.
         var propertyFactory2 = new PropertyFactory<EtfIntactTympanometry>(OnPropertyChangedEvent);

         // Create properties which are enumerations
         propertyFactory2.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, FindAdmittanceStatus(lines));

         propertyFactory2.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, FindPressureRange(lines));

         // Must follow the admittance status property, whose value it reads.
         propertyFactory2.CreateProperty(UnitPropertyName, out unitProperty, FindUnit(admittanceStatusProperty.Value, ProbeTone));

         // Reads BaselineStatus and AdmittanceStatus through their public getters, so both
         // properties must already exist at this point.
         propertyFactory2.CreateProperty(EarCanalVolumeOrC1LabelPropertyName, out earCanalVolumeOrC1LabelProperty, GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus));

         // Must follow both the baseline status and admittance status properties.
         propertyFactory2.CreateProperty(AdmittanceStatusLabelPropertyName, out admittanceStatusLabelProperty, FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value));

         propertyFactory2.CreateProperty(PressureRatePropertyName, out pressureRateProperty, FindPressureRate(lines));

         propertyFactory2.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty, FindSweepDirection(lines));

         // Notice a possible chain reaction due to mutation
         MyPropertyChanged += OnMyPropertyChanged;
      }

      #endregion

      #region Domain Model Logic

      /// <summary>A flag the determines whether or not the IDomainEntity is empty
      /// indicating that no valid test data exists.</summary>
      /// <returns>true = Is empty, false = Is not empty.</returns>
      /// <remarks>Only ETF Intact tests may not be empty.</remarks>
      public override bool IsEmpty
      {
         // This test always counts as holding data, whatever lines it has.
         get { return false; }
      }

      /// <summary>Flag that determines if ETF auto sequence is on or off</summary>
      public OnOff AutoSequence
      {
         get { return autoSequenceProperty.Value; }
         set { autoSequenceProperty.Value = value; }
      }

      /// <summary>Specifies the intended starting pressure for ETF pressure sweeps</summary>
      public Pressure StartPressure
      {
         get { return startPressureProperty.Value; }
         set { startPressureProperty.Value = value; }
      }

      /// <summary>Method used to specify if the baseline is visible or not</summary>
      public OnOff BaselineStatus
      {
         get { return baselineStatusProperty.Value; }
         set { baselineStatusProperty.Value = value; }
      }

      /// <summary>
      /// Specifies if the positive or negative curve is sensitive to an indication.
      /// </summary>
      public BaselineConfiguration BaselineConfiguration
      {
         get { return baselineConfigurationProperty.Value; }
         set { baselineConfigurationProperty.Value = value; }
      }

      /// <summary>
      /// Allows the current gradient status to be specified.  Compare is: the search for static admittance peak/apex
      /// (in manual mode) with a green cursor and the search with the red cursor.  In the second case we're
      /// searching for the maximum gradient between the found peak/apex point and maximum negative tail pressure.
      /// </summary>
      public GradientStatus GradientStatus
      {
         get { return gradientStatusProperty.Value; }
         set { gradientStatusProperty.Value = value; }
      }

      /// <summary>Specifies ear canal volume (for baseline on) or C1 (for baseline off)</summary>
      public double EarCanalVolumeOrC1
      {
         get { return earCanalVolumeOrC1Property.Value; }
         set { earCanalVolumeOrC1Property.Value = value; }
      }

      /// <summary>Manual cursor X value</summary>
      public Pressure CursorXValue
      {
         get { return cursorXValueProperty.Value; }
         set { cursorXValueProperty.Value = value; }
      }

      /// <summary>Read-only property for collection of DiagnosticLines</summary>
      public IEnumerable<DiagnosticLine> Lines
      {
         get { return linesProperty.Value; }
      }

      /// <summary>Indicates if the ETF results are in Admittance or Compliance</summary>
      public AdmittanceStatus AdmittanceStatus
      {
         get { return admittanceStatusProperty.Value; }
         set { admittanceStatusProperty.Value = value; }
      }

      public PressureRange PressureRange
      {
         get { return pressureRangeProperty.Value; }
      }

      public Unit Unit
      {
         get { return unitProperty.Value; }
      }

      public string EarCanalVolumeOrC1Label
      {
         get { return earCanalVolumeOrC1LabelProperty.Value; }
         set { earCanalVolumeOrC1LabelProperty.Value = value; }
      }

      public string AdmittanceStatusLabel
      {
         get { return admittanceStatusLabelProperty.Value; }
      }

      public PressureRate PressureRate
      {
         get { return pressureRateProperty.Value; }
      }

      public SweepDirection SweepDirection
      {
         get { return sweepDirectionProperty.Value; }
      }

      public override string TestDescription
      {
         get { return string.Format(Resources.EtfTestDescriptionPhrase, ProbeTone); }
      }

      /// <summary>
      /// Specifies the baseline status when Admittance Status is changed from Compliance to Admittance
      /// </summary>
      [System.Xml.Serialization.XmlIgnore]
      public OnOff OrigBaselineStatus { get; set; }

      private static string GetPropertyName(System.Linq.Expressions.Expression<Func<EtfIntactTympanometry, object>> propertyExpression)
      {
         return propertyExpression.GetPropertyName();
      }

      /// <summary>
      /// Adds a line to the lines collection
      /// </summary>
      /// <param name="diagnosticLine">DiagnosticLine to add</param>
      /// <returns>true = added, false = not added</returns>
      /// <remarks>Criteria: there can be a maximum of three lines in an ETF Intact Test</remarks>
      public bool Add(DiagnosticLine diagnosticLine)
      {
         // Rejects a fourth line and any line already present by reference; the caller learns of
         // the rejection only through the false return value.
         if (lines.Count >= 3 || lines.Find(x => x == diagnosticLine) != null)
            return false;
         lines.Add(diagnosticLine);
         // The property receives a clone of the working list, so callers enumerating Lines never
         // see the private list change under them, and assigning a new instance lets the property
         // detect the change.
         linesProperty.Value = lines.Clone();
         // The derived values are recomputed from the lines after every add; with several lines
         // they follow the first line that has a non-null value, so adding a second line only
         // changes them when earlier lines lacked that value.
         admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
         pressureRangeProperty.Value = FindPressureRange(lines);
         pressureRateProperty.Value = FindPressureRate(lines);
         sweepDirectionProperty.Value = FindSweepDirection(lines);
         return true;
      }

      public void RemoveLines()
      {
         lines.Clear();
         // RemoveLines empties the collection and recomputes every derived value from it.
         linesProperty.Value = lines.Clone();
         admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
         pressureRangeProperty.Value = FindPressureRange(lines);
         pressureRateProperty.Value = FindPressureRate(lines);
         sweepDirectionProperty.Value = FindSweepDirection(lines);
      }

      public bool Remove(DiagnosticLine diagnosticLine)
      {
         var result = lines.Remove(diagnosticLine);
         if (result)
         {
            // Like Add, removal recomputes the derived values from the remaining lines.
            linesProperty.Value = lines.Clone();
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
            sweepDirectionProperty.Value = FindSweepDirection(lines);
         }
         return result;
      }

      /// <summary>
      /// Determines if the specified ITest is the same 'kind'
      /// of test as this test.
      /// </summary>
      /// <returns>True if is same kind; false if not.</returns>
      public override bool IsSameKind(IKind other)
      {
         // Both the runtime type and the base class criteria must match for two tests to be the
         // same kind.
         return other is EtfIntactTympanometry && base.IsSameKind(other);
      }

      public override ITest Clone()
      {
         return new EtfIntactTympanometry(this);
      }

      public override void Serialize(ISerializer serializer)
      {
         if (serializer == null) return;
         base.Serialize(serializer);
         propertyFactory.Serialize(serializer);
         // The name and version are written after the property values; the version written here is
         // what CreateValueChooser compares against on load.
         serializer.Name = EtfIntactTympanometry.Moniker;
         serializer.WriteVersion(EtfIntactTympanometry.VersionValue);
      }

      public override bool Equals(object obj)
      {
         if (this == obj)
         {
            return true;
         }

         var other = obj as EtfIntactTympanometry;
         // Equality compares only the base state and the first factory's properties; derived
         // values are not compared.
         return other != null && (base.Equals(obj) && propertyFactory.Equals(other.propertyFactory));
      }

      public override string ToString()
      {
         var thisType = typeof(EtfIntactTympanometry);
         return string.Format("{0}: Entity Id = {1}", thisType.Name, EntityId);
      }

      public override int GetHashCode()
      {
         return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
      }

      /// <summary>
      /// Forms the state snapshot as a string.
      /// </summary>
      /// <returns>Returns the state snapshot as a string.</returns>
      public override string CreateStateSnapshot()
      {
         return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
      }

      private void OnMyPropertyChanged(string propertyName)
      {
         // The unit depends on both the probe tone and the admittance status, so a change to
         // either recomputes it.
         if (ProbeTonePropertyName == propertyName ||
             AdmittanceStatusPropertyName == propertyName)
         {
            unitProperty.Value = FindUnit(admittanceStatusProperty.Value, ProbeTone);
         }

         // The ear canal volume or C1 label is recomputed only when the baseline status changes,
         // even though it is also derived from device, probe tone and admittance status.
         if (BaselineStatusPropertyName == propertyName)
         {
            earCanalVolumeOrC1LabelProperty.Value = GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus);
         }

         // The admittance status label depends on both the baseline status and admittance status.
         if (BaselineStatusPropertyName == propertyName ||
             AdmittanceStatusPropertyName == propertyName)
         {
            admittanceStatusLabelProperty.Value = FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value);
         }
      }

      /// <summary>
      /// Finds the status label for the Admittance Status and Baseline Status.
      /// </summary>
      /// <param name="baselineStatus">The Baseline Status (either "On" or "Off").</param>
      /// <param name="admittanceStatus">The Admittance Status, either "Admittance" or "Compliance".</param>
      /// <returns>A string containing the properly formatted label.</returns>
      private static string FindAdmittanceStatusLabel(OnOff baselineStatus, AdmittanceStatus admittanceStatus)
      {
         if (Equals(AdmittanceStatus.Y, admittanceStatus))
         {
            // With admittance status Y, the label gets the suffix "tm" when the baseline is on and
            // "a" when it is off.
            return string.Format(Equals(OnOff.On, baselineStatus) ? "{0}tm" : "{0}a", admittanceStatus);
         }

         // Any other status yields its own text, and a null status yields an empty string rather
         // than null.
         return (admittanceStatus == null ? null : admittanceStatus.ToString()) ?? string.Empty;
      }

      private static string FindEarCanalVolumeOrC1Label(OnOff baselineStatus)
      {
         return Equals(OnOff.On, baselineStatus) ? Resources.EarCanalVolume : Resources.C1;
      }

      private static Unit FindUnit(AdmittanceStatus admittanceStatus, ProbeTone probeTone)
      {
         // Only the 226 Hz probe tone combined with admittance status Y gives millilitres; every
         // other combination, including a null status, gives mmho.
         return Equals(ProbeTone.Hz226, probeTone) &&
                Equals(AdmittanceStatus.Y, admittanceStatus)
                   ? Unit.Ml
                   : Unit.Mmho;
      }

      /// <summary>
      /// An utility method that finds the current AdmittanceStatus of the collection of DiagnosticLines.
      /// If all of the ETF Diagnostic Lines for the test don't agree then return the first non-null.
      /// </summary>
      /// <param name="diagnosticLines">The collecton of DiagnosticLines to check for AdmittanceStatus.</param>
      /// <returns>The current Admittance status or null</returns>
      private static AdmittanceStatus FindAdmittanceStatus(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         // A null collection yields the enumeration default, whereas a collection with no non-null
         // status yields null; the two cases differ.
         if (diagnosticLines == null)
         {
            return Enumeration<AdmittanceStatus>.DefaultValue;
         }

         foreach (var diagnosticLine in diagnosticLines)
         {
            if (diagnosticLine.AdmittanceStatus != null)
            {
               return diagnosticLine.AdmittanceStatus;
            }
         }

         return null;
      }

      /// <summary>
      /// An utility method that finds the current PressureRate of the collection of DiagnosticLines.
      /// If all of the ETF Diagnostic Lines for the test don't agree then return the first non-null.
      /// </summary>
      /// <param name="diagnosticLines">The collecton of DiagnosticLines to check for Pressure rate.</param>
      /// <returns>The current pressure rate or null</returns>
      private static PressureRate FindPressureRate(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         if (diagnosticLines == null)
         {
            return Enumeration<PressureRate>.DefaultValue;
         }

         // Returns the first non-null rate in list order, or null when no line has one.
         return diagnosticLines.Where(diagnosticLine => diagnosticLine.PressureRate != null)
            .Select(diagnosticLine => diagnosticLine.PressureRate).FirstOrDefault();
      }

      /// <summary>
      /// An utility method that finds the current SweepDirection of the collection of DiagnosticLines.
      /// If all of the ETF Diagnostic Lines for the test don't agree then return the first non-null.
      /// </summary>
      /// <param name="diagnosticLines">The collecton of DiagnosticLines to check for SweepDirection.</param>
      /// <returns>The current Sweep Direction or null</returns>
      private static SweepDirection FindSweepDirection(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         if (diagnosticLines == null)
         {
            return Enumeration<SweepDirection>.DefaultValue;
         }

         foreach (var diagnosticLine in diagnosticLines)
         {
            if (diagnosticLine.SweepDirection != null)
            {
               // A manual pressure rate on the first line that has a sweep direction means there
               // is no sweep direction, so null is returned instead of that line's direction.
               return Equals(diagnosticLine.PressureRate, PressureRate.Manual) ? null : diagnosticLine.SweepDirection;
            }
         }

         return null;
      }

      /// <summary>
      /// An utility method that finds the current PressureRange of the collection of DiagnosticLines.
      /// If all of the ETF Diagnostic Lines for the test don't agree then return the first non-null.
      /// </summary>
      /// <param name="diagnosticLines">The collecton of DiagnosticLines to check for PressureRange.</param>
      /// <returns>The current PressureRange or null</returns>
      private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         if (diagnosticLines == null)
         {
            return Enumeration<PressureRange>.DefaultValue;
         }

         return diagnosticLines.Where(diagnosticLine => diagnosticLine.PressureRange != null)
            .Select(diagnosticLine => diagnosticLine.PressureRange).FirstOrDefault();
      }

      private static DeserializerValueChooser<EtfIntactTympanometry> CreateValueChooser(IObjectSource objectSource)
      {
         string version;
         objectSource.Choose("Version", out version);
         // The version string selects the chooser: the current version reads directly, older known
         // versions go through a migrator, and a missing version is treated as 1.0.
         if (version == VersionValue)
         {
            return new DeserializerValueChooser<EtfIntactTympanometry>(objectSource);
         }
         if (version == null ||
             Version10ToVersion13.OldVersionValue == version)
         {
            return new Version10ToVersion13(objectSource);
         }
         if (Version11ToVersion13.OldVersionValue == version)
         {
            return new Version11ToVersion13(objectSource);
         }
         if (Version12ToVersion13.OldVersionValue == version)
         {
            return new Version12ToVersion13(objectSource);
         }

         // Any other version is taken to be newer data that this code cannot read.
         throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
      }

      /// <summary>
      /// Performs lessor cleanup of Event Handlers (and similar potential memory leak sources).
      /// </summary>
      public override void Dispose()
      {
         base.Dispose();
         propertyFactory.Dispose();
         MyPropertyChanged -= OnMyPropertyChanged;
         // Clear out the diagnostic lines.
         linesProperty.Value?.ForEach(line => line.Dispose());
         linesProperty.Value?.Clear();
         lines.Clear();
      }

      #endregion

      #region Version Migration

      /// <summary>
      /// Converts version 1.0 data to version 1.3.
      /// </summary>
      private class Version10ToVersion13 : DeserializerValueChooser<EtfIntactTympanometry>
      {
         public const string OldVersionValue = "1.0";

         public Version10ToVersion13(IObjectSource objectSource)
            : base(objectSource)
         {
            this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
            // Each migrator checks that the stored version matches the one it converts, so it
            // fails if it is used on the wrong data.
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, EtfIntactTympanometry.Moniker);
            }
         }

         public override void OnCompletion(EtfIntactTympanometry etfIntact)
         {
            // Missing sweep direction and admittance status on later lines are filled in from the
            // first line, so the derived values match across all lines. This edits the line
            // objects themselves, not copies.
            var firstLine = etfIntact.linesProperty.Value.FirstOrDefault();
            if (firstLine != null)
            {
               // Fill in the values missing on the other lines from the first line.
               foreach (var line in etfIntact.Lines)
               {
                  if (line.SweepDirection == null && firstLine.SweepDirection != null)
                  {
                     line.SweepDirection = firstLine.SweepDirection;
                  }
                  if (line.AdmittanceStatus == null && firstLine.AdmittanceStatus != null)
                  {
                     line.AdmittanceStatus = firstLine.AdmittanceStatus;
                  }
               }
            }

            YAxisScale yAxisScale;
            objectSource.Choose("YAxisScale", out yAxisScale);
            // The Y-axis scale is read from the stored data and applied, and the change flags are
            // then cleared so the migration does not mark the test as edited.
            etfIntact.SetYAxisScaleRange(yAxisScale);
            etfIntact.ResetIsChanged();

            BaselineConfiguration baselineConfiguration;
            objectSource.Choose("BaselineConfiguration", out baselineConfiguration);
            // Older data without a baseline configuration becomes Auto, overriding the
            // PositiveTail default set during construction.
            etfIntact.BaselineConfiguration = baselineConfiguration ?? BaselineConfiguration.Auto;
            etfIntact.ResetIsChanged();
         }
      }

      /// <summary>
      /// Converts version 1.1 data to version 1.3.
      /// </summary>
      private class Version11ToVersion13 : DeserializerValueChooser<EtfIntactTympanometry>
      {
         public const string OldVersionValue = "1.1";

         public Version11ToVersion13(IObjectSource objectSource)
            : base(objectSource)
         {
            this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, EtfIntactTympanometry.Moniker);
            }
         }

         public override void OnCompletion(EtfIntactTympanometry etfIntact)
         {
            YAxisScale yAxisScale;
            objectSource.Choose("YAxisScale", out yAxisScale);
            etfIntact.SetYAxisScaleRange(yAxisScale);

            BaselineConfiguration baselineConfiguration;
            objectSource.Choose("BaselineConfiguration", out baselineConfiguration);
            etfIntact.BaselineConfiguration = baselineConfiguration ?? BaselineConfiguration.Auto;
            etfIntact.ResetIsChanged();
            etfIntact.ResetIsChanged();
         }
      }

      /// <summary>
      /// Converts version 1.2 data to version 1.3.
      /// </summary>
      private class Version12ToVersion13 : DeserializerValueChooser<EtfIntactTympanometry>
      {
         public const string OldVersionValue = "1.2";

         public Version12ToVersion13(IObjectSource objectSource)
            : base(objectSource)
         {
            this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, EtfIntactTympanometry.Moniker);
            }
         }

         public override void OnCompletion(EtfIntactTympanometry etfIntact)
         {
            YAxisScale yAxisScale;
            objectSource.Choose("YAxisScale", out yAxisScale);
            etfIntact.SetYAxisScaleRange(yAxisScale);

            BaselineConfiguration baselineConfiguration;
            objectSource.Choose("BaselineConfiguration", out baselineConfiguration);
            etfIntact.BaselineConfiguration = baselineConfiguration ?? BaselineConfiguration.Auto;
            etfIntact.ResetIsChanged();
         }
      }

      #endregion
   }
}
