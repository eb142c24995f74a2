/*
 * WBAbsData keeps the settings of one wide-band absorbance test, plus two collections of graph
 * lines, as change-tracked Property holders that a single PropertyFactory creates and owns. Each
 * constructor runs CtorHelper, which builds every holder from a value chooser. That chooser can be
 * built from no source instance, from another WBAbsData (copy), or from a deserializing object
 * source whose stored version must be exactly "1.0". Equals, GetHashCode, Serialize and Dispose
 * all go through the factory. IsSameKind instead compares selected values directly, and compares
 * the line collections element by element. Dispose releases every line in both collections before
 * disposing the factory.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// This Model represents the hook for serialization and transmittal of all required values relating to a WB Abs "test". 
    /// </summary>
    public class WBAbsData : TympanometryWideBandProperties, IWBAbsData
    {
        #region Constants

        // Do not change the string literal Moniker -- It is written as the name of the serialized node.
        public const string Moniker = "WBAbsData";
        /// <summary>
        /// Serialize writes this as the "Version" entry, and CreateValueChooser accepts no other
        /// value, so changing it makes data saved with "1.0" fail to load.
        /// </summary>
        private const       string VersionValue = "1.0";

        #endregion

        #region Fields

        /// <summary>
        /// Created in CtorHelper with OnPropertyChangedEvent as its callback; Equals, GetHashCode,
        /// Serialize, Dispose and the deserializing constructor's ResetIsChanged all use it.
        /// </summary>
        private PropertyFactory<WBAbsData> propertyFactory;
        private Property<WideBandSubTestType> subTestTypeProperty;
        private Property<double> pressureProperty;
        private Property<WbAbsGraphType> graphTypeProperty;
        private Property<bool> peakProperty;
        private Property<bool> ambientProperty;
        private Property<bool> showNormProperty;
        private Property<Guid> wbNormIdProperty;
        private Property<ObservableCollection<WideBandGraphLine>> linesProperty;
        private Property<ObservableCollection<WideBandGraphLine>> normLinesProperty;
        #endregion

        #region Property Names

        /// <summary>
        /// Names come from lambda expressions, so they follow a rename of the property; each one is
        /// the name given to CreateProperty for the matching holder.
        /// </summary>
        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);

        public static readonly string GraphTypePropertyName =
            GetPropertyName(x => x.WbAbsGraphType);

        public static readonly string PeakPropertyName = GetPropertyName(x => x.Peak);
        public static readonly string AmbientPropertyName = GetPropertyName(x => x.Ambient);

        public static readonly string ShowNormPropertyName = GetPropertyName(x => x.ShowNorm);
        public static readonly string WbNormIdPropertyName = GetPropertyName(x => x.WbNormId);

        public static readonly string SubTestTypePropertyName =
            GetPropertyName(x => x.WideBandSubTestType);

        public static readonly string LinesPropertyName =
            GetPropertyName(x => x.WideBandGraphLines);

        public static readonly string NormLinesPropertyName = GetPropertyName(x => x.NormLines);

        #endregion

        #region Constructors

        /// <summary>
        /// Constructs a new WBAbsData object.
        /// </summary>
        public WBAbsData()
        {
            // The chooser is built with no source instance, unlike the copy constructor, which
            // passes the instance to copy from.
            CtorHelper(new DelegateValueChooser<WBAbsData>(null));
        }

        /// <summary>
        /// Initializing Ctor.
        /// </summary>
        /// <param name="other">Non-Null.</param>
        public WBAbsData(WBAbsData other)
            : base(other)
        {
            // Argument Checks
            ArgumentUtil.VerifyMandatoryArgument(other, "other");

            // The base constructor has already copied the base part; the chooser then reads each
            // of this class's values from other.
            CtorHelper(new DelegateValueChooser<WBAbsData>(other));
        }

        /// <summary>
        /// Reconstructing Ctor, initializes a model from an IObjectSouce (i.e. deserialization).
        /// </summary>
        /// <param name="objectSource">Non-Null.</param>
        public WBAbsData(IObjectSource objectSource)
            : base(objectSource)
        {
            // Argument Checks
            ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource");

            // ValueHolders
            var valueChooser = CreateValueChooser(objectSource);
            // CreateValueChooser throws FrameworkException for an unsupported version before any
            // holder is created.
            CtorHelper(valueChooser);

            // OnCompletion must be called after all ValueHolders have been constructed.
            valueChooser.OnCompletion(this);

            // Clears the change flags raised while loading, including by the empty collections
            // CtorHelper may assign, so a freshly loaded object starts unchanged.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Must run before any property accessor is used, because every holder field stays null
        /// until its CreateProperty call here.
        /// </summary>
        protected void CtorHelper(IValueChooser<WBAbsData> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<WBAbsData>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty,
                initialValueChooser.Choose(x => x.Pressure));
            propertyFactory.CreateProperty(GraphTypePropertyName, out graphTypeProperty,
                initialValueChooser.Choose(x => x.WbAbsGraphType));
            propertyFactory.CreateProperty(PeakPropertyName, out peakProperty,
                initialValueChooser.Choose(x => x.Peak));
            propertyFactory.CreateProperty(AmbientPropertyName, out ambientProperty,
                initialValueChooser.Choose(x => x.Ambient));
            propertyFactory.CreateProperty(ShowNormPropertyName, out showNormProperty,
                initialValueChooser.Choose(x => x.ShowNorm));
            propertyFactory.CreateProperty(WbNormIdPropertyName, out wbNormIdProperty,
                initialValueChooser.Choose(x => x.WbNormId));
            propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty,
                initialValueChooser.Choose(x => x.WideBandSubTestType));
            propertyFactory.CreateProperty(LinesPropertyName, out linesProperty,
                initialValueChooser.ChooseCollection(x => x.WideBandGraphLines));
            // Guarantees a non-null collection after construction, even when the chooser supplies
            // none; Dispose loops over it without a null check.
            if (linesProperty.Value == null)
            {
                linesProperty.Value =
                    new ObservableCollection<WideBandGraphLine>();
            }

            propertyFactory.CreateProperty(NormLinesPropertyName,
                out normLinesProperty,
                initialValueChooser.ChooseCollection(
                    x => x.NormLines));
            // Same guarantee for the norm lines, which Dispose also iterates.
            if (normLinesProperty.Value == null)
            {
                normLinesProperty.Value =
                    new ObservableCollection<WideBandGraphLine>();
            }
        }

        #endregion
        #region WBAbsData Properties

        /// <summary>
        /// WBAbs sub test type.
        /// </summary>
        public WideBandSubTestType WideBandSubTestType
        {
            get => subTestTypeProperty.Value;
            set => subTestTypeProperty.Value = value;
        }

        /// <summary>
        /// Pressure for WB Abs Data.
        /// </summary>
        public double Pressure
        {
            get => pressureProperty.Value;
            set => pressureProperty.Value = value;
        }

        /// <summary>
        /// Indicator of which type of WBAbs graph is shown.
        /// </summary>
        public WbAbsGraphType WbAbsGraphType
        {
            get => graphTypeProperty.Value;
            set => graphTypeProperty.Value = value;
        }

        /// <summary>
        /// Peak for WB Abs Data.
        /// </summary>
        public bool Peak
        {
            get => peakProperty.Value;
            set => peakProperty.Value = value;
        }

        /// <summary>
        /// Ambient for WB Abs Data.
        /// </summary>
        public bool Ambient
        {
            get => ambientProperty.Value;
            set => ambientProperty.Value = value;
        }

        /// <summary>
        /// Show Norm for WB Abs Data.
        /// </summary>
        public bool ShowNorm
        {
            get => showNormProperty.Value;
            set => showNormProperty.Value = value;
        }

        public Guid WbNormId
        {
            get => wbNormIdProperty.Value;
            set => wbNormIdProperty.Value = value;
        }

        /// <summary>
        /// Collection of lines on the Wideband Graph.
        /// </summary>
        public ObservableCollection<WideBandGraphLine> WideBandGraphLines
        {
            // Only assigning a whole collection goes through the holder; adds and removes on the
            // returned collection do not pass through this setter.
            get => linesProperty.Value;
            set => linesProperty.Value = value;
        }

        public ObservableCollection<WideBandGraphLine> NormLines
        {
            get => normLinesProperty.Value;
            set => normLinesProperty.Value = value;
        }

        #endregion

        #region Implementation of ITest

        /// <summary>
        /// Reports the serialized node name "WBAbsData" as the description.
        /// </summary>
        public override string TestDescription => Moniker;

        #endregion

        #region Implementation of IKind

        /// <summary>
        /// WbAbsGraphType is not part of this comparison, so two instances that differ only in
        /// graph type count as the same kind.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            // Verify Class Types.
            if (!(other is WBAbsData))
            {
                // Also reached for null, since the type test is false for null.
                return false;
            }

            // Cast Reference.
            var castOther = (WBAbsData)other;

            // The line collections are compared line by line.
            return Equals(castOther.Pressure, pressureProperty.Value) &&
                   Equals(castOther.Peak, peakProperty.Value) &&
                   Equals(castOther.Ambient, ambientProperty.Value) &&
                   Equals(castOther.ShowNorm, showNormProperty.Value) &&
                   Equals(castOther.WbNormId, wbNormIdProperty.Value) &&
                   Equals(castOther.WideBandSubTestType, subTestTypeProperty.Value) &&
                   LinesEqual(castOther.linesProperty.Value, linesProperty.Value) &&
                   LinesEqual(castOther.normLinesProperty.Value, normLinesProperty.Value);
        }

        /// <summary>
        /// Equal when both arguments are the same reference, including both null. False when
        /// exactly one is null. Otherwise the counts must match and each pair must be equal by
        /// WideBandGraphLine.Equals, in order. For example, [a, b] against [b, a] is false.
        /// </summary>
        private static bool LinesEqual(ObservableCollection<WideBandGraphLine> first, ObservableCollection<WideBandGraphLine> second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            return first != null && second != null && first.SequenceEqual(second);
        }

        /// <summary>
        /// Helper method that extracts a property name from an Expression.
        /// </summary>
        /// <param name="propertyExpression">Indicates Property for lookup.</param>
        /// <returns>Non-Null, Non-Empty, Property Name.</returns>
        private static string GetPropertyName(
            Expression<Func<WBAbsData, object>> propertyExpression)
        {
            // Used only by the static property-name fields above.
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion

        #region Implementation of ICloneable

        /// <summary>
        /// Copies through the copy constructor, so base values and every holder value come from
        /// this instance.
        /// </summary>
        public override ITest Clone() { return new WBAbsData(this); }

        public override bool Equals(object obj)
        {
            // Check Reference
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Verify Class Type.
            WBAbsData compareData;
            // The as cast yields null both for null and for any other type, so both cases return
            // false.
            if ((compareData = obj as WBAbsData) == null)
            {
                return false;
            }

            // Compares the base part and every holder through the factory, which includes
            // WbAbsGraphType, unlike IsSameKind.
            return base.Equals(obj) && propertyFactory.Equals(compareData.propertyFactory);
        }

        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        #endregion

        #region Implementation of ICustomSerializableEx

        /// <summary>
        /// A null serializer is ignored and nothing is written.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            // Holder values are written first, then the node name is set to Moniker, then the
            // version entry is written.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// No constructor in this class assigns this get-only property, so it reads false.
        /// </summary>
        public override bool IsEmpty { get; }

        /// <summary>
        /// Helper method to create correct value chooser based on serialized state.
        /// </summary>
        private static DeserializerValueChooser<WBAbsData> CreateValueChooser(
            IObjectSource objectSource)
        {
            // Reads the stored "Version" entry, which Serialize writes as VersionValue.
            string versionString;
            objectSource.Choose("Version", out versionString);

            // Check Version. When support is upgraded insert (return new DeserializerValueChooser) for correct version.
            if (versionString == VersionValue)
            {
                // Only an exact match with "1.0" gets a chooser; every other version, or a missing
                // one, falls through to the exception.
                return new DeserializerValueChooser<WBAbsData>(objectSource);
            }

            // The exception carries the framework's newer-data phrase and the moniker.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        /// <summary>
        /// Relies on CtorHelper having made both collections non-null.
        /// </summary>
        public override void Dispose()
        {
            foreach (var wideBandGraphLine in linesProperty.Value)
            {
                wideBandGraphLine.Dispose();
            }

            foreach (var wideBandGraphLine in normLinesProperty.Value)
            {
                wideBandGraphLine.Dispose();
            }

            // The factory is disposed last, after every line in both collections has been
            // disposed.
            propertyFactory.Dispose();
        }
    }
}
