/*
 * Models a diagnostic tympanometry test on top of Tympanometry. Its settings and line list live as
 * change-tracked properties in one factory, and values derived from the diagnostic lines live in a
 * second factory. All three constructors funnel through CtorHelper, which creates the stored
 * properties from a value chooser, then the working line list, then the derived properties. Add,
 * Remove and RemoveLines keep the working list, the lines property and the line-derived values in
 * step. OnMyPropertyChanged refreshes the unit and labels when probe tone, baseline status or
 * admittance status change. Loading picks a chooser by stored version, and older versions are
 * patched in OnCompletion.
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
    public class DiagnosticTympanometry : Tympanometry, IDiagnosticTympanometry<DiagnosticLine>
    {
        /// <summary>
        /// Property names are taken from lambdas, so they follow renames. They serve as factory
        /// keys in CtorHelper and as the names compared in OnMyPropertyChanged.
        /// </summary>
        public static readonly string AutoSequencePropertyName = GetPropertyName(x => x.AutoSequence);
        public static readonly string StartPressurePropertyName = GetPropertyName(x => x.StartPressure);
        public static readonly string BaselineStatusPropertyName = GetPropertyName(x => x.BaselineStatus);
        public static readonly string OrigBaselineStatusPropertyName = GetPropertyName(x => x.OrigBaselineStatus);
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
        public static readonly string IsWideBandPropertyName = GetPropertyName(x => x.IsWideBandTympanometry);
        /// <summary>
        /// Written as the serializer name and passed to FrameworkException when a stored version is
        /// not recognised.
        /// </summary>
        public const string Moniker = "DiagnosticTest";
        /// <summary>
        /// Version written by Serialize. CreateValueChooser reads stored data of this exact version
        /// without migration.
        /// </summary>
        private const string VersionValue = "1.6";
        /// <summary>
        /// Holds the stored properties. Only this factory is serialized, compared in Equals,
        /// hashed, put into snapshots and reset after loading.
        /// </summary>
        private PropertyFactory<DiagnosticTympanometry> propertyFactory;
        /// <summary>
        /// Holds values computed from the lines or from other properties, plus
        /// IsWideBandTympanometry. Serialize, Equals and GetHashCode here ignore this factory.
        /// </summary>
        private PropertyFactory<DiagnosticTympanometry> derivedpropertyFactory;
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
        /// Working list edited by Add/Remove/RemoveLines. After each edit linesProperty receives a
        /// Clone() of it rather than this list object.
        /// </summary>
        private List<DiagnosticLine> lines;

        /// <summary>
        /// New test: the chooser is given no source object, so every stored property starts from
        /// whatever that chooser yields.
        /// </summary>
        public DiagnosticTympanometry()
        {
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(null));
        }

        public DiagnosticTympanometry(DiagnosticTympanometry other)
            : base(other)
        {
            // Stored properties are read from the other test through the chooser.
            CtorHelper(new DelegateValueChooser<IDiagnosticTympanometry<DiagnosticLine>>(other.VerifyMandatoryArgument("other")));
            OrigBaselineStatus = other.OrigBaselineStatus;
            // CtorHelper always creates the wide-band flag as false, whatever the chooser holds,
            // so a copy must set it afterwards.
            IsWideBandTympanometry = other.IsWideBandTympanometry;
        }

        public DiagnosticTympanometry(IObjectSource objectSource)
            : base(objectSource)
        {
            // May throw FrameworkException for an unrecognised version before any property exists.
            DeserializerValueChooser<DiagnosticTympanometry> initialValueChooserFromSerializer = CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource"));
            CtorHelper(initialValueChooserFromSerializer);
            // Runs after CtorHelper, so migration choosers can overwrite values the plain read
            // produced, such as the PositiveTail default.
            initialValueChooserFromSerializer.OnCompletion(this);
            // Data without an original baseline status takes the current baseline status.
            OrigBaselineStatus = OrigBaselineStatus ?? BaselineStatus;
            // Loading and migration set properties. Resetting last makes a freshly loaded test
            // report no pending changes in the stored factory.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Order matters: the derived properties need the lines and the admittance status, so they
        /// are created after the stored ones. The handler is attached only once every property
        /// field exists.
        /// </summary>
        private void CtorHelper(IValueChooser<IDiagnosticTympanometry<DiagnosticLine>> initialValueChooser)
        {
            // Each property created by either factory reports changes through
            // OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<DiagnosticTympanometry>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(AutoSequencePropertyName, out autoSequenceProperty, initialValueChooser.Choose(x => x.AutoSequence));
            propertyFactory.CreateProperty(StartPressurePropertyName, out startPresureProperty, initialValueChooser.Choose(x => x.StartPressure));
            propertyFactory.CreateProperty(BaselineStatusPropertyName, out baselineStatusProperty, initialValueChooser.Choose(x => x.BaselineStatus));
            propertyFactory.CreateProperty(OrigBaselineStatusPropertyName, out origBaselineStatusProperty, initialValueChooser.Choose(x => x.OrigBaselineStatus));
            propertyFactory.CreateProperty(BaselineConfigurationPropertyName, out baselineConfigurationProperty, initialValueChooser.Choose(x => x.BaselineConfiguration));
            // A missing baseline configuration becomes PositiveTail. The 1.0–1.5 migration
            // choosers then replace a missing value with Auto in OnCompletion.
            if (baselineConfigurationProperty.Value == null)
            {
                baselineConfigurationProperty.Value = BaselineConfiguration.PositiveTail;
            }
            propertyFactory.CreateProperty(GradientStatusPropertyName, out gradientStatusProperty, initialValueChooser.Choose(x => x.GradientStatus));
            propertyFactory.CreateProperty(EarCanalVolumeOrC1PropertyName, out earCanalVolumeOrC1Property, initialValueChooser.Choose(x => x.EarCanalVolumeOrC1));
            propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty, initialValueChooser.Choose(x => x.CursorXValue));
            propertyFactory.CreateProperty(LinesPropertyName, out linesProperty, initialValueChooser.Choose(x => x.Lines));

            List<DiagnosticLine> currentLines = linesProperty.Value;
            // A null stored list gives an empty working list, so the Find methods and Add never
            // see null here.
            lines = currentLines == null ? new List<DiagnosticLine>() : currentLines.Clone();

            derivedpropertyFactory = new PropertyFactory<DiagnosticTympanometry>(OnPropertyChangedEvent);

            // Line-derived values use the first line that carries a non-null value. With no lines
            // each of these is null.
            derivedpropertyFactory.CreateProperty(AdmittanceStatusPropertyName, out admittanceStatusProperty, FindAdmittanceStatus(lines));
            derivedpropertyFactory.CreateProperty(PressureRangePropertyName, out pressureRangeProperty, FindPressureRange(lines));
            // Reads admittanceStatusProperty, which must already be created on the line above.
            derivedpropertyFactory.CreateProperty(UnitPropertyName, out unitProperty, FindUnit(admittanceStatusProperty.Value, ProbeTone));
            // Computed once here. Afterwards it is recomputed only when BaselineStatus changes, or
            // set directly through its setter.
            derivedpropertyFactory.CreateProperty(EarCanalVolumeOrC1LabelPropertyName, out earCanalVolumeOrC1LabelProperty, GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus));
            derivedpropertyFactory.CreateProperty(AdmittanceStatusLabelPropertyName, out admittanceStatusLabelProperty, FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value));
            derivedpropertyFactory.CreateProperty(PressureRatePropertyName, out pressureRateProperty, FindPressureRate(lines));
            derivedpropertyFactory.CreateProperty(SweepDirectionPropertyName, out sweepDirectionProperty, FindSweepDirection(lines));
            // Always starts false. The copy constructor, the 1.5 migration and callers set it
            // afterwards.
            derivedpropertyFactory.CreateProperty(IsWideBandPropertyName, out isWideBandProperty, false);
            // Subscribing last means the handler never runs against a property field that has not
            // been assigned yet.
            MyPropertyChanged += OnMyPropertyChanged;
        }

        /// <summary>
        /// A diagnostic test never reports itself as empty.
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
        /// Exposes the property's list, not the working list. Callers change lines only through
        /// Add, Remove and RemoveLines.
        /// </summary>
        public IEnumerable<DiagnosticLine> Lines => linesProperty.Value;

        /// <summary>
        /// A value set here stays until the next Add, Remove or RemoveLines, which recompute it
        /// from the lines.
        /// </summary>
        public AdmittanceStatus AdmittanceStatus
        {
            get => admittanceStatusProperty.Value;
            set => admittanceStatusProperty.Value = value;
        }

        /// <summary>
        /// Read-only. Refreshed from the lines on every successful line change.
        /// </summary>
        public PressureRange PressureRange => pressureRangeProperty.Value;

        public Unit Unit => unitProperty.Value;

        /// <summary>
        /// A value set here is overwritten the next time BaselineStatus changes.
        /// </summary>
        public string EarCanalVolumeOrC1Label
        {
            get => earCanalVolumeOrC1LabelProperty.Value;
            set => earCanalVolumeOrC1LabelProperty.Value = value;
        }

        /// <summary>
        /// Recomputed when baseline status or admittance status change; see
        /// FindAdmittanceStatusLabel.
        /// </summary>
        public string AdmittanceStatusLabel => admittanceStatusLabelProperty.Value;

        public PressureRate PressureRate => pressureRateProperty.Value;

        public SweepDirection SweepDirection => sweepDirectionProperty.Value;

        /// <summary>
        /// Fills the resource phrase with the current probe tone.
        /// </summary>
        public override string TestDescription => string.Format(Resources.TestDescriptionPhrase, ProbeTone);

        /// <summary>
        /// When loading data that has no value, this falls back to BaselineStatus.
        /// </summary>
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
        /// The lambda returns object, so both value-type and reference-type properties can be named
        /// through one helper.
        /// </summary>
        private static string GetPropertyName(Expression<Func<DiagnosticTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Returns false and changes nothing when three lines are already held or an == match is
        /// present. For example, with two lines a new one is accepted, and a fourth call returns
        /// false. On success the line-derived values are recomputed from the whole list.
        /// </summary>
        public bool Add(DiagnosticLine diagnosticLine)
        {
            // == is reference equality unless DiagnosticLine overloads it, whereas Remove relies
            // on List.Remove's Equals.
            if (lines.Count >= 3 || lines.Find(x => (x == diagnosticLine)) != null)
            {
                return false;
            }
            lines.Add(diagnosticLine);
            // The property gets its own Clone() result, not the working list that later edits
            // change.
            linesProperty.Value = lines.Clone();
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);

            // Depends on both sweep direction and pressure rate of the same line, so it is
            // recomputed together with the rate.
            sweepDirectionProperty.Value = FindSweepDirection(lines);

            return true;
        }

        /// <summary>
        /// Clears without disposing the lines, unlike Dispose. Every line-derived value becomes
        /// null, because each Find method returns null for an empty list.
        /// </summary>
        public void RemoveLines()
        {
            lines.Clear();
            linesProperty.Value = lines.Clone();
            admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
            pressureRangeProperty.Value = FindPressureRange(lines);
            pressureRateProperty.Value = FindPressureRate(lines);
            sweepDirectionProperty.Value = FindSweepDirection(lines);
        }

        /// <summary>
        /// List.Remove drops only the first Equals match. When nothing matches, no property is
        /// touched and false is returned.
        /// </summary>
        public bool Remove(DiagnosticLine diagnosticLine)
        {
            bool retVal = lines.Remove(diagnosticLine);
            if (retVal)
            {
                linesProperty.Value = lines.Clone();
                admittanceStatusProperty.Value = FindAdmittanceStatus(lines);
                pressureRangeProperty.Value = FindPressureRange(lines);
                pressureRateProperty.Value = FindPressureRate(lines);
                sweepDirectionProperty.Value = FindSweepDirection(lines);
            }

            return retVal;
        }

        public override bool IsSameKind(IKind other)
        {
            // Both the runtime type and the base kind check must agree.
            return other is DiagnosticTympanometry &&
                   base.IsSameKind(other);
        }

        public override ITest Clone()
        {
            // Goes through the copy constructor, so the wide-band flag and original baseline
            // status are carried over.
            return new DiagnosticTympanometry(this);
        }

        public override void Serialize(ISerializer serializer)
        {
            // A null serializer means nothing is written, and no exception is thrown.
            if (serializer == null)
            {
                return;
            }
            base.Serialize(serializer);
            // Only the stored factory is written. Derived values, including the wide-band flag,
            // are not serialized here and are rebuilt or defaulted on load.
            propertyFactory.Serialize(serializer);
            // Name and version are set after the properties. CreateValueChooser later reads the
            // version to pick a migration.
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        /// <summary>
        /// Compares base state and stored properties only, so two tests differing just in derived
        /// values or the wide-band flag are equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var other = obj as DiagnosticTympanometry;
            return other != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            Type type = typeof(DiagnosticTympanometry);
            return $"{type.Name}: Entity Id = {EntityId}";
        }

        public override int GetHashCode()
        {
            // Uses the same parts as Equals, so equal tests hash alike.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        public override string CreateStateSnapshot()
        {
            // Appends the stored properties' text to the base snapshot, separated by a comma.
            return base.CreateStateSnapshot().CommaSeparate(propertyFactory.ToString());
        }

        /// <summary>
        /// Keeps derived values in step with their inputs. Probe tone or admittance status refresh
        /// the unit, baseline status refreshes the ear-canal label, and baseline or admittance
        /// status refresh the admittance label.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (ProbeTonePropertyName == propertyName || AdmittanceStatusPropertyName == propertyName)
            {
                unitProperty.Value = FindUnit(admittanceStatusProperty.Value, ProbeTone);
            }

            if (BaselineStatusPropertyName == propertyName)
            {
                earCanalVolumeOrC1LabelProperty.Value = GetEarCanalVolumeOrC1Label(OriginatingDevice, ProbeTone, BaselineStatus, AdmittanceStatus);
            }
            if (BaselineStatusPropertyName == propertyName || AdmittanceStatusPropertyName == propertyName)
            {
                admittanceStatusLabelProperty.Value = FindAdmittanceStatusLabel(baselineStatusProperty.Value, admittanceStatusProperty.Value);
            }
        }

        /// <summary>
        /// For status Y the status text gets "tm" when baseline is On and "a" otherwise. Any other
        /// status yields its own text, and null yields an empty string.
        /// </summary>
        private static string FindAdmittanceStatusLabel(OnOff baselineStatus, AdmittanceStatus admittanceStatus)
        {
            if (Equals(Domain.Model.AdmittanceStatus.Y, admittanceStatus))
            {
                return string.Format(Equals(OnOff.On, baselineStatus) ? "{0}tm" : "{0}a", admittanceStatus);
            }
            return admittanceStatus?.ToString() ?? string.Empty;
        }

        private static Unit FindUnit(AdmittanceStatus admittanceStatus, ProbeTone probeTone)
        {
            // Ml only when the probe tone is 226 Hz and the status is Y. Any other pair, including
            // nulls, gives Mmho, since static Equals accepts nulls.
            return Equals(Domain.Model.ProbeTone.Hz226, probeTone) && Equals(Domain.Model.AdmittanceStatus.Y, admittanceStatus) ? Unit.Ml : Unit.Mmho;
        }

        /// <summary>
        /// The first line with a non-null admittance status decides. Null input, an empty list or
        /// no such line gives null.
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
            if (diagnosticLines == null)
            {
                return null;
            }

            // Same first-non-null rule as the other Find methods, written as a LINQ query.
            return diagnosticLines.Where(diagnosticLine => diagnosticLine.PressureRate != null).Select(diagnosticLine => diagnosticLine.PressureRate).FirstOrDefault();
        }

        /// <summary>
        /// Only the first line with a sweep direction is looked at. If that line's pressure rate is
        /// Manual the result is null even when a later line has a direction. For example, lines
        /// [Manual+Up, Auto+Down] give null.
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
                    return Equals(diagnosticLine.PressureRate, Domain.Model.PressureRate.Manual) ? null : diagnosticLine.SweepDirection;
                }
            }
            return null;
        }

        /// <summary>
        /// finds the first PressureRange in a list of DiagnosticLines with a valid PressureRange or returns null
        /// </summary>
        /// <param name="diagnosticLines">this list of DiagnosticLine's will be searched for the first valid PressureRange</param>
        /// <returns>The first PressureRange found with a value or if no PressureRange with a value, return null</returns>
        private static PressureRange FindPressureRange(IEnumerable<DiagnosticLine> diagnosticLines)
        {
            if (diagnosticLines == null)
            {
                return null;
            }
            // The first DiagnosticLine can have a null value, but if it doesn't, then the DiagnosticTympanometry should be set with it
            foreach (var diagnosticLine in diagnosticLines)
            {
                if (diagnosticLine.PressureRange != null)
                {
                    return diagnosticLine.PressureRange;
                }
            }

            return null;
        }

        /// <summary>
        /// Reads the stored version. An exact match to 1.6 reads directly, and 1.0 through 1.5 get
        /// a migrating chooser. Any other text throws FrameworkException with the newer-data
        /// phrase, for example "1.7".
        /// </summary>
        private static DeserializerValueChooser<DiagnosticTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            string objectSourceVersion;
            objectSource.Choose(nameof(Version), out objectSourceVersion);

            if (objectSourceVersion == VersionValue)
            {
                return new DeserializerValueChooser<DiagnosticTympanometry>(objectSource);
            }
            // Data with no version is handed to the 1.0 chooser.
            if ((objectSourceVersion == null) || (Version10ToVersion15.OldVersionValue == objectSourceVersion))
            {
                return new Version10ToVersion15(objectSource);
            }
            if (Version11ToVersion15.OldVersionValue == objectSourceVersion)
            {
                return new Version11ToVersion15(objectSource);
            }
            if (Version12ToVersion15.OldVersionValue == objectSourceVersion)
            {
                return new Version12ToVersion15(objectSource);
            }
            if (Version13ToVersion15.OldVersionValue == objectSourceVersion)
            {
                return new Version13ToVersion15(objectSource);
            }
            if (Version14ToVersion15.OldVersionValue == objectSourceVersion)
            {
                return new Version14ToVersion15(objectSource);
            }
            if (Version15ToVersion16.OldVersionValue == objectSourceVersion)
            {
                return new Version15ToVersion16(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public override void Dispose()
        {
            // Unsubscribed first so the handler does not run while the properties are torn down.
            MyPropertyChanged -= OnMyPropertyChanged;

            // Disposes and clears the lines held by the lines property, then both factories.
            linesProperty.Value?.ForEach(line => line.Dispose());
            linesProperty.Value?.Clear();
            propertyFactory.Dispose();
            derivedpropertyFactory.Dispose();
        }

        /// <summary>
        /// Migrates 1.0 data. The constructor checks the version again, and OnCompletion restores
        /// the Y axis scale and defaults a missing baseline configuration.
        /// </summary>
        private class Version10ToVersion15 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.0";

            public Version10ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                // Stores the source in the inherited field so OnCompletion can read extra values
                // from it later.
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                // Guards against being built for data of another version. Such data throws
                // FrameworkException.
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                // Versions 1.0–1.2 keep the Y axis scale under its own name, and it is applied
                // through SetYAxisScaleRange.
                objectSource.Choose(nameof(YAxisScale), out YAxisScale axisScale);
                tympanometry.SetYAxisScaleRange(axisScale);
                // Each migration step is followed by a reset, so migrated values are not reported
                // as user changes.
                tympanometry.ResetIsChanged();

                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                // Older data without a configuration gets Auto, replacing the PositiveTail default
                // set in CtorHelper.
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                tympanometry.ResetIsChanged();
            }
        }

        /// <summary>
        /// Same migration as for 1.0, applied to 1.1 data.
        /// </summary>
        private class Version11ToVersion15 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.1";

            public Version11ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                objectSource.Choose(nameof(YAxisScale), out YAxisScale axisScale);
                tympanometry.SetYAxisScaleRange(axisScale);
                tympanometry.ResetIsChanged();

                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                tympanometry.ResetIsChanged();
            }
        }

        /// <summary>
        /// Same migration as for 1.0, applied to 1.2 data.
        /// </summary>
        private class Version12ToVersion15 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.2";

            public Version12ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                objectSource.Choose(nameof(YAxisScale), out YAxisScale axisScale);
                tympanometry.SetYAxisScaleRange(axisScale);
                tympanometry.ResetIsChanged();

                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                tympanometry.ResetIsChanged();
            }
        }

        /// <summary>
        /// Migrates 1.3 data. Only the baseline configuration default is applied, with no Y axis
        /// scale step.
        /// </summary>
        private class Version13ToVersion15 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.3";

            public Version13ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                tympanometry.ResetIsChanged();
            }
        }

        /// <summary>
        /// Migrates 1.4 data with the same baseline configuration step as 1.3.
        /// </summary>
        private class Version14ToVersion15 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.4";

            public Version14ToVersion15(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                tympanometry.ResetIsChanged();
            }
        }

        /// <summary>
        /// Migrates 1.5 data. It also sets the wide-band flag explicitly and resets the change
        /// state.
        /// </summary>
        private class Version15ToVersion16 : DeserializerValueChooser<DiagnosticTympanometry>
        {
            public const string OldVersionValue = "1.5";

            public Version15ToVersion16(IObjectSource objectSource)
                : base(objectSource)
            {
                this.objectSource = objectSource.VerifyMandatoryArgument("objectSource");
                if (OldVersionValue != SerializableUtil.ReadVersion(objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(DiagnosticTympanometry tympanometry)
            {
                objectSource.Choose(nameof(BaselineConfiguration), out BaselineConfiguration baselineConfiguration);
                tympanometry.BaselineConfiguration = baselineConfiguration ?? Domain.Model.BaselineConfiguration.Auto;
                // Wide-band tests are marked as not wide band; this matches the false default
                // created in CtorHelper.
                tympanometry.IsWideBandTympanometry = false;
                tympanometry.ResetIsChanged();
            }
        }
    }
}
