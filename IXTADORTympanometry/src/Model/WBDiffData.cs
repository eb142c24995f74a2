/*
 * Holds the settings of a wideband differential tympanometry test as change-tracked properties
 * made by a PropertyFactory, which is wired to the base class's property-changed event. The three
 * constructors all pass through CtorHelper with a value chooser. The default constructor gives it
 * no source instance, the copy constructor gives it another instance, and the deserializing
 * constructor gives it an object source whose version has already been checked. Equality, hashing,
 * serialization and disposal defer to the factory, while IsSameKind compares a fixed subset of
 * properties by hand.
 */
namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    using System;
    using System.Collections.ObjectModel;
    using System.Linq.Expressions;

    public class WBDiffData : TympanometryWideBandProperties, IWBDiffData
    {

        public const string Moniker = "WBDiffData";
        private const string VersionValue = "1.0";

        //Wideband Differential Test Properties
        public static readonly string SubTestTypePropertyName = GetPropertyName(x => x.WideBandSubTestType);
        public static readonly string GraphTypePropertyName = GetPropertyName(x => x.WbAbsGraphType);
        public static readonly string PressurePropertyName = GetPropertyName(x => x.Pressure);
        public static readonly string SavedPressurePropertyName = GetPropertyName(x => x.SavedPressure);
        public static readonly string OperandLeftPropertyName = GetPropertyName(x => x.OperandLeft);
        public static readonly string OperandRightPropertyName = GetPropertyName(x => x.OperandRight);
        public static readonly string WbNormIdPropertyName = GetPropertyName(x => x.WbNormId);
        public static readonly string CurveDataPropertyName = GetPropertyName(x => x.CurveData);
        public static readonly string LinesPropertyName = GetPropertyName(x => x.WideBandGraphLines);

        //Wideband Differential Test Properties
        public static readonly string NormSettingNamePropertyName = GetPropertyName(x => x.NormSettingName);

        /// <summary>
        /// Owns every Property field below; Equals, GetHashCode, Serialize and Dispose all defer to
        /// it.
        /// </summary>
        private PropertyFactory<WBDiffData> propertyFactory;

        private Property<WideBandSubTestType> subTestTypeProperty;
        private Property<WbAbsGraphType> graphTypeProperty;
        private Property<double> pressureProperty;
        private Property<double> savedPressureProperty;
        private Property<String> operandLeftProperty;
        private Property<String> operandRightProperty;
        private Property<Guid> wbNormIdProperty;
        private Property<String> curveDataProperty;
        private Property<ObservableCollection<WideBandGraphLine>> linesProperty;

        //Wideband Differential Test Properties
        private Property<String> normSettingNameProperty;

        public WBDiffData()
        {
            // A null instance is wrapped, so the chooser has no object to read values from.
            this.CtorHelper(new DelegateValueChooser<WBDiffData>((WBDiffData)null));
        }

        public WBDiffData(WBDiffData other) : base(other)
        {
            // The base copy runs before this body, so other reaches base(other) before the
            // mandatory-argument check here.
            this.CtorHelper(new DelegateValueChooser<WBDiffData>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public WBDiffData(IObjectSource objectSource) : base(objectSource)
        {
            // The version is checked before any property is created, and CreateValueChooser throws
            // on a mismatch.
            DeserializerValueChooser<WBDiffData> valueChooser = CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource"));
            CtorHelper(valueChooser);
            // OnCompletion runs only after every property exists. The change tracking is then
            // reset, so values set while loading do not count as edits.
            valueChooser.OnCompletion(this);
            this.propertyFactory.ResetIsChanged();
        }
        protected void CtorHelper(IValueChooser<WBDiffData> initialValueChooser)
        {
            // Must be created before any CreateProperty call, because each call registers a
            // property with this factory.
            this.propertyFactory = new PropertyFactory<WBDiffData>(base.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(SubTestTypePropertyName, out this.subTestTypeProperty, initialValueChooser.Choose(x => x.WideBandSubTestType));
            this.propertyFactory.CreateProperty(GraphTypePropertyName, out this.graphTypeProperty, initialValueChooser.Choose(x => x.WbAbsGraphType));
            this.propertyFactory.CreateProperty(PressurePropertyName, out this.pressureProperty, initialValueChooser.Choose(x => x.Pressure));
            this.propertyFactory.CreateProperty(SavedPressurePropertyName, out this.savedPressureProperty, initialValueChooser.Choose(x => x.SavedPressure));
            this.propertyFactory.CreateProperty(OperandLeftPropertyName, out this.operandLeftProperty, initialValueChooser.Choose(x => x.OperandLeft));
            this.propertyFactory.CreateProperty(OperandRightPropertyName, out this.operandRightProperty, initialValueChooser.Choose(x => x.OperandRight));
            this.propertyFactory.CreateProperty(WbNormIdPropertyName, out this.wbNormIdProperty, initialValueChooser.Choose(x => x.WbNormId));
            this.propertyFactory.CreateProperty(NormSettingNamePropertyName, out this.normSettingNameProperty, initialValueChooser.Choose(x => x.NormSettingName));
            this.propertyFactory.CreateProperty(CurveDataPropertyName, out this.curveDataProperty, initialValueChooser.Choose(x => x.CurveData));
            // Graph lines are read with ChooseCollection, taking the element type, rather than
            // Choose like the scalar properties.
            this.propertyFactory.CreateProperty(LinesPropertyName, out this.linesProperty, initialValueChooser.ChooseCollection<ObservableCollection<WideBandGraphLine>, WideBandGraphLine>(x => x.WideBandGraphLines));

            // Guarantees a non-null, empty collection after construction when the chooser yields
            // none, for example in the default constructor.
            if (this.linesProperty.Value == null)
            {
                this.linesProperty.Value = new ObservableCollection<WideBandGraphLine>();
            }
        }


        public WideBandSubTestType WideBandSubTestType { get => this.subTestTypeProperty.Value; set => this.subTestTypeProperty.Value = value; }
        public WbAbsGraphType WbAbsGraphType { get => this.graphTypeProperty.Value; set => this.graphTypeProperty.Value = value; }
        public double Pressure { get => this.pressureProperty.Value; set => this.pressureProperty.Value = value; }
        public double SavedPressure { get => this.savedPressureProperty.Value; set => this.savedPressureProperty.Value = value; }
        public String OperandLeft { get => this.operandLeftProperty.Value; set => this.operandLeftProperty.Value = value; }
        public String OperandRight { get => this.operandRightProperty.Value; set => this.operandRightProperty.Value = value; }
        public Guid WbNormId { get => this.wbNormIdProperty.Value; set => this.wbNormIdProperty.Value = value; }

        public String NormSettingName { get => this.normSettingNameProperty.Value; set => this.normSettingNameProperty.Value = value; }

        public string CurveData { get => this.curveDataProperty.Value; set => this.curveDataProperty.Value = value; }

        /// <summary>
        /// The setter accepts any value, including null; the non-null guarantee holds only straight
        /// after construction.
        /// </summary>
        public ObservableCollection<WideBandGraphLine> WideBandGraphLines { get => this.linesProperty.Value; set => this.linesProperty.Value = value; }



        /// <summary>
        /// Every instance reports the moniker "WBDiffData" as its description.
        /// </summary>
        public override string TestDescription { get => Moniker; }
        /// <summary>
        /// Getter-only with no initializer and no assignment in these constructors, so it reads
        /// false for every instance.
        /// </summary>
        public override bool IsEmpty { get; }



        /// <summary>
        /// Same kind means other is a WBDiffData with equal pressure, saved pressure, graph type,
        /// operands, norm id and curve data. Sub-test type, norm setting name and graph lines are
        /// not compared. For example, two instances that differ only in NormSettingName are the
        /// same kind.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            WBDiffData otherWbDiff = other as WBDiffData;
            if (otherWbDiff == null)
            {
                return false;
            }

            // object.Equals boxes the doubles and calls Double.Equals, so 0.0 matches -0.0 and NaN
            // matches NaN.
            if (object.Equals(otherWbDiff.Pressure, this.pressureProperty.Value) &&
                object.Equals(otherWbDiff.SavedPressure, this.savedPressureProperty.Value) &&
                object.Equals(otherWbDiff.WbAbsGraphType, this.graphTypeProperty.Value) &&
                object.Equals(otherWbDiff.OperandLeft, this.operandLeftProperty.Value) &&
                object.Equals(otherWbDiff.OperandRight, this.operandRightProperty.Value) &&
                object.Equals(otherWbDiff.WbNormId, this.wbNormIdProperty.Value) &&
                object.Equals(otherWbDiff.CurveData, this.curveDataProperty.Value)
              )
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Lets the static name fields use lambdas typed on WBDiffData.
        /// </summary>
        private static string GetPropertyName(Expression<Func<WBDiffData, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override ITest Clone()
        {
            // Goes through the copy constructor, so the chooser reads every property from this
            // instance.
            return new WBDiffData(this);
        }

        public override bool Equals(object obj)
        {
            // Reference equality short-circuits the type, base and factory comparisons.
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            WBDiffData other = obj as WBDiffData;
            // Both the base state and every factory property must match, and a null or
            // non-WBDiffData argument gives false.
            return null != other && base.Equals(obj) && this.propertyFactory.Equals(other.propertyFactory);
        }

        public override int GetHashCode()
        {
            // Combines the same two parts that Equals compares, so equal instances hash alike.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(),
                                                this.propertyFactory.GetHashCode()
                                               );
        }



        public override void Serialize(ISerializer serializer)
        {
            // A null serializer writes nothing and does not throw.
            if (serializer == null)
            {
                return;
            }
            this.propertyFactory.Serialize(serializer);
            // The name and version are written after the properties; CreateValueChooser reads the
            // "Version" entry back when loading.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }
        private static DeserializerValueChooser<WBDiffData> CreateValueChooser(IObjectSource objectSource)
        {
            string version;
            objectSource.Choose("Version", out version);
            // Only an exact string match is accepted. For example, "1.1" or an absent version
            // fails this test and throws the newer-data exception with the moniker.
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<WBDiffData>(objectSource);
            }

            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        public override void Dispose()
        {
            // Releases the factory, which holds every property of this instance.
            this.propertyFactory.Dispose();
        }
    }
}
