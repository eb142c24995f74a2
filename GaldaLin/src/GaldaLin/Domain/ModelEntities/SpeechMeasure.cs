using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities {
    /// <summary>
    /// Represents a group of <see cref="SpeechPoint"/> objects,
    /// for use with
    /// <see cref="SpeechTest"/>.
    /// </summary>
    [SuppressMessage("ReSharper", "UnusedMemberInSuper.Global")]
    public class SpeechMeasure : NotifyPropertyChanged,
        ISpeechMeasure<SpeechPoint>, IChanged, ISerializable, IKind, IEmpty, IDisposable {

        #region Properties

        /// <summary>
        /// This is used to uniquely identify our serializable object type.
        /// </summary>
        public const string Moniker = "SpeechMeasure";

        /// <summary>
        /// This is used to serialize and monitor version compatibility.
        /// </summary>
        private const string VersionValue = "1.1";

        /// <summary>
        /// Note that <see cref="ConductionType"/> CAN'T be <see langword="null"/>.
        /// </summary>
        private static readonly IConstraint<ConductionType> ConductionTypeConstraint =
            new NotNullConstraint<ConductionType>();

        /// <summary>
        /// Backing store for the Assist property.
        /// </summary>
        private Property<Assist> assistProperty;

        /// <summary>
        /// Backing store for the ConductionType property.
        /// </summary>
        private Property<ConductionType> conductionTypeProperty;

        /// <summary>
        /// Backing store for the Ear property.
        /// </summary>
        private Property<Ear> earProperty;

        /// <summary>
        /// Backing store for the IsBinaural property.
        /// </summary>
        private Property<bool> isBinauralProperty;

        /// <summary>
        /// This is the definition of what goes in this class.
        /// </summary>
        private readonly List<IModelProperty> kindProperties = new List<IModelProperty>();

        /// <summary>
        /// Backing store for the MaskingSignal property.
        /// </summary>
        private Property<Stimulus> maskingSignalProperty;

        /// <summary>
        /// Backing store for the MaximumIntensityLevel property.
        /// </summary>
        private Property<Percent> maximumIntensityLevelProperty;

        /// <summary>
        /// Backing store for the MinimumIntensityLevel property.
        /// </summary>
        private Property<Percent> minimumIntensityLevelProperty;

        /// <summary>
        /// Backing store for the property.
        /// </summary>
        private PropertyFactory<SpeechMeasure> propertyFactory;

        /// <summary>
        /// Backing store for the RolloverIndex property.
        /// </summary>
        private Property<Percent> rolloverIndexProperty;

        /// <summary>
        /// Backing store for the Signal property.
        /// </summary>
        private Property<Stimulus> signalProperty;

        /// <summary>
        /// Backing store for the SpeechMaterial property.
        /// </summary>
        private Property<SpeechMaterial> speechMaterialTypeProperty;

        /// <summary>
        /// Backing store for the Measurement property.
        /// </summary>
        private Property<SpeechMeasurement> speechMeasurementProperty;

        /// <summary>
        /// Backing store for the SpeechPoints property.
        /// </summary>
        private Property<List<SpeechPoint>> speechPointsProperty;

        /// <summary>
        /// Backing store for the SubMeasurement property.
        /// </summary>
        private Property<SpeechSubMeasurement> speechSubMeasurementProperty;

        /// <summary>
        /// Backing store for the ForceChoiceSyllabicMaterialType property.
        /// </summary>
        private Property<Syllabic> syllabicMaterialTypeProperty;

        /// <summary>
        /// Backing store for the Transducer property.
        /// </summary>
        private Property<string> transducerProperty;

        /// <summary>
        /// The name of the <see cref="Assist"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string AssistPropertyName =
            GetPropertyName(x => x.Assist);

        /// <summary>
        /// The name of the <see cref="ConductionType"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string ConductionTypePropertyName =
            GetPropertyName(x => x.ConductionType);

        /// <summary>
        /// The name of the <see cref="Ear"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string EarPropertyName =
            GetPropertyName(x => x.Ear);

        /// <summary>
        /// The name of the <see cref="IsBinaural"/> property.
        /// </summary>
        public static readonly string IsBinauralPropertyName =
            GetPropertyName(x => x.IsBinaural);

        /// <summary>
        /// The name of the <see cref="MaximumIntensityLevel"/> property.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Reviewed. Suppression is OK here.")]
        public static readonly string MaximumIntensityLevelPropertyName =
            GetPropertyName(x => x.MaximumIntensityLevel);

        /// <summary>
        /// The name of the <see cref="MaskingSignal"/> property.
        /// </summary>
        [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Reviewed. Suppression is OK here." )]
        public static readonly string MaskingSignalPropertyName =
            GetPropertyName(x => x.MaskingSignal);

        /// <summary>
        /// The name of the <see cref="MinimumIntensityLevel"/> property.
        /// </summary>
        [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Reviewed. Suppression is OK here." )]
        public static readonly string MinimumIntensityLevelPropertyName =
            GetPropertyName(x => x.MinimumIntensityLevel);

        /// <summary>
        /// The name of the <see cref="RolloverIndex"/> property.
        /// </summary>
        [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Reviewed. Suppression is OK here." )]
        public static readonly string RolloverIndexPropertyName =
            GetPropertyName(x => x.RolloverIndex);

        /// <summary>
        /// The name of the <see cref="Signal"/> property.
        /// </summary>
        public static readonly string SignalPropertyName =
            GetPropertyName(x => x.Signal);

        /// <summary>
        /// The name of the <see cref="SpeechMaterialType"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string SpeechMaterialTypePropertyName =
            GetPropertyName(x => x.SpeechMaterialType);

        /// <summary>
        /// The name of the <see cref="SpeechMeasurement"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string SpeechMeasurementPropertyName =
            GetPropertyName(x => x.SpeechMeasurement);

        /// <summary>
        /// The name of the <see cref="SpeechPoints"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string SpeechPointsPropertyName =
            GetPropertyName(x => x.SpeechPoints);

        /// <summary>
        /// The name of the <see cref="SpeechSubMeasurement"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string SpeechSubMeasurementPropertyName =
            GetPropertyName(x => x.SpeechSubMeasurement);

        /// <summary>
        /// The name of the <see cref="SyllabicMaterialType"/> property.
        /// </summary>
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore", Justification = "Reviewed. Suppression is OK here.")]
        [SuppressMessage( "StyleCop.CSharp.NamingRules", "SA1310:FieldNamesMustNotContainUnderscore",
            Justification = "Reviewed. Suppression is OK here." )]
        public static readonly string SyllabicMaterialTypePropertyName =
            GetPropertyName(x => x.SyllabicMaterialType);

        /// <summary>
        /// The name of the <see cref="Transducer"/> property.
        /// </summary>
        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public static readonly string TransducerPropertyName =
            GetPropertyName(x => x.Transducer);

        #endregion

        #region ISpeechMeasure<SpeechPoint> Members

        /// <summary>
        /// Gets the assist.
        /// </summary>
        /// <value>The assist.</value>
        public Assist Assist {
            get => assistProperty.Value;
            set => assistProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the conduction type.
        /// </summary>
        /// <value>The conduction type.</value>
        public ConductionType ConductionType {
            get => conductionTypeProperty.Value;
            set => conductionTypeProperty.Value = value;
        }

        /// <summary>
        /// Gets or sets the ear.
        /// </summary>
        /// <value>The ear.</value>
        public Ear Ear {
            get => earProperty.Value;
            set => earProperty.Value = value;
        }

        /// <summary>
        /// Gets a value indicating whether this instance is binaural.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is binaural; otherwise, <c>false</c>.
        /// </value>
        public bool IsBinaural {
            get => isBinauralProperty.Value;
            set => isBinauralProperty.Value = value;
        }

        /// <summary>
        /// Gets the masking signal.
        /// </summary>
        /// <value>The masking signal.</value>
        public Stimulus MaskingSignal {
            get => maskingSignalProperty.Value;
            set => maskingSignalProperty.Value = value;
        }

        /// <summary>
        /// Gets the maximum intensity level.
        /// </summary>
        /// <value>The maximum intensity level.</value>
        public Percent MaximumIntensityLevel {
            get => maximumIntensityLevelProperty.Value;
            set => maximumIntensityLevelProperty.Value = value;
        }

        /// <summary>
        /// Gets the minimum intensity level.
        /// </summary>
        /// <value>The minimum intensity level.</value>
        public Percent MinimumIntensityLevel {
            get => minimumIntensityLevelProperty.Value;
            set => minimumIntensityLevelProperty.Value = value;
        }

        /// <summary>
        /// Gets the rollover index.
        /// </summary>
        /// <value>The rollover index.</value>
        public Percent RolloverIndex {
            get => rolloverIndexProperty.Value;
            set => rolloverIndexProperty.Value = value;
        }

        /// <summary>
        /// Gets the test signal.
        /// </summary>
        /// <value>The test signal.</value>
        public Stimulus Signal {
            get => signalProperty.Value;
            set => signalProperty.Value = value;
        }

        /// <summary>
        /// Gets the type of the speechMaterial.
        /// </summary>
        /// <value>The type of the speechMaterial.</value>
        public SpeechMaterial SpeechMaterialType {
            get => speechMaterialTypeProperty.Value;
            set => speechMaterialTypeProperty.Value = value;
        }

        /// <summary>
        /// Gets the speechMeasurement.
        /// </summary>
        /// <value>The speechMeasurement.</value>
        public SpeechMeasurement SpeechMeasurement {
            get => speechMeasurementProperty.Value;
            set => speechMeasurementProperty.Value = value;
        }

        /// <summary>
        /// Gets the speechPoints.
        /// </summary>
        /// <value>The speechPoints.</value>
        [SuppressMessage("ReSharper", "ParameterHidesMember", Justification = "This is typical here")]
        public IEnumerable<SpeechPoint> SpeechPoints => speechPointsProperty.Value;

        /// <summary>
        /// Gets the subMeasurement.
        /// </summary>
        /// <value>The subMeasurement.</value>
        public SpeechSubMeasurement SpeechSubMeasurement {
            get => speechSubMeasurementProperty.Value;
            set => speechSubMeasurementProperty.Value = value;
        }

        /// <summary>
        /// Gets the type of the syllabic material.
        /// </summary>
        /// <value>The type of the syllabic material.</value>
        public Syllabic SyllabicMaterialType {
            get => syllabicMaterialTypeProperty.Value;
            set => syllabicMaterialTypeProperty.Value = value;
        }

        /// <summary>
        /// Gets the transducer.
        /// </summary>
        /// <value>The transducer.</value>
        public string Transducer {
            get => transducerProperty.Value;
            set => transducerProperty.Value = value;
        }

        /// <summary>
        /// Adds the speech point to our collection.
        /// </summary>
        /// <param name="speechPoint">The speech point.</param>
        [SuppressMessage("ReSharper", "ParameterHidesMember",
            Justification = "The association from setter to here is easily discernible.")]
        public void Add(SpeechPoint speechPoint) {
            // A null point is ignored rather than rejected.
            if (speechPoint == null) {
                return;
            }

            // The single point is wrapped in a list so that replacement and change notification
            // follow the one path in the collection overload.
            var targetSpeechPoints = new List<SpeechPoint> { speechPoint };
            Add(targetSpeechPoints);
        }

        /// <summary>
        /// Adds the speech points to our collection.
        /// </summary>
        /// <param name="speechPoints">The speech points.</param>
        [SuppressMessage("ReSharper", "ParameterHidesMember",
            Justification = "The association from setter to here is easily discernible.")]
        public void Add(IEnumerable<SpeechPoint> speechPoints) {
            // A null sequence is ignored, and any null items inside the sequence are skipped one
            // by one below.
            if (speechPoints == null) {
                return;
            }

            var changed = false;

            // Works on a copy so the existing list is never mutated in place. Assigning a new list
            // reference to the property below is what lets the property factory see a change and
            // raise its notification.
            var newList = ObjectUtil.Clone(speechPointsProperty.Value);

            foreach (var speechPoint in speechPoints) {

                if (speechPoint == null) {
                    continue;
                }

                var targetSpeechPoint = speechPoint;
                // Lookup goes by value equality, so a point that equals an existing one replaces
                // it rather than sitting beside it. For example, with [A] held and B.Equals(A),
                // adding B leaves [B], with B moved to the end.
                var oldSpeechPoint = newList.Find(sp => sp.Equals(targetSpeechPoint));

                // The very same instance is already held, so there is nothing to replace and this
                // item does not count as a change. When no equal point exists, oldSpeechPoint is
                // null; the null case cannot match here because null items were skipped above.
                if (ReferenceEquals(oldSpeechPoint, speechPoint)) {
                    continue;
                }

                // When no equal point was found, oldSpeechPoint is null and this Remove simply
                // returns false, so the point is appended as new.
                newList.Remove(oldSpeechPoint);
                newList.Add(speechPoint);
                changed = true;
            }

            // The property is assigned only when something was actually added or replaced. An
            // empty input, or input made up only of nulls and already held instances, raises no
            // change notification.
            if (changed) {
                speechPointsProperty.Value = newList;
            }
        }

        /// <summary>
        /// Removes all specified speechPoints from our collection.
        /// </summary>
        /// <param name="speechPoint">The speechPoint.</param>
        public bool Remove(SpeechPoint speechPoint) {

            // Null is never held in the list, so removing null reports false without touching the
            // list.
            if (speechPoint == null) {
                return false;
            }

            // we're using equality semantics, but we want to ensure we
            // don't get a "false positive."

            if (!speechPointsProperty.Value.Contains(speechPoint, new ReferenceComparer<SpeechPoint>())) {
                return false;
            }

            // The copy keeps the current list untouched and gives the property a new reference,
            // which is what triggers change tracking.
            var newList = ObjectUtil.Clone(speechPointsProperty.Value);

            var success = newList.Remove(speechPoint);

            // This is reached only when the reference check above passed. Remove then takes out
            // the first element that Equals the argument, which may be an equal point that appears
            // earlier than the instance itself.
            if (!success) {
                return false;
            }

            speechPointsProperty.Value = newList;
            return true;
        }

        /// <summary>
        /// Removes all speech points.
        /// </summary>
        public void RemoveAllSpeechPoints() {
            // A new empty list is always assigned, even when the list is already empty. The
            // removed points are not disposed here, whereas Dispose does dispose them.
            speechPointsProperty.Value = new List<SpeechPoint>();
        }

        #endregion

        #region IChanged Members

        /// <summary>
        /// Determines whether this instance is changed.
        /// </summary>
        /// <returns>true if the object is changed, false otherwise.</returns>
        public bool IsChanged() {
            // Reports whether any property created in CtorHelper has changed since the last reset.
            // Because Add and Remove assign new lists, changes to the points count as well.
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Determines whether the specified property name is changed.
        /// </summary>
        /// <param name="propertyName">The property name to check.</param>
        /// <returns>true if the property is changed, false otherwise.</returns>
        public bool IsChanged(string propertyName) {
            return propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the is changed property.
        /// </summary>
        public void ResetIsChanged() {
            // Clears the change state of all properties at once.
            propertyFactory.ResetIsChanged();
        }

        #endregion

        #region IKind Members

        /// <summary>
        /// We're empty if our speechPoints collection is empty.
        /// </summary>
        /// <value><see langword="true"/> if this instance is empty; otherwise, <see langword="false"/>.</value>
        public bool IsEmpty => speechPointsProperty.Value.Count() <= 0;

        /// <summary>
        /// Determines whether this instance is the same kind as another instance.
        /// </summary>
        /// <param name="other">The other instance.</param>
        /// <returns>
        /// <see langword="true"/> if the specified other instance is the same kind; otherwise, <see langword="false"/>.
        /// </returns>
        /// <remarks>This does a deep comparison of the property definition.</remarks>
        /// <seealso cref="IKind.IsSameKind"/>
        public bool IsSameKind(IKind other) {
            var that = other as SpeechMeasure;
            // Only the six properties collected in CtorHelper take part: ear, assist, measurement,
            // sub-measurement, signal and masking signal. Points, intensity levels, conduction
            // type, materials and transducer may differ between two measurements of the same kind.
            // Any object that is not a SpeechMeasure, including null, is never the same kind.
            return that != null && kindProperties.SequenceEqual(that.kindProperties);
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// This one is essential for the <c>ICloneable</c> interface.
        /// </summary>
        /// <returns>a deep copy of this.</returns>
        public SpeechMeasure Clone() {
            // The copy is built through the copy constructor, so it is initialised from this
            // instance's current property values.
            return new SpeechMeasure(this);
        }

        #endregion

        #region ISerializable Members

        /// <summary>
        /// Serializes the members of the specified <paramref name="serializer" /> in order to persist
        /// this instance.
        /// </summary>
        /// <param name="serializer">The serializer instance to load.</param>
        public void Serialize(ISerializer serializer) {

            if (serializer == null) {
                return;
            }

            // The properties are written first, and only then are the moniker and the version set
            // on the same serializer. A null serializer is silently ignored and writes nothing.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            serializer.WriteVersion(VersionValue);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases all resources used by this instance.
        /// </summary>
        public void Dispose() {

            // The factory is released first, then the kind list is emptied, so IsSameKind on a
            // disposed instance compares an empty list.
            propertyFactory.Dispose();

            kindProperties.Clear();

            // clear us out

            speechPointsProperty.Value?
                .ForEach(p => p.Dispose());

            // The points are disposed before the list is cleared, and this instance owns the
            // points it holds. A point that is shared with a copy of this measurement is disposed
            // for that copy too.
            speechPointsProperty.Value?.Clear();
        }

        #endregion

        #region Object overrides

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="obj">An object to compare with this object.</param>
        /// <returns>
        /// true if the current object is equal to the <paramref name="obj" /> parameter; otherwise, false.
        /// </returns>
        public override bool Equals(object obj) {

            if (ReferenceEquals(this,obj)) {
                return true;
            }

            var other = obj as SpeechMeasure;
            // Both the base equality and the property factory must agree. Reference identity
            // short-circuits before either is consulted.
            return other != null && base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        /// <summary>
        /// Returns a <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
        /// </summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current <see cref="T:System.Object" />.
        /// </returns>
        public override string ToString() {
            // The output lists the base text followed by the property factory's own text,
            // separated by a comma.
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }

        /// <summary>
        /// Serves as a hash function for a particular type.
        /// </summary>
        /// <returns>A hash code for the current <see cref="T:System.Object" />.</returns>
        public override int GetHashCode() {
            // This combines the same two parts that Equals compares, so that equal instances hash
            // alike.
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                propertyFactory.GetHashCode());
        }

        #endregion

        #region non-binding methods

        /// <summary>
        /// Gets the name of the property.
        /// </summary>
        /// <param name="propertyExpression">The property expression.</param>
        /// <returns><see cref="string"/>.</returns>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<SpeechMeasure, object>> propertyExpression) {
            // The name is derived from the lambda, so renaming a property keeps its name string in
            // step. The static name fields above must be initialised before CtorHelper uses them,
            // which holds because static initialisers run before any constructor.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechMeasure" /> class.
        /// </summary>
        public SpeechMeasure() {

            // The helper supplies the defaults: every property takes its type's default value
            // except ConductionType, which must not be null under ConductionTypeConstraint.
            var initialValueChooser = new DelegateValueChooser<ISpeechMeasure<SpeechPoint>>(new InitializerHelper {
                ConductionType = ConductionType.Air
            });

            CtorHelper(initialValueChooser);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechMeasure" /> class.
        /// </summary>
        /// <param name="other">The other.</param>
        public SpeechMeasure(SpeechMeasure other) {

            // Copies take every initial value from the given measurement through the same
            // CtorHelper path, so a copy gets its own property factory and its own kind list.
            var initialValueChooser = new DelegateValueChooser<SpeechMeasure>(
                other.VerifyMandatoryArgument("other"));

            CtorHelper(initialValueChooser);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechMeasure" /> class.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        public SpeechMeasure(IObjectSource objectSource) {
            // The version is read and checked before any property is created, so data with a
            // mismatched version produces no partially built instance.
            CtorHelper(CreateValueChooser(objectSource.VerifyMandatoryArgument("objectSource")));
        }

        /// <summary>
        /// Common constructor helper.
        /// </summary>
        /// <param name="initialValueChooser">The initial value chooser.</param>
        private void CtorHelper(IValueChooser<ISpeechMeasure<SpeechPoint>> initialValueChooser) {

            // This preps the underlying property factory mechanism.
            // The callback handed to the factory is the one that this
            // class inherits; it's then called when changes are made
            // to this instance.

            // Each of the properties below will now call on the property
            // factory, create the class member, and add itself to the
            // property factory.  We can use the instance directly as needed.

            propertyFactory = new PropertyFactory<SpeechMeasure>(base.OnPropertyChangedEvent);

            // Each call assigns the out field and registers that field with the factory. Every
            // property must therefore be created before anything reads it, including the
            // kindProperties list at the end of this method.
            propertyFactory.CreateProperty(
                EarPropertyName,
                out earProperty,
                initialValueChooser.Choose(x => x.Ear));

            propertyFactory.CreateProperty(
                AssistPropertyName,
                out assistProperty,
                initialValueChooser.Choose(x => x.Assist));

            propertyFactory.CreateProperty(
                SpeechMeasurementPropertyName,
                out speechMeasurementProperty,
                initialValueChooser.Choose(x => x.SpeechMeasurement));

            propertyFactory.CreateProperty(
                SpeechSubMeasurementPropertyName,
                out speechSubMeasurementProperty,
                initialValueChooser.Choose(x => x.SpeechSubMeasurement));

            // This takes the initial list from the value chooser. For the copy constructor,
            // whether this list is shared with the source depends on the chooser and the property,
            // but Add and Remove never mutate it in place; they always assign a clone.
            propertyFactory.CreateProperty(
                SpeechPointsPropertyName,
                out speechPointsProperty,
                initialValueChooser.Choose(x => x.SpeechPoints));

            propertyFactory.CreateProperty(
                SignalPropertyName,
                out signalProperty,
                initialValueChooser.Choose(x => x.Signal));

            propertyFactory.CreateProperty(
                MaskingSignalPropertyName,
                out maskingSignalProperty,
                initialValueChooser.Choose(x => x.MaskingSignal));

            propertyFactory.CreateProperty(
                IsBinauralPropertyName,
                out isBinauralProperty,
                initialValueChooser.Choose(x => x.IsBinaural));

            // Conduction type is the only property given a constraint, which rejects null. This is
            // why the default constructor supplies Air instead of leaving it unset.
            propertyFactory.CreateProperty(
                ConductionTypePropertyName,
                out conductionTypeProperty,
                ConductionTypeConstraint,
                initialValueChooser.Choose(x => x.ConductionType));

            propertyFactory.CreateProperty(
                RolloverIndexPropertyName,
                out rolloverIndexProperty,
                initialValueChooser.Choose(x => x.RolloverIndex));

            propertyFactory.CreateProperty(
                MaximumIntensityLevelPropertyName,
                out maximumIntensityLevelProperty,
                initialValueChooser.Choose(x => x.MaximumIntensityLevel));

            propertyFactory.CreateProperty(
                MinimumIntensityLevelPropertyName,
                out minimumIntensityLevelProperty,
                initialValueChooser.Choose(x => x.MinimumIntensityLevel));

            propertyFactory.CreateProperty(
                SyllabicMaterialTypePropertyName,
                out syllabicMaterialTypeProperty,
                initialValueChooser.Choose(x => x.SyllabicMaterialType));

            propertyFactory.CreateProperty(
                SpeechMaterialTypePropertyName,
                out speechMaterialTypeProperty,
                initialValueChooser.Choose(x => x.SpeechMaterialType));

            propertyFactory.CreateProperty(
                TransducerPropertyName,
                out transducerProperty,
                initialValueChooser.Choose(x => x.Transducer));

            // let's store the ones we want to be part of the strict definition;
            // only kind-property uniqueness, not specific value uniqueness, is
            // required.

            kindProperties.Add(earProperty);
            // The order of these additions matters because SequenceEqual compares the lists
            // position by position. These six properties must be added in the same order in every
            // instance.
            kindProperties.Add(assistProperty);
            kindProperties.Add(speechMeasurementProperty);
            kindProperties.Add(speechSubMeasurementProperty);
            kindProperties.Add(signalProperty);
            kindProperties.Add(maskingSignalProperty);
        }

        /// <summary>
        /// This is to create the proper value chooser depending on the various
        /// constructors.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        /// <returns>IValueChooser&lt;SpeechMeasure&gt;.</returns>
        /// <exception cref="FrameworkException">When we are reading newer
        /// data than is expected.</exception>
        private static DeserializerValueChooser<ISpeechMeasure<SpeechPoint>> CreateValueChooser(IObjectSource objectSource) {

            // Only an exact match with the version string written by Serialize is accepted. Any
            // other value, older or newer, falls through to the exception below, so raising
            // VersionValue makes every previously saved measurement unreadable here unless a
            // branch for the old value is added.
            if (objectSource.ReadVersion() == VersionValue) {
                return new DeserializerValueChooser<ISpeechMeasure<SpeechPoint>>(objectSource);
            }

            // Reached for any version string that differs from VersionValue, not only for newer
            // data, even though the message phrase speaks of newer data.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Resources.SpeechMeasurementPhrase);
        }

        /// <summary>
        /// Helper class to initialize the dependant object before
        /// this parent is actually constructed.
        /// </summary>
        /// <remarks>We need this solution because the delegates handed to the
        /// property value chooser could otherwise reference a non-constructed
        /// object state.</remarks>
        private class InitializerHelper : ISpeechMeasure<SpeechPoint> {

            #region ISpeechMeasure<SpeechPoint> Members

            /// <summary>
            /// Gets the ear.
            /// </summary>
            /// <value>The ear.</value>
            public Ear Ear { get; private set; }

            /// <summary>
            /// Gets the assist.
            /// </summary>
            /// <value>The assist.</value>
            public Assist Assist { get; private set; }

            /// <summary>
            /// Gets the speechMeasurement.
            /// </summary>
            /// <value>The speechMeasurement.</value>
            public SpeechMeasurement SpeechMeasurement { get; private set; }

            /// <summary>
            /// Gets the subMeasurement.
            /// </summary>
            /// <value>The subMeasurement.</value>
            public SpeechSubMeasurement SpeechSubMeasurement { get; private set; }

            /// <summary>
            /// Gets the test signal.
            /// </summary>
            /// <value>The test signal.</value>
            public Stimulus Signal { get; private set; }

            /// <summary>
            /// Gets the masking signal.
            /// </summary>
            /// <value>The masking signal.</value>
            public Stimulus MaskingSignal { get; private set; }

            /// <summary>
            /// Gets a value indicating whether this instance is binaural.
            /// </summary>
            /// <value>
            /// <see langword="true" /> if this instance is binaural;
            /// otherwise, <see langword="false" />.
            /// </value>
            public bool IsBinaural { get; private set; }

            /// <summary>
            /// Gets or sets the conduction type.
            /// </summary>
            /// <value>The conduction type.</value>
            public ConductionType ConductionType { get; internal set; }

            /// <summary>
            /// Gets the speechPoints.
            /// </summary>
            /// <value>The speechPoints.</value>
            public IEnumerable<SpeechPoint> SpeechPoints { get; private set; }

            /// <summary>
            /// Gets the rollover index.
            /// </summary>
            /// <value>The rollover index.</value>
            public Percent RolloverIndex { get; private set; }

            /// <summary>
            /// Gets the maximum intensity level.
            /// </summary>
            /// <value>The maximum intensity level.</value>
            public Percent MaximumIntensityLevel { get; private set; }

            /// <summary>
            /// Gets the minimum intensity level.
            /// </summary>
            /// <value>The minimum intensity level.</value>
            public Percent MinimumIntensityLevel { get; private set; }

            /// <summary>
            /// Gets the type of the syllabic material.
            /// </summary>
            /// <value>The type of the syllabic material.</value>
            public Syllabic SyllabicMaterialType { get; private set; }

            /// <summary>
            /// Gets the type of the speechMaterial.
            /// </summary>
            /// <value>The type of the speechMaterial.</value>
            public SpeechMaterial SpeechMaterialType { get; private set; }

            /// <summary>
            /// Gets the transducer.
            /// </summary>
            /// <value>The transducer.</value>
            public string Transducer { get; private set; }

            /// <summary>
            /// Not supported by this helper.
            /// </summary>
            /// <param name="speechPoint">The speech point.</param>
            public void Add(SpeechPoint speechPoint) {
                // The helper only supplies initial values to the value chooser. Changing its
                // points is never needed, so all mutators throw.
                throw new NotSupportedException();
            }

            /// <summary>
            /// Not supported by this helper.
            /// </summary>
            /// <param name="speechPoints">The speech points.</param>
            public void Add(IEnumerable<SpeechPoint> speechPoints) {
                throw new NotSupportedException();
            }

            /// <summary>
            /// Not supported by this helper.
            /// </summary>
            /// <param name="speechPoint">The speechPoint.</param>
            public bool Remove(SpeechPoint speechPoint) {
                throw new NotSupportedException();
            }

            #endregion
        }
    }
}
