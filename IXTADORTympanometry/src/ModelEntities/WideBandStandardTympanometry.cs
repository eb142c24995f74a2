/*
 * Represents a wide-band standard tympanometry test whose state lives in Property objects built by
 * two PropertyFactory instances. One factory holds the stored values, which are serialized,
 * compared, hashed and snapshotted; the other holds values derived from the diagnostic lines,
 * baseline status and probe tone. The default, copy and deserializing constructors all go through
 * CtorHelper, which takes initial stored values from a value chooser and then computes the derived
 * ones. Add, Remove and RemoveLines edit a private working list, push a clone of it into the lines
 * property, and recompute admittance status, pressure range, pressure rate and sweep direction. A
 * MyPropertyChanged handler keeps the unit and the two labels in step when probe tone, admittance
 * status or baseline status change.
 */
#region

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

#endregion

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class WideBandStandardTympanometry : TympanometryWideBandProperties, IDiagnosticTympanometry<DiagnosticLine>
    {
        /// <summary>
        /// These names are resolved from property expressions, so they follow renames. They are
        /// both the keys the factories register and the names OnMyPropertyChanged compares against.
        /// </summary>
        public static readonly string AutoSequencePropertyName =
            GetPropertyName(x => x.AutoSequence);

        public static readonly string StartPressurePropertyName =
            GetPropertyName(x => x.StartPressure);

        public static readonly string BaselineStatusPropertyName =
            GetPropertyName(x => x.BaselineStatus);

        public static readonly string OrigBaselineStatusPropertyName =
            GetPropertyName(x => x.OrigBaselineStatus);

        public static readonly string BaselineConfigurationPropertyName =
            GetPropertyName(x => x.BaselineConfiguration);

        public static readonly string GradientStatusPropertyName =
            GetPropertyName(x => x.GradientStatus);

        public static readonly string EarCanalVolumeOrC1PropertyName =
            GetPropertyName(x => x.EarCanalVolumeOrC1);

        public static readonly string CursorXValuePropertyName =
            GetPropertyName(x => x.CursorXValue);

        public static readonly string LinesPropertyName =
            GetPropertyName(x => x.Lines);

        public static readonly string AdmittanceStatusPropertyName =
            GetPropertyName(x => x.AdmittanceStatus);

        public static readonly string PressureRangePropertyName =
            GetPropertyName(x => x.PressureRange);

        public static readonly string UnitPropertyName =
            GetPropertyName(x => x.Unit);

        public static readonly string EarCanalVolumeOrC1LabelPropertyName =
            GetPropertyName(x => x.EarCanalVolumeOrC1Label);

        public static readonly string AdmittanceStatusLabelPropertyName =
            GetPropertyName(x => x.AdmittanceStatusLabel);

        public static readonly string PressureRatePropertyName =
            GetPropertyName(x => x.PressureRate);

        public static readonly string SweepDirectionPropertyName =
            GetPropertyName(x => x.SweepDirection);

        public static readonly string IsWideBandPropertyName =
            GetPropertyName(x => x.IsWideBandTympanometry);

        /// <summary>
        /// Written as the serializer name and also reported in the exception raised for unreadable
        /// data.
        /// </summary>
        public const string Moniker = "WideBandStandardTympanometry";
        /// <summary>
        /// Deserialization accepts only data whose "Version" entry equals this exact string.
        /// </summary>
        private const string VersionValue = "1.0";
        private Property<OnOff> autoSequenceProperty;
        private Property<Pressure> startPresureProperty;
        private Property<OnOff> baselineStatusProperty;
        private Property<OnOff> origBaselineStatusProperty;
        private Property<BaselineConfiguration> baselineConfigurationProperty;
        private Property<GradientStatus> gradientStatusProperty;
        private Property<double> earCanalVolumeOrC1Property;
        private Property<Pressure> cursorXValueProperty;
        private Property<List<DiagnosticLine>> linesProperty;
        private Property<bool> isWideBandProperty;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        private Property<PressureRange> pressureRangeProperty;
        private Property<Unit> unitProperty;
        private Property<string> earCanalVolumeOrC1LabelProperty;
        private Property<string> admittanceStatusLabelProperty;
        private Property<PressureRate> pressureRateProperty;
        private Property<SweepDirection> sweepDirectionProperty;
        /// <summary>
        /// Holds the stored properties; it alone drives Serialize, Equals, GetHashCode,
        /// CreateStateSnapshot and the change reset after loading.
        /// </summary>
        private PropertyFactory<WideBandStandardTympanometry> propertyFactory;
        /// <summary>
        /// Holds the derived properties, which are rebuilt from other state and so never serialized
        /// or compared.
        /// </summary>
        private PropertyFactory<WideBandStandardTympanometry> derivedpropertyFactory;
        /// <summary>
        /// Working copy of the lines that Add and Remove mutate. The lines property only ever
        /// receives clones of it, so callers reading Lines never see it change underneath them.
        /// </summary>
        private List<DiagnosticLine> lines;

        public WideBandStandardTympanometry()
        {
            // Every stored value comes from a chooser built without a source object;
            // BaselineConfiguration still falls back to PositiveTail if that yields null.
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>());
        }

        public WideBandStandardTympanometry(WideBandStandardTympanometry other)
            : base(other)
        {
            // Stored values are taken from the other instance through the chooser after the base
            // part has been copied.
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(
                ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
            OrigBaselineStatus = other.OrigBaselineStatus;
            // The wide-band flag sits in the derived factory and CtorHelper always starts it at
            // false, so it has to be copied explicitly here.
            IsWideBandTympanometry = other.IsWideBandTympanometry;
        }

        public WideBandStandardTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
            // Throws before any property exists when the source's version is not the supported
            // one.
            var deserializerValueChooser = CreateValueChooser(objectSource);
            CtorHelper(deserializerValueChooser);
            // The chooser's completion step runs only after CtorHelper has created every property,
            // since it is handed the fully built instance.
            deserializerValueChooser.OnCompletion(this);
            // When the source gave no original baseline status, the current baseline status is
            // used in its place.
            OrigBaselineStatus = OrigBaselineStatus ?? BaselineStatus;
            // The stored properties were just set during loading; resetting their change flags
            // makes a freshly read test start unchanged. The derived factory is not reset.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Order matters here: stored properties and the working lines are created first, then
        /// derived properties that read them, and only then is the change handler attached, so it
        /// never fires against properties that do not exist yet.
        /// </summary>
        private void CtorHelper(IValueChooser<IDiagnosticTympanometry<DiagnosticLine>> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<WideBandStandardTympanometry>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty,
                initialValueChooser.Choose(x => x.AutoSequence));
            propertyFactory.CreateProperty(StartPressurePropertyName, out startPresureProperty,
                initialValueChooser.Choose(x => x.StartPressure));
            propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty,
                initialValueChooser.Choose(x => x.BaselineStatus));
            propertyFactory.CreateProperty(OrigBaselineStatusPropertyName, out origBaselineStatusProperty,
                initialValueChooser.Choose(x => x.OrigBaselineStatus));
            propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out baselineConfigurationProperty,
                initialValueChooser.Choose(x => x.BaselineConfiguration));
            // A null configuration from the chooser becomes PositiveTail, so the getter does not
            // return null after construction.
            if (baselineConfigurationProperty.Value == null)
            {
                baselineConfigurationProperty.Value = BaselineConfiguration.PositiveTail;
            }
            propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty,
                initialValueChooser.Choose(x => x.GradientStatus));
            propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property,
                initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));
            propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty,
                initialValueChooser.Choose(x => x.CursorXValue));
            propertyFactory.CreateProperty(LinesPropertyName, out linesProperty,
                initialValueChooser.Choose(x => x.Lines));
            // A null stored list becomes an empty working list; otherwise the working list is a
            // clone, so editing it does not alter the stored value.
            var currentLines = linesProperty.Value;
            lines = currentLines == null
                ? new List<DiagnosticLine>()
                : ObjectUtil.Clone(currentLines);

            derivedpropertyFactory = new PropertyFactory<WideBandStandardTympanometry>(OnPropertyChangedEvent);
            derivedpropertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty,
                FindAdmittanceStatus(lines));
            derivedpropertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty,
                FindPressureRange(lines));
            // Depends on admittanceStatusProperty having been created just above; ProbeTone comes
            // from the base class.
            derivedpropertyFactory.CreateProperty(UnitPropertyName, out unitProperty,
                FindUnit(admittanceStatusProperty.Value, ProbeTone));
            // The AdmittanceStatus getter used here reads the derived property created a few lines
            // earlier.
            derivedpropertyFactory.CreateProperty(EarCanalVolumeOrC1LabelPropertyName,
                out earCanalVolumeOrC1LabelProperty,
                Tympanometry.GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus,
                    AdmittanceStatus));
            derivedpropertyFactory.CreateProperty(AdmittanceStatusLabelPropertyName, out admittanceStatusLabelProperty,
                FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value));
            derivedpropertyFactory.CreateProperty(PressureRatePropertyName, out pressureRateProperty,
                FindPressureRate(lines));
            derivedpropertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty,
                FindSweepDirection(lines));
            // Starts false regardless of the source; only the copy constructor or the setter
            // changes it.
            derivedpropertyFactory.CreateProperty(IsWideBandPropertyName, out isWideBandProperty, false);
            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// A test of this kind always reports itself as holding content.
        /// </summary>
        public override bool IsEmpty => false;

        public OnOff AutoSequence
        {
            get => autoSequenceProperty.Value;
            set => autoSequenceProperty.Value = value;
        }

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
        /// Read-only view of the stored clone; lines change only through Add, Remove and
        /// RemoveLines.
        /// </summary>
        public IEnumerable<DiagnosticLine> Lines => linesProperty.Value;

        /// <summary>
        /// Writable, but Add, Remove and RemoveLines overwrite it with the first admittance status
        /// found in the lines.
        /// </summary>
        public AdmittanceStatus AdmittanceStatus
        {
            get => admittanceStatusProperty.Value;
            set => admittanceStatusProperty.Value = value;
        }

        public PressureRange PressureRange => pressureRangeProperty.Value;

        public Unit Unit => unitProperty.Value;

        public string EarCanalVolumeOrC1Label
        {
            get => earCanalVolumeOrC1LabelProperty.Value;
            set => earCanalVolumeOrC1LabelProperty.Value = value;
        }

        public string AdmittanceStatusLabel => admittanceStatusLabelProperty.Value;

        public PressureRate PressureRate => pressureRateProperty.Value;

        public SweepDirection SweepDirection => sweepDirectionProperty.Value;

        /// <summary>
        /// The description is a resource phrase with the probe tone filled in.
        /// </summary>
        public override string TestDescription =>
            string.Format(Properties.Resources.TestDescriptionPhrase, ProbeTone);

        public OnOff OrigBaselineStatus
        {
            get => origBaselineStatusProperty.Value;
            set => origBaselineStatusProperty.Value = value;
        }

        public bool IsWideBandTympanometry
        {
            get => isWideBandProperty.Value;
            set => isWideBandProperty.Value = value;
        }

        /// <summary>
        /// Used only by the static name fields above to turn a property expression into its name.
        /// </summary>
        private static string GetPropertyName(Expression<Func<WideBandStandardTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The list holds at most three lines. For example, with three lines already present any
        /// new line is rejected, and a line already in the list (by ==) is rejected even when there
        /// is room; both cases return false and leave every property untouched.
        /// </summary>
        public bool Add(DiagnosticLine diagnosticLine)
        {
            if (lines.Count >= 3 || lines.Find(x => x == diagnosticLine) != null)
            {
                return false;
            }
            lines.Add(diagnosticLine);
            // The stored list gets a fresh clone and the derived values are recomputed from the
            // working list in the same order used by Remove and RemoveLines.
            linesProperty.Value = ObjectUtil.Clone(lines);
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
            sweepDirectionProperty.Value = FindSweepDirection(lines);
            return true;
        }

        public void RemoveLines()
        {
            lines.Clear();
            // Admittance status, range, rate and sweep direction are recomputed from the empty
            // lines.
            linesProperty.Value = ObjectUtil.Clone(lines);
            // With no lines each Find method returns null, so all four derived values end up null.
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
            sweepDirectionProperty.Value = FindSweepDirection(lines);
        }

        public bool Remove(DiagnosticLine diagnosticLine)
        {
            // List.Remove matches by Equals and drops only the first match; when nothing matches,
            // no property is touched and false is returned.
            var removed = lines.Remove(diagnosticLine);
            if (removed)
            {
                // Removal refreshes admittance status, pressure range, pressure rate and sweep
                // direction from the remaining lines.
                linesProperty.Value = ObjectUtil.Clone(lines);
                admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
                pressureRangeProperty.Value = FindPressureRange(lines);
                pressureRateProperty.Value = FindPressureRate(lines);
                sweepDirectionProperty.Value = FindSweepDirection(lines);
            }
            return removed;
        }

        /// <summary>
        /// Requires the exact type here in addition to whatever the base class checks.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            return other is WideBandStandardTympanometry && base.IsSameKind(other);
        }

        /// <summary>
        /// Goes through the copy constructor, so the wide-band flag and original baseline status
        /// carry over.
        /// </summary>
        public override ITest Clone()
        {
            return new WideBandStandardTympanometry(this);
        }

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored silently rather than raising an error.
            if (serializer == null)
            {
                return;
            }
            base.Serialize(serializer);
            // Only stored properties are written; derived values such as unit and labels are
            // rebuilt from them when the test is read back.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            // The version written here is the one CreateValueChooser demands when reading.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as WideBandStandardTympanometry;
            // Derived properties are left out of the comparison, so two tests with equal stored
            // state are equal even if, for instance, one has had its wide-band flag set.
            return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            var type = typeof(WideBandStandardTympanometry);
            return $"{type.Name}: Entity Id = {EntityId}";
        }

        public override int GetHashCode()
        {
            // Built from the same parts as Equals, so equal instances produce equal hash codes.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(), propertyFactory.ToString());
        }

        private void OnMyPropertyChanged(string propertyName)
        {
            // A change to probe tone or admittance status recomputes the unit; for example,
            // switching probe tone away from 226 Hz while admittance is Y turns Ml into Mmho.
            if (Tympanometry.ProbeTonePropertyName == propertyName ||
                AdmittanceStatusPropertyName == propertyName)
            {
                unitProperty.Value = FindUnit(admittanceStatusProperty.Value, ProbeTone);
            }
            // Only a baseline status change refreshes the ear-canal label, although the label also
            // takes probe tone and admittance status as inputs.
            if (BaselineStatusPropertyName == propertyName)
            {
                earCanalVolumeOrC1LabelProperty.Value = Tympanometry.GetEarCanalVolumeOrC1Label(
                    OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus);
            }
            if (BaselineStatusPropertyName == propertyName ||
                AdmittanceStatusPropertyName == propertyName)
            {
                admittanceStatusLabelProperty.Value =
                    FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value);
            }
        }

        /// <summary>
        /// Y gets a suffix: with baseline On the format is "{0}tm", otherwise "{0}a", each filled
        /// with the status's text. Any other status yields its plain text, and a null status yields
        /// an empty string.
        /// </summary>
        private static string FindAdmittanceStatusLabel(OnOff baselineStatus, AdmittanceStatus admittanceStatus)
        {
            if (Equals(AdmittanceStatus.Y, admittanceStatus))
            {
                return string.Format(Equals(OnOff.On, baselineStatus) ? "{0}tm" : "{0}a", admittanceStatus);
            }
            return admittanceStatus?.ToString() ?? string.Empty;
        }

        private static Unit FindUnit(AdmittanceStatus admittanceStatus, ProbeTone probeTone)
        {
            // Ml is returned only when the probe tone is 226 Hz and admittance status is Y; every
            // other pairing, nulls included, gives Mmho.
            return Equals(ProbeTone.Hz226, probeTone) && Equals(AdmittanceStatus.Y, admittanceStatus)
                ? Unit.Ml
                : Unit.Mmho;
        }

        /// <summary>
        /// Returns the first non-null admittance status in list order; a null list, an empty one,
        /// or one where every line's status is null gives null.
        /// </summary>
        private static AdmittanceStatus FindAdmittanceStatus(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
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

        private static PressureRate FindPressureRate(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            // Same first-non-null rule as the other Find methods, written as a query; a null list
            // gives null through the conditional access.
            return diagnosticLines?
                .Where(diagnosticLine => diagnosticLine.PressureRate != null)
                .Select(diagnosticLine => diagnosticLine.PressureRate)
                .FirstOrDefault();
        }

        /// <summary>
        /// Stops at the first line carrying a sweep direction. If that line's pressure rate is
        /// Manual the result is null, and later lines are not examined.
        /// </summary>
        private static SweepDirection FindSweepDirection(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            foreach (var diagnosticLine in diagnosticLines)
            {
                if (diagnosticLine.SweepDirection != null)
                {
                    return Equals(diagnosticLine.PressureRate, PressureRate.Manual)
                        ? null
                        : diagnosticLine.SweepDirection;
                }
            }
            return null;
        }

        /// <summary>
        /// First non-null pressure range in list order, or null when no line has one.
        /// </summary>
        private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            foreach (var diagnosticLine in diagnosticLines)
            {
                if (diagnosticLine.PressureRange != null)
                {
                    return diagnosticLine.PressureRange;
                }
            }
            return null;
        }

        private static DeserializerValueChooser<WideBandStandardTympanometry> CreateValueChooser(
            IObjectSource objectSource)
        {
            // A missing "Version" entry leaves version unequal to "1.0", so it is rejected like
            // any other mismatch.
            objectSource.Choose("Version", out string version);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<WideBandStandardTympanometry>(objectSource);
            }
            // Raised with the newer-data phrase and this moniker for every unsupported version.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public override void Dispose()
        {
            // The handler is detached first so later changes during teardown do not trigger
            // recomputation.
            MyPropertyChanged -= OnMyPropertyChanged;
            // Lines in the stored list are disposed and that list emptied before both factories
            // are disposed.
            linesProperty.Value?.ForEach(line => line.Dispose());
            linesProperty.Value?.Clear();
            propertyFactory.Dispose();
            derivedpropertyFactory.Dispose();
        }
    }
}
