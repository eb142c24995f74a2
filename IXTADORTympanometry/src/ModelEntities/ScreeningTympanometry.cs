/*
 * Holds a screening tympanometry test whose values live in Property objects made by one
 * PropertyFactory, which reports their changes through OnPropertyChangedEvent. An instance is
 * built empty, copied from another instance, or read from an IObjectSource; when read,
 * CreateValueChooser picks a chooser by the stored version, CtorHelper fills the properties from
 * it, and an upgrade chooser then patches old data in OnCompletion. A private list of diagnostic
 * lines backs linesProperty: each change assigns the property a fresh clone and recomputes
 * PressureRange and PressureRate from the lines. A change to BaselineStatus rebuilds the ear canal
 * volume label, and serialization writes every factory property except OrigBaselineStatus, then
 * the moniker and version "1.3".
 */
#region Using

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

#endregion

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
   /// <summary>
   /// Screening Tympanometry class.
   /// </summary>
   public class ScreeningTympanometry : Tympanometry, IScreeningTympanometry<DiagnosticLine>
   {
      #region Constants, ReadOnly and Static

      /// <summary>
      /// Written as the serializer name and passed as the subject of the exception raised for
      /// unsupported data versions.
      /// </summary>
      public const string Moniker = "ScreeningTympanometry";

      /// <summary>
      /// Current data version: Serialize writes it, and stored data carrying exactly this value is
      /// read with the plain chooser and no upgrade step.
      /// </summary>
      private const string VersionValue = "1.3";

      /// <summary>
      /// Names are resolved once from the property expressions and serve as keys for
      /// CreateProperty, for the change check in OnMyPropertyChanged and for the skip test in
      /// Serialize.
      /// </summary>
      public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);
      public static readonly string BaselineStatusPropertyName = GetPropertyName(x => x.BaselineStatus);
      public static readonly string OrigBaselineStatusPropertyName = GetPropertyName(x => x.OrigBaselineStatus);
      public static readonly string BaselineConfigurationPropertyName = GetPropertyName(x => x.BaselineConfiguration);
      public static readonly string GradientStatusPropertyName = GetPropertyName(x => x.GradientStatus);
      public static readonly string EarCanalVolumeOrC1PropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1);
      public static readonly string CursorXValuePropertyName = GetPropertyName(x => x.CursorXValue);
      public static readonly string ScreeningReflexsPropertyName = GetPropertyName(x => x.ScreeningReflexs);
      public static readonly string EarCanalVolumeOrC1LabelPropertyName = GetPropertyName(x => x.EarCanalVolumeOrC1Label);
      public static readonly string ContralateralEarSidePropertyName = GetPropertyName(x => x.ContralateralEarSide);
      public static readonly string LinesPropertyName = GetPropertyName(x => x.Lines);
      public static readonly string PressureRangePropertyName = GetPropertyName(x => x.PressureRange);
      public static readonly string PressureRatePropertyName = GetPropertyName(x => x.PressureRate);
      /// <summary>
      /// This name is taken from StimulusEarStatus, so the reflex type property is stored under the
      /// StimulusEarStatus name.
      /// </summary>
      public static readonly string ReflexTypeStatusPropertyName = GetPropertyName(x => x.StimulusEarStatus);

      #endregion

      #region Class: Version10ToVersion13

      /// <summary>
      /// Upgrade chooser that CreateValueChooser selects when the stored version is "1.0" or
      /// missing.
      /// </summary>
      private class Version10ToVersion13 : DeserializerValueChooser<ScreeningTympanometry>
      {
         #region Constants, ReadOnly and Static

         public const string OldVersionValue = "1.0";

         #endregion

         #region Construction

         /// <summary>
         /// Constructor.
         /// </summary>
         /// <param name="objectSource">The object soource.</param>
         /// <exception cref="FrameworkException">Data version is earler than <see cref="ScreeningTympanometry.Version10ToVersion13.OldVersionValue"/></exception>
         public Version10ToVersion13(IObjectSource objectSource) : base(objectSource)
         {
            // Kept so OnCompletion can read the old fields from the same source after the
            // constructor has finished.
            this.objectSource = objectSource.VerifyMandatoryArgument(nameof(objectSource));
            // Construction fails unless the version read from the source is exactly "1.0".
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }
         }

         #endregion

         #region Methods

         /// <summary>
         /// Runs after CtorHelper has built the properties. Reads the old fields directly from the
         /// source and overwrites the values CtorHelper set.
         /// </summary>
         public override void OnCompletion(ScreeningTympanometry screeningTympanometry)
         {
            objectSource.Choose("YAxisScale", out YAxisScale yAxisScale);
            screeningTympanometry.SetYAxisScaleRange(yAxisScale);

            objectSource.Choose("BaselineConfiguration", out BaselineConfiguration baselineConfig);
            // A null configuration becomes Auto, which replaces CtorHelper's PositiveTail default
            // for upgraded data; for example, old data without this field ends up Auto rather than
            // PositiveTail.
            screeningTympanometry.BaselineConfiguration = baselineConfig ?? BaselineConfiguration.Auto;

            objectSource.Choose("BaselineStatus", out OnOff baselineStatus);

            objectSource.Choose("OrigBaselineStatus", out OnOff origBaselineStatus);
            // When the old data has no original baseline status, the stored baseline status stands
            // in for it, so both start out equal.
            screeningTympanometry.OrigBaselineStatus = origBaselineStatus ?? baselineStatus;

            // Clears change flags so the upgrade assignments do not count as edits to the freshly
            // loaded test.
            screeningTympanometry.ResetIsChanged();
         }

         #endregion
      }

      #endregion

      #region Class: Version11ToVersion13

      /// <summary>
      /// Same upgrade steps as the "1.0" chooser, selected for data stored as "1.1".
      /// </summary>
      private class Version11ToVersion13 : DeserializerValueChooser<ScreeningTympanometry>
      {
         #region Constants, ReadOnly and Static

         public const string OldVersionValue = "1.1";

         #endregion

         #region Construction

         /// <summary>
         /// Constructor.
         /// </summary>
         /// <param name="objectSource">The object soource.</param>
         /// <exception cref="FrameworkException">Data version is earler than <see cref="ScreeningTympanometry.Version11ToVersion13.OldVersionValue"/></exception>
         public Version11ToVersion13(IObjectSource objectSource) : base(objectSource)
         {
            this.objectSource = objectSource.VerifyMandatoryArgument(nameof(objectSource));
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }
         }

         #endregion

         #region Methods

         public override void OnCompletion(ScreeningTympanometry screeningTympanometry)
         {
            objectSource.Choose("YAxisScale", out YAxisScale yAxisScale);
            screeningTympanometry.SetYAxisScaleRange(yAxisScale);

            objectSource.Choose("BaselineConfiguration", out BaselineConfiguration baselineConfig);
            screeningTympanometry.BaselineConfiguration = baselineConfig ?? BaselineConfiguration.Auto;

            objectSource.Choose("BaselineStatus", out OnOff baselineStatus);

            objectSource.Choose("OrigBaselineStatus", out OnOff origBaselineStatus);
            screeningTympanometry.OrigBaselineStatus = origBaselineStatus ?? baselineStatus;

            screeningTympanometry.ResetIsChanged();
         }

         #endregion
      }

      #endregion

      #region Class: Version12ToVersion13

      /// <summary>
      /// Same upgrade steps as the "1.0" chooser, selected for data stored as "1.2".
      /// </summary>
      private class Version12ToVersion13 : DeserializerValueChooser<ScreeningTympanometry>
      {
         #region Constants, ReadOnly and Static

         public const string OldVersionValue = "1.2";

         #endregion

         #region Construction

         /// <summary>
         /// Constructor.
         /// </summary>
         /// <param name="objectSource">The object soource.</param>
         /// <exception cref="FrameworkException">Data version is earler than <see cref="ScreeningTympanometry.Version12ToVersion13.OldVersionValue"/></exception>
         public Version12ToVersion13(IObjectSource objectSource) : base(objectSource)
         {
            this.objectSource = objectSource.VerifyMandatoryArgument(nameof(objectSource));
            if (SerializableUtil.ReadVersion(objectSource) != OldVersionValue)
            {
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }
         }

         #endregion

         #region Methods

         public override void OnCompletion(ScreeningTympanometry screeningTympanometry)
         {
            objectSource.Choose("YAxisScale", out YAxisScale yAxisScale);
            screeningTympanometry.SetYAxisScaleRange(yAxisScale);

            objectSource.Choose("BaselineConfiguration", out BaselineConfiguration baselineConfig);
            screeningTympanometry.BaselineConfiguration = baselineConfig ?? BaselineConfiguration.Auto;

            objectSource.Choose("BaselineStatus", out OnOff baselineStatus);

            objectSource.Choose("OrigBaselineStatus", out OnOff origBaselineStatus);
            screeningTympanometry.OrigBaselineStatus = origBaselineStatus ?? baselineStatus;

            screeningTympanometry.ResetIsChanged();
         }

         #endregion
      }

      #endregion

      #region Member Data

      /// <summary>
      /// Owns every property below and is used for equality, hashing, snapshots, serialization and
      /// disposal, so a property created through it takes part in all of these.
      /// </summary>
      private PropertyFactory<ScreeningTympanometry> propertyFactory;
      private Property<Pressure> startPresureProperty;
      private Property<OnOff> baselineStatusProperty;
      private Property<OnOff> origBaselineStatusProperty;
      private Property<BaselineConfiguration> baselineConfigurationProperty;
      private Property<GradientStatus> gradientStatusProperty;
      private Property<double> earCanalVolumeOrC1Property;
      private Property<Pressure> cursorXValueProperty;
      private Property<string> earCanalVolumeOrC1LabelProperty;
      private Property<List<DiagnosticLine>> linesProperty;
      private Property<PressureRange> pressureRangeProperty;
      /// <summary>
      /// Working list of diagnostic lines. The property is only ever given clones of it, so editing
      /// this list never changes the property's current value in place.
      /// </summary>
      private List<DiagnosticLine> lines;
      private Property<PressureRate> pressureRateProperty;
      private Property<ContralateralEarSide> contralateralEarSideProperty;
      private Property<ScreeningStimulusEarStatus> reflexTypeProperty;
      private Property<List<ScreenerReflexData>> reflexsProperty;

      #endregion

      #region Construction

      /// <summary>
      /// Default constructor.
      /// </summary>
      public ScreeningTympanometry()
      {
         // Passes a chooser with no source instance, so CtorHelper's null fallbacks supply the
         // defaults.
         CtorHelper(new DelegateValueChooser<IScreeningTympanometry<DiagnosticLine>>(null));
      }

      public ScreeningTympanometry(ScreeningTympanometry other) :
         base(other)
      {
         // The base constructor copies the inherited state; the chooser then copies this type's
         // values from other.
         CtorHelper(new DelegateValueChooser<IScreeningTympanometry<DiagnosticLine>>(other.VerifyMandatoryArgument(nameof(other))));
      }

      /// <summary>
      /// IObjectSource constructor.
      /// </summary>
      /// <param name="objectSource">The object source.</param>
      public ScreeningTympanometry(IObjectSource objectSource) :
         base(objectSource)
      {
         // Order matters: the chooser is picked by version, CtorHelper fills the properties from
         // it, OnCompletion applies any upgrade, and the final reset leaves a newly loaded test
         // unchanged.
         var valueChooser = CreateValueChooser(objectSource.VerifyMandatoryArgument(nameof(objectSource)));
         CtorHelper(valueChooser);
         valueChooser.OnCompletion(this);
         propertyFactory.ResetIsChanged();
      }

      /// <summary>
      /// Creates the properties in a required order: BaselineStatus comes before OrigBaselineStatus
      /// and the label, which read it, and Lines comes before PressureRange and PressureRate, which
      /// are derived from the lines.
      /// </summary>
      private void CtorHelper(IValueChooser<IScreeningTympanometry<DiagnosticLine>> initialTympanometryValueChooser)
      {
         propertyFactory = new PropertyFactory<ScreeningTympanometry>(OnPropertyChangedEvent);

         propertyFactory.CreateProperty(StartPressurePropertyName,
                                        out startPresureProperty,
                                        initialTympanometryValueChooser.Choose(x => x.StartPressure));

         propertyFactory.CreateProperty(BaselineStatusPropertyName,
                                        out baselineStatusProperty,
                                        initialTympanometryValueChooser.Choose(x => x.BaselineStatus));

         propertyFactory.CreateProperty(OrigBaselineStatusPropertyName,
                                        out origBaselineStatusProperty,
                                        initialTympanometryValueChooser.Choose(x => x.OrigBaselineStatus));

         // Upgrading from old data should use the baseline status present in the old data
         if (origBaselineStatusProperty.Value == null)
         {
            // Keeps the fallback: a missing original baseline status takes the current baseline
            // status.
            origBaselineStatusProperty.Value = baselineStatusProperty.Value;
         }

         propertyFactory.CreateProperty(BaselineConfigurationPropertyName,
                                        out baselineConfigurationProperty,
                                        initialTympanometryValueChooser.Choose(x => x.BaselineConfiguration));

         // A missing configuration defaults to PositiveTail; the upgrade choosers may replace this
         // afterwards.
         if (baselineConfigurationProperty.Value == null) baselineConfigurationProperty.Value = BaselineConfiguration.PositiveTail;

         propertyFactory.CreateProperty(GradientStatusPropertyName,
                                        out gradientStatusProperty,
                                        initialTympanometryValueChooser.Choose(x => x.GradientStatus));

         propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName,
                                        out earCanalVolumeOrC1Property,
                                        initialTympanometryValueChooser.Choose(x => x.EarCanalVolumeOrC1));

         // The label is not read from the chooser but computed from OriginatingDevice, ProbeTone,
         // the BaselineStatus set above and a fixed admittance status of Y.
         propertyFactory.CreateProperty(EarCanalVolumeOrC1LabelPropertyName,
                                        out earCanalVolumeOrC1LabelProperty,
                                        GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus.Y));

         propertyFactory.CreateProperty(CursorXValuePropertyName,
                                        out cursorXValueProperty,
                                        initialTympanometryValueChooser.Choose(x => x.CursorXValue));

         propertyFactory.CreateProperty(LinesPropertyName,
                                        out linesProperty,
                                        initialTympanometryValueChooser.Choose(x => x.Lines));

         // Created with no initial value; the null check below assigns the default side.
         propertyFactory.CreateProperty(ContralateralEarSidePropertyName,
                                        out contralateralEarSideProperty);

         // The working list starts as a clone of the chosen lines, or empty when none were chosen.
         lines = linesProperty.Value == null ? new List<DiagnosticLine>() : linesProperty.Value.Clone();

         // Derived from the lines rather than chosen, so a copy or load gets the range of its
         // first line that has one.
         propertyFactory.CreateProperty(PressureRangePropertyName,
                                        out pressureRangeProperty,
                                        FindPressureRange(lines));

         propertyFactory.CreateProperty(PressureRatePropertyName,
                                        out pressureRateProperty,
                                        FindPressureRate(lines));

         propertyFactory.CreateProperty(ReflexTypeStatusPropertyName,
                                        out reflexTypeProperty,
                                        initialTympanometryValueChooser.Choose(x => x.StimulusEarStatus));

         propertyFactory.CreateProperty(ScreeningReflexsPropertyName,
                                        out reflexsProperty,
                                        initialTympanometryValueChooser.Choose(x => x.ScreeningReflexs));

         if (contralateralEarSideProperty.Value == null)
         {
            // Gives the contralateral side its default whenever no value was set.
            contralateralEarSideProperty.Value = ContralateralEarSide.DefaultValue;
         }

         // Subscribed last, so the property writes above do not run the label update.
         MyPropertyChanged += OnMyPropertyChanged;
      }

      #endregion

      #region Properties

      /// <summary>
      /// Always reports non-empty because some values are measured rather than calculated.
      /// </summary>
      public override bool IsEmpty => false; // some values are Measured, as opposed to System defined/calculated.

      public Pressure StartPressure
      {
         get => startPresureProperty.Value;
         set => startPresureProperty.Value = value;
      }

      public OnOff BaselineStatus
      {
         get => baselineStatusProperty.Value;
         set => baselineStatusProperty.Value = value;
      }

      public OnOff OrigBaselineStatus
      {
         get => origBaselineStatusProperty.Value;
         set => origBaselineStatusProperty.Value = value;
      }

      public BaselineConfiguration BaselineConfiguration
      {
         get => baselineConfigurationProperty.Value;
         set => baselineConfigurationProperty.Value = value;
      }

      public GradientStatus GradientStatus
      {
         get => gradientStatusProperty.Value;
         set => gradientStatusProperty.Value = value;
      }

      public double EarCanalVolumeOrC1
      {
         get => earCanalVolumeOrC1Property.Value;
         set => earCanalVolumeOrC1Property.Value = value;
      }

      public Pressure CursorXValue
      {
         get => cursorXValueProperty.Value;
         set => cursorXValueProperty.Value = value;
      }

      /// <summary>
      /// Exposes the property's clone, not the working list, so callers see the state as of the
      /// last Add or Remove.
      /// </summary>
      public IEnumerable<DiagnosticLine> Lines => linesProperty.Value;

      public IEnumerable<ScreenerReflexData> ScreeningReflexs => reflexsProperty.Value;

      public ScreeningStimulusEarStatus StimulusEarStatus
      {
         get => reflexTypeProperty.Value;
         set => reflexTypeProperty.Value = value;
      }

      public ContralateralEarSide ContralateralEarSide
      {
         get => contralateralEarSideProperty.Value;
         set => contralateralEarSideProperty.Value = value;
      }

      /// <summary>
      /// Read-only; changed only by Add, Remove and RemoveLines, which recompute it from the lines.
      /// </summary>
      public PressureRange PressureRange => pressureRangeProperty.Value;

      /// <summary>
      /// Inserts the probe tone into the localized description phrase.
      /// </summary>
      public override string TestDescription =>
         string.Format(Resources.TestDescriptionPhrase, ProbeTone);

      public PressureRate PressureRate => pressureRateProperty.Value;

      public string EarCanalVolumeOrC1Label => earCanalVolumeOrC1LabelProperty.Value;

      #endregion

      #region Methods

      /// <summary>
      /// Rejects the line once three are held, or when this exact instance is already present. The
      /// check is by reference, so an equal but separate line is accepted. For example, with two
      /// lines the third Add succeeds and a fourth returns false.
      /// </summary>
      public bool Add(DiagnosticLine diagnosticLine)
      {
         if (lines.Count >= 3 ||
             lines.Find(x => ReferenceEquals(x, diagnosticLine)) != null)
         {
            return false;
         }

         lines.Add(diagnosticLine);
         // The clone is assigned after the add, so the property takes the new list as a new value.
         linesProperty.Value = lines.Clone();
         pressureRangeProperty.Value = FindPressureRange(lines);
         pressureRateProperty.Value = FindPressureRate(lines);
         return true;
      }

      public bool Add(ReflexTympanometry reflexTympanometry)
      {
         return true;
      }

      public bool Add(IEnumerable<ReflexThresholdTympanometry> reflexTympanometrys)
      {
         return true;
      }

      /// <summary>
      /// Adds to a copy of the list held by the property and assigns the copy, so the property
      /// is notified of the change.
      /// </summary>
      public bool Add(ScreenerReflexData reflex)
      {
         var reflexs = new List<ScreenerReflexData>(reflexsProperty.Value);
         reflexs.Add(reflex);
         reflexsProperty.Value = reflexs;
         // Always returns true: unlike the diagnostic line Add, there is no count limit or
         // duplicate check.
         return true;
      }

      /// <summary>
      /// PressureRange and PressureRate are recomputed after the lines are cleared.
      /// </summary>
      public void RemoveLines()
      {
         // With the list empty, both finders return null, so PressureRange and PressureRate become
         // null.
         lines.Clear();
         linesProperty.Value = lines.Clone();
         pressureRangeProperty.Value = FindPressureRange(lines);
         pressureRateProperty.Value = FindPressureRate(lines);
      }

      /// <summary>
      /// Removes by equality, unlike Add, which matches by reference. PressureRange and
      /// PressureRate are recomputed from the remaining lines.
      /// </summary>
      public bool Remove(DiagnosticLine diagnosticLine)
      {
         // List.Remove uses Equals and removes only the first match. When nothing matches, no
         // property is reassigned and false is returned.
         var result = lines.Remove(diagnosticLine);
         if (result)
         {
            linesProperty.Value = lines.Clone();
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
         }

         return result;
      }

      public override bool IsSameKind(IKind other)
      {
         // Requires both this concrete type and the base class's kind check.
         return other is ScreeningTympanometry && base.IsSameKind(other);
      }

      /// <summary>
      /// Only a BaselineStatus change rebuilds the label; changes to ProbeTone or OriginatingDevice
      /// do not update it here.
      /// </summary>
      private void OnMyPropertyChanged(string propertyName)
      {
         if (string.Equals(BaselineStatusPropertyName, propertyName))
         {
            earCanalVolumeOrC1LabelProperty.Value = GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus.Y);
         }
      }

      #endregion

      #region Utility

      /// <summary>
      /// Returns the first non-null range in list order, or null for a null or empty input or when
      /// no line has one. For example, lines whose ranges are null, R1 and R2 give R1.
      /// </summary>
      private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         return diagnosticLines?.Where(diagnosticLine => diagnosticLine.PressureRange != null).
                                Select(diagnosticLine => diagnosticLine.PressureRange).FirstOrDefault();
      }

      /// <summary>
      /// Same rule as FindPressureRange applied to the pressure rate: the first non-null value in
      /// list order, else null.
      /// </summary>
      private static PressureRate FindPressureRate(IEnumerable<DiagnosticLine> diagnosticLines)
      {
         return diagnosticLines?.Where(diagnosticLine => diagnosticLine.PressureRate != null).
                                Select(diagnosticLine => diagnosticLine.PressureRate).FirstOrDefault();
      }

      private static string GetPropertyName(Expression<Func<ScreeningTympanometry, object>> propertyExpression)
      {
         return TypeUtil.GetPropertyName(propertyExpression);
      }

      /// <summary>
      /// Chooses how to read stored data by its version: "1.3" reads as is, a missing version or
      /// "1.0" goes through the 1.0 upgrade, "1.1" and "1.2" through their own upgrades, and any
      /// other value, such as "2.0", throws as newer data.
      /// </summary>
      private static DeserializerValueChooser<ScreeningTympanometry> CreateValueChooser(IObjectSource objectSource)
      {
         // Everything before 1.0 and maybe 1.0 itself will be treated
         // as the first version. All other versions stand on their own/
         objectSource.Choose("Version", out string version);
         switch (version)
         {
            case VersionValue:
               return new DeserializerValueChooser<ScreeningTympanometry>(objectSource);
            case null:
            case Version10ToVersion13.OldVersionValue:
               return new Version10ToVersion13(objectSource);
            case Version11ToVersion13.OldVersionValue:
               return new Version11ToVersion13(objectSource);
            case Version12ToVersion13.OldVersionValue:
               return new Version12ToVersion13(objectSource);
            default:
               throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
         }
      }


      #endregion

      #region IScreeningTympanometry<DiagnosticLine> Members

      /// <summary>
      /// Delegates to the copy constructor, so the clone gets the base state and every chosen
      /// property value.
      /// </summary>
      public override ITest Clone()
      {
         return new ScreeningTympanometry(this);
      }

      public override void Serialize(ISerializer serializer)
      {
         // A null serializer writes nothing, not even the base state.
         if (serializer == null)
         {
            return;
         }
         base.Serialize(serializer);

         foreach (var property in propertyFactory.Properties)
         {
            // The original baseline status is not written. When 1.3 data is read back and this
            // value comes back null, CtorHelper sets it from BaselineStatus.
            if (Equals(property.Name, OrigBaselineStatusPropertyName))
            {
               continue;
            }

            property.Serialize(serializer);
         }
         // Name and version are set after the properties have been written.
         serializer.Name = Moniker;
         SerializableUtil.WriteVersion(serializer, VersionValue);
      }

      public override void Dispose()
      {
         // Disposes the base and the factory, then disposes and empties the line and reflex lists
         // held by the properties, and clears the working list.
         base.Dispose();
         propertyFactory.Dispose();
         linesProperty.Value?.ForEach(line => line.Dispose());
         linesProperty.Value?.Clear();
         lines.Clear();
         reflexsProperty.Value?.ForEach(reflex => reflex.Dispose());
         reflexsProperty.Value?.Clear();
      }

      #endregion

      #region Object Overrides

      /// <summary>
      /// Equal only to another ScreeningTympanometry whose base state matches and whose property
      /// factory compares equal; the same reference returns true at once.
      /// </summary>
      public override bool Equals(object obj)
      {
         if (ReferenceEquals(this, obj))
         {
            return true;
         }

         var screeningTympanometry = obj as ScreeningTympanometry;
         return screeningTympanometry != null && base.Equals(obj) &&
                propertyFactory.Equals(screeningTympanometry.propertyFactory);
      }

      /// <summary>
      /// Shows only the type name and EntityId, not the property values.
      /// </summary>
      public override string ToString()
      {
         var type = typeof(ScreeningTympanometry);
         return string.Format("{0}: Entity Id = {1}", type.Name, EntityId);
      }

      /// <summary>
      /// Combines the same two parts that Equals compares, so equal instances produce equal hash
      /// codes.
      /// </summary>
      public override int GetHashCode()
      {
         return ObjectUtil.CalculateHashCode(base.GetHashCode(),
                                             propertyFactory.GetHashCode());
      }

      /// <summary>
      /// Appends the factory's text form to the base snapshot, separated by a comma.
      /// </summary>
      public override string CreateStateSnapshot()
      {
         return StringUtil.CommaSeparate(base.CreateStateSnapshot(),
                                         propertyFactory.ToString());
      }

      #endregion
   }
}
