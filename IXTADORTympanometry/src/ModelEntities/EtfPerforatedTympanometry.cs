/*
 * Holds the results of one Eustachian tube function test: a timebase, a maximum pressure, three
 * sets of open/close times and pressures, a cursor position and a list of time/pressure points.
 * Each value lives in a Property object made by one PropertyFactory, which is wired to
 * OnPropertyChangedEvent. The default, copy and deserializing constructors all go through
 * CtorHelper, and each one passes a value chooser that supplies the starting values. When loading,
 * a chooser is picked from the stored version string, and the 1.0 and 1.1 converters restore the
 * Y-axis scale once every property exists. Equality, hashing, serialization and state snapshots
 * all combine the base class result with the property factory.
 */
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// Represents a test on a patient's middle ear.
    /// A Eustachian tube functional test.
    /// </summary>
    public class EtfPerforatedTympanometry : Tympanometry, IEtfPerforatedTympanometry
    {
        #region Properties

        /// <summary>
        /// Names are taken from lambdas through TypeUtil, so they always match the real property
        /// names. CtorHelper uses them as the keys when it creates each property.
        /// </summary>
        public static readonly string TimeBasePropertyName =
            GetPropertyName((x) => x.Timebase);
        public static readonly string MaximumPressurePropertyName =
            GetPropertyName((x) => x.MaximumPressure);
        public static readonly string OpenTime1PropertyName =
            GetPropertyName((x) => x.OpenTime1);
        public static readonly string CloseTime1PropertyName =
            GetPropertyName((x) => x.CloseTime1);
        public static readonly string OpenPressure1PropertyName =
            GetPropertyName((x) => x.OpenPressure1);
        public static readonly string ClosePressure1PropertyName =
            GetPropertyName((x) => x.ClosePressure1);
        public static readonly string OpenTime2PropertyName =
            GetPropertyName((x) => x.OpenTime2);
        public static readonly string CloseTime2PropertyName =
            GetPropertyName((x) => x.CloseTime2);
        public static readonly string OpenPressure2PropertyName =
            GetPropertyName((x) => x.OpenPressure2);
        public static readonly string ClosePressure2PropertyName =
            GetPropertyName((x) => x.ClosePressure2);
        public static readonly string OpenTime3PropertyName =
            GetPropertyName((x) => x.OpenTime3);
        public static readonly string CloseTime3PropertyName =
            GetPropertyName((x) => x.CloseTime3);
        public static readonly string OpenPressure3PropertyName =
            GetPropertyName((x) => x.OpenPressure3);
        public static readonly string ClosePressure3PropertyName =
            GetPropertyName((x) => x.ClosePressure3);
        public static readonly string CursorXValuePropertyName =
            GetPropertyName((x) => x.CursorXValue);
        public static readonly string CursorYValuePropertyName =
            GetPropertyName((x) => x.CursorYValue);
        public static readonly string XyPairsPropertyName =
            GetPropertyName((x) => x.XyPairs);

        #endregion

        #region private fields and properties

        /// <summary>
        /// Owns every Property below and is set only in CtorHelper, so every accessor depends on a
        /// constructor having run CtorHelper first.
        /// </summary>
        private PropertyFactory<EtfPerforatedTympanometry> propertyFactory;
        private Property<Millisecond> timebaseProperty;
        private Property<Pressure> maximumPressureProperty;
        private Property<Millisecond> openTime1Property;
        private Property<Millisecond> closeTime1Property;
        private Property<Pressure> openPressure1Property;
        private Property<Pressure> closePressure1Property;
        private Property<Millisecond> openTime2Property;
        private Property<Millisecond> closeTime2Property;
        private Property<Pressure> openPressure2Property;
        private Property<Pressure> closePressure2Property;
        private Property<Millisecond> openTime3Property;
        private Property<Millisecond> closeTime3Property;
        private Property<Pressure> openPressure3Property;
        private Property<Pressure> closePressure3Property;
        private Property<Millisecond> cursorXValueProperty;
        private Property<Pressure> cursorYValueProperty;
        /// <summary>
        /// Holds a cloned snapshot of the points. Add replaces it with a fresh clone, so it is
        /// never the same list object as the working list below.
        /// </summary>
        private Property<List<XyPair>> xyPairsProperty;
        /// <summary>
        /// Working list that Add appends to. It is kept apart from the property's value so that the
        /// list handed out by XyPairs is not changed in place.
        /// </summary>
        private List<XyPair> xyPairs;

        #endregion

        #region public fields and properties

        /// <summary>
        /// Written as the serializer name and passed to the exceptions thrown for version strings
        /// that are not recognised.
        /// </summary>
        public const string Moniker = "EtfPerforatedTympanometry";
        /// <summary>
        /// Written out by Serialize and compared in CreateValueChooser to decide whether stored
        /// data needs converting.
        /// </summary>
        private const string VersionValue = "1.2";
        /// <summary>
        /// Always false, whatever values the test holds.
        /// </summary>
        public override bool IsEmpty
        {
            get { return false; }
        }
        /// <summary>
        /// This accessor, like each of those below, only forwards to its Property object, so reads
        /// and writes go through the factory-made property.
        /// </summary>
        public Millisecond Timebase
        {
            get { return timebaseProperty.Value; }
            set { timebaseProperty.Value = value; }
        }

        public Pressure MaximumPressure
        {
            get { return maximumPressureProperty.Value; }
            set { maximumPressureProperty.Value = value; }
        }

        public Millisecond OpenTime1
        {
            get { return openTime1Property.Value; }
            set { openTime1Property.Value = value; }
        }

        public Millisecond CloseTime1
        {
            get { return closeTime1Property.Value; }
            set { closeTime1Property.Value = value; }
        }

        public Pressure OpenPressure1
        {
            get { return openPressure1Property.Value; }
            set { openPressure1Property.Value = value; }
        }

        public Pressure ClosePressure1
        {
            get { return closePressure1Property.Value; }
            set { closePressure1Property.Value = value; }
        }

        public Millisecond OpenTime2
        {
            get { return openTime2Property.Value; }
            set { openTime2Property.Value = value; }
        }

        public Millisecond CloseTime2
        {
            get { return closeTime2Property.Value; }
            set { closeTime2Property.Value = value; }
        }

        public Pressure OpenPressure2
        {
            get { return openPressure2Property.Value; }
            set { openPressure2Property.Value = value; }
        }

        public Pressure ClosePressure2
        {
            get { return closePressure2Property.Value; }
            set { closePressure2Property.Value = value; }
        }

        public Millisecond OpenTime3
        {
            get { return openTime3Property.Value; }
            set { openTime3Property.Value = value; }
        }

        public Millisecond CloseTime3
        {
            get { return closeTime3Property.Value; }
            set { closeTime3Property.Value = value; }
        }

        public Pressure OpenPressure3
        {
            get { return openPressure3Property.Value; }
            set { openPressure3Property.Value = value; }
        }

        public Pressure ClosePressure3
        {
            get { return closePressure3Property.Value; }
            set { closePressure3Property.Value = value; }
        }

        public Millisecond CursorXValue
        {
            get { return cursorXValueProperty.Value; }
            set { cursorXValueProperty.Value = value; }
        }

        public Pressure CursorYValue
        {
            get { return cursorYValueProperty.Value; }
            set { cursorYValueProperty.Value = value; }
        }

        /// <summary>
        /// XyPairs represent the cached values of each time/pressure point
        /// discrete point on a tympanogram.
        /// </summary>
        public IEnumerable<XyPair> XyPairs
        {
            // Returns the property's current list, which is the most recent clone. There is no
            // setter, so points change only through Add or deserialization.
            get { return xyPairsProperty.Value; }
        }

        public override string TestDescription
        {
            get
            {
                // Called without arguments, so the resource phrase is returned with no
                // substitutions made.
                return string.Format(Resources.EtfPerforatedTestDescriptionPhrase);
            }
        }

        /// <summary>
        /// The tick counts are plain auto-properties, not factory properties. The factory therefore
        /// does not serialize, compare, hash or snapshot them.
        /// </summary>
        public int YAxisTickCount { get; set; }

        public int XAxisTickCount { get; set; }

        #endregion

        #region public methods

        /// <summary>
        /// Fixes the lambda parameter to this type so the static name fields can refer to its
        /// members.
        /// </summary>
        private static string GetPropertyName(Expression<Func<EtfPerforatedTympanometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public EtfPerforatedTympanometry()
        {
            // Passes a chooser with no source object; what it yields depends on
            // DelegateValueChooser.
            CtorHelper(new DelegateValueChooser<EtfPerforatedTympanometry>(null));
        }

        /// <summary>
        /// The base copy runs before the argument check below, and the chooser then takes each
        /// property's starting value from the other instance.
        /// </summary>
        public EtfPerforatedTympanometry(EtfPerforatedTympanometry other) :
            base(other)
        {
            CtorHelper(new DelegateValueChooser<EtfPerforatedTympanometry>(
                ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        public EtfPerforatedTympanometry(IObjectSource objectSource) :
            base(objectSource)
        {
            // The version string in the source decides which chooser is used; see
            // CreateValueChooser.
            DeserializerValueChooser<EtfPerforatedTympanometry> chooser =
                CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource)));
            CtorHelper(chooser);

            // Runs after CtorHelper so that a converter's OnCompletion can work on a fully built
            // object.
            chooser.OnCompletion(this);
            // Comes last, so the values set while loading do not count as changes.
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Creates the factory and then one property per value. Each property's starting value
        /// comes from the chooser, in the order shown.
        /// </summary>
        private void CtorHelper(IValueChooser<EtfPerforatedTympanometry> initialTympanometryValueChooser)
        {
            // Create PropertyFactory and Property objects...
            propertyFactory = new PropertyFactory<EtfPerforatedTympanometry>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(TimeBasePropertyName, out timebaseProperty,
                initialTympanometryValueChooser.Choose(x => x.Timebase));
            propertyFactory.CreateProperty(MaximumPressurePropertyName, out maximumPressureProperty,
                initialTympanometryValueChooser.Choose(x => x.MaximumPressure));

            propertyFactory.CreateProperty(OpenTime1PropertyName, out openTime1Property,
                initialTympanometryValueChooser.Choose(x => x.OpenTime1));
            propertyFactory.CreateProperty(CloseTime1PropertyName, out closeTime1Property,
                initialTympanometryValueChooser.Choose(x => x.CloseTime1));
            propertyFactory.CreateProperty(OpenPressure1PropertyName, out openPressure1Property,
                initialTympanometryValueChooser.Choose(x => x.OpenPressure1));
            propertyFactory.CreateProperty(ClosePressure1PropertyName, out closePressure1Property,
                initialTympanometryValueChooser.Choose(x => x.ClosePressure1));

            propertyFactory.CreateProperty(OpenTime2PropertyName, out openTime2Property,
                initialTympanometryValueChooser.Choose(x => x.OpenTime2));
            propertyFactory.CreateProperty(CloseTime2PropertyName, out closeTime2Property,
                initialTympanometryValueChooser.Choose(x => x.CloseTime2));
            propertyFactory.CreateProperty(OpenPressure2PropertyName, out openPressure2Property,
                initialTympanometryValueChooser.Choose(x => x.OpenPressure2));
            propertyFactory.CreateProperty(ClosePressure2PropertyName, out closePressure2Property,
                initialTympanometryValueChooser.Choose(x => x.ClosePressure2));

            propertyFactory.CreateProperty(OpenTime3PropertyName, out openTime3Property,
                initialTympanometryValueChooser.Choose(x => x.OpenTime3));
            propertyFactory.CreateProperty(CloseTime3PropertyName, out closeTime3Property,
                initialTympanometryValueChooser.Choose(x => x.CloseTime3));
            propertyFactory.CreateProperty(OpenPressure3PropertyName, out openPressure3Property,
                initialTympanometryValueChooser.Choose(x => x.OpenPressure3));
            propertyFactory.CreateProperty(ClosePressure3PropertyName, out closePressure3Property,
                initialTympanometryValueChooser.Choose(x => x.ClosePressure3));

            propertyFactory.CreateProperty(CursorXValuePropertyName, out cursorXValueProperty,
                initialTympanometryValueChooser.Choose(x => x.CursorXValue));
            propertyFactory.CreateProperty(CursorYValuePropertyName, out cursorYValueProperty,
                initialTympanometryValueChooser.Choose(x => x.CursorYValue));

            propertyFactory.CreateProperty(XyPairsPropertyName, out xyPairsProperty,
                initialTympanometryValueChooser.Choose(x => x.XyPairs));

            // A null value becomes an empty list. Otherwise the working list is a clone, so Add
            // never changes the list the property holds.
            List<XyPair> xyPairsValue = xyPairsProperty.Value;
            xyPairs = (xyPairsValue == null) ? new List<XyPair>() : ObjectUtil.Clone(xyPairsValue);
        }

        /// <summary>
        /// A null pair is ignored. Otherwise the pair is appended to the working list and a new
        /// clone is stored in the property. For example, after two Adds on an empty test, the
        /// property holds a new two-item list that is separate from xyPairs.
        /// </summary>
        public void Add(XyPair pair)
        {
            if (pair == null)
                return;

            xyPairs.Add(pair);
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
        }

        /// <summary>
        /// Only a null sequence is ignored. Null items inside the sequence are appended like any
        /// other item, and then a single clone is stored.
        /// </summary>
        public void Add(IEnumerable<XyPair> pairs)
        {
            if (pairs == null)
                return;

            xyPairs.AddRange(pairs);
            xyPairsProperty.Value = ObjectUtil.Clone(xyPairs);
        }

        public override bool IsSameKind(IKind other)
        {
            // Both the exact type check and the base class check must pass.
            return other is EtfPerforatedTympanometry && base.IsSameKind(other);
        }

        public override ITest Clone()
        {
            // Goes through the copy constructor, so the copy's properties take their starting
            // values from this instance.
            return new EtfPerforatedTympanometry(this);
        }

        /// <summary>
        /// A null serializer writes nothing. Otherwise the base fields are written first, then
        /// every factory property, then the name and the version.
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

        public override bool Equals(object obj)
        {
            // An object is always equal to itself, so the property comparison is skipped in that
            // case.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            // Anything other than this type, including null, gives false. Otherwise both the base
            // state and all factory properties must match, while the tick counts are ignored.
            EtfPerforatedTympanometry other = obj as EtfPerforatedTympanometry;
            return (other != null) &&
                base.Equals(obj) &&
                propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            // Shows only the type name and the entity id, not the measured values.
            Type type = typeof(EtfPerforatedTympanometry);
            const string formatStr = "{0}: Entity Id = {1}";
            return string.Format(formatStr, type.Name, EntityId);
        }

        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares, so instances that are equal also
            // share a hash code.
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                propertyFactory.GetHashCode());
        }

        public override string CreateStateSnapshot()
        {
            // Joins the base snapshot and the factory's text with commas.
            return StringUtil.CommaSeparate(
                base.CreateStateSnapshot(),
                propertyFactory.ToString());
        }

        #endregion

        #region Private methods

        private static DeserializerValueChooser<EtfPerforatedTympanometry> CreateValueChooser(IObjectSource objectSource)
        {
            // Reads the stored "Version" entry, which may be null.
            objectSource.Choose("Version", out string versionNumber);

            // Data already at "1.2" needs no conversion and gets a plain deserializing chooser.
            if (versionNumber == VersionValue)
            {
                return new DeserializerValueChooser<EtfPerforatedTympanometry>(objectSource);
            }

            // A missing version or "1.0" goes to the 1.0 converter, and "1.1" goes to the 1.1
            // converter. For example, stored "1.1" leads to Version11ToVersion12.
            if ((versionNumber == null) || (Version10ToVersion12.OldVersionValue == versionNumber))
            {
                return new Version10ToVersion12(objectSource);
            }

            if (Version11ToVersion12.OldVersionValue == versionNumber)
            {
                return new Version11ToVersion12(objectSource);
            }

            // Any other version string is rejected with the newer-data message.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Private Version Conversion Classes

        /// <summary>
        /// Converter chooser for data stored as "1.0".
        /// </summary>
        private sealed class Version10ToVersion12 : DeserializerValueChooser<EtfPerforatedTympanometry>
        {
            #region Public Constants

            public const string OldVersionValue = "1.0";

            #endregion

            public Version10ToVersion12(IObjectSource objectSource) :
                base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));

                // The version is read again here, and construction fails unless it equals "1.0".
                string versionName = SerializableUtil.ReadVersion(objectSource);

                if (versionName != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            /// <summary>
            /// Reads the old "YAxisScale" entry and applies it through SetYAxisScaleRange. It then
            /// clears the change flags so that converting old data does not mark the test as
            /// changed.
            /// </summary>
            public override void OnCompletion(EtfPerforatedTympanometry etfPerf)
            {
                objectSource.Choose("YAxisScale",out YAxisScale YScale);
                etfPerf.SetYAxisScaleRange(YScale);
                etfPerf.ResetIsChanged();
            }
        }

        /// <summary>
        /// Converter chooser for data stored as "1.1". It does the same work as the 1.0 converter:
        /// it checks the version, then restores the Y-axis scale and clears the change flags when
        /// loading completes.
        /// </summary>
        private sealed class Version11ToVersion12 : DeserializerValueChooser<EtfPerforatedTympanometry>
        {
            #region Public Constants

            public const string OldVersionValue = "1.1";

            #endregion

            public Version11ToVersion12(IObjectSource objectSource) :
                base(objectSource)
            {
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));

                // The version is read again here, and construction fails unless it equals "1.1".
                string versionName = SerializableUtil.ReadVersion(objectSource);

                if (versionName != OldVersionValue)
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
                }
            }

            public override void OnCompletion(EtfPerforatedTympanometry etfPerf)
            {
                objectSource.Choose("YAxisScale", out YAxisScale YScale);
                etfPerf.SetYAxisScaleRange(YScale);
                etfPerf.ResetIsChanged();
            }
        }

        #endregion

        #region Dispose Pattern

        /// <summary>
        /// Disposes the base and the factory, then clears both point lists. Both are cleared
        /// because the working list and the property's list are separate objects.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            xyPairsProperty.Value?.Clear();
            xyPairs?.Clear();
        }

        #endregion
    }
}
