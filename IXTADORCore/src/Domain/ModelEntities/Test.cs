/*
 * Defines length limits for name fields and an abstract test record. Its ten fields (creation and
 * calibration dates, facility, examiner, license, instrument details, reliability, symbol set and
 * physician) are change-tracked properties kept in a PropertyFactory. Each constructor decides
 * where the starting values come from: a private helper holding defaults, another test to copy, or
 * an object source to deserialize. CtorHelper then creates every property from that chooser in one
 * fixed order and replaces any string or ShortText that came out null with an empty value.
 * Equality, hashing, text output, serialization and disposal each combine the DomainEntity base
 * with this factory.
 */
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// Maximum lengths for the name and license fields. Nothing in Test itself checks values
    /// against them.
    /// </summary>
    public class TestConstants
    {
        public static readonly int ExaminerNameMaxLength = 50;
        public static readonly int FacilityNameMaxLength = 50;
        public static readonly int ReliabilityNameMaxLength = 50;
        public static readonly int PhysicianNameMaxLength = 50;
        public static readonly int ExaminerLicenseMaxLength = 50;
    }

    public abstract class Test : DomainEntity, ITest
    {
        /// <summary>
        /// Names are taken from the lambdas once. CtorHelper and IsChanged(string) look properties
        /// up by these names.
        /// </summary>
        public static readonly string CreationDatePropertyName = GetPropertyName(x => x.CreationDate);
        public static readonly string FacilityNamePropertyName = GetPropertyName(x => x.FacilityName);
        public static readonly string ExaminerNamePropertyName = GetPropertyName(x => x.ExaminerName);
        public static readonly string ExaminerLicensePropertyName = GetPropertyName(x => x.ExaminerLicense);
        public static readonly string InstrumentDescriptionPropertyName = GetPropertyName(x => x.InstrumentDescription);
        public static readonly string InstrumentSerialNumberPropertyName = GetPropertyName(x => x.InstrumentSerialNumber);
        public static readonly string InstrumentCalibrationDatePropertyName = GetPropertyName(x => x.InstrumentCalibrationDate);
        public static readonly string ReliabilityPropertyName = GetPropertyName(x => x.Reliability);
        public static readonly string SymbolSetPropertyName = GetPropertyName(x => x.SymbolSet);
        public static readonly string PhysicianNamePropertyName = GetPropertyName(x => x.PhysicianName);
        /// <summary>
        /// Owns every backing property below and is the single source for change state, equality,
        /// hashing, text and serialization.
        /// </summary>
        private PropertyFactory<Test> propertyFactory;
        /// <summary>
        /// Protected, unlike the other backing properties, so subclasses can reach the
        /// creation-date property itself and not only its value.
        /// </summary>
        protected Property<DateTime> creationDateProperty;
        private Property<string> examinerNameProperty;
        private Property<string> examinerLicenseProperty;
        private Property<string> facilityNameProperty;
        private Property<ShortText> instrumentDescriptionProperty;
        private Property<ShortText> instrumentSerialNumberProperty;
        private Property<DateTime> instrumentCalibrationDateProperty;
        private Property<string> reliabilityProperty;
        private Property<SymbolSets> symbolSetProperty;
        private Property<string> physicianNameProperty;

        public abstract string TestDescription { get; }
        public abstract ITest Clone();
        public abstract bool IsSameKind(IKind other);

        protected Test()
        {
            // Defaults for a new test: the creation time is the local clock at construction, and
            // the symbol set is USA. The string and ShortText members stay null here and become
            // empty values in InitializeStringAndShortTextProperties. InstrumentCalibrationDate
            // starts as default(DateTime).
            InitializerHelper initializerHelper = new InitializerHelper {CreationDate = DateTime.Now, SymbolSet = SymbolSets.USA};

            CtorHelper(new DelegateValueChooser<ITest>(initializerHelper));
        }

        /// <summary>
        /// base(other) copies the DomainEntity part, then the chooser reads each property value
        /// from other.
        /// </summary>
        protected Test(Test other) :
            base(other)
        {
            CtorHelper(new DelegateValueChooser<ITest>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Copies only the ITest values. The DomainEntity part comes from its parameterless
        /// constructor instead of from other.
        /// </summary>
        protected Test(ITest other)
        {
            CtorHelper(new DelegateValueChooser<ITest>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// The base constructor receives objectSource before CtorHelper reads this class's
        /// properties from it. Serialize writes in the same order.
        /// </summary>
        protected Test(IObjectSource objectSource) :
            base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<ITest>(objectSource));
        }

        private void CtorHelper(IValueChooser<ITest> initialValueChooser)
        {
            // Must exist before any CreateProperty call, because every property below is created
            // by and registered with it.
            propertyFactory = new PropertyFactory<Test>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(CreationDatePropertyName, out creationDateProperty,
                initialValueChooser.Choose(x => x.CreationDate));
            propertyFactory.CreateProperty(FacilityNamePropertyName, out facilityNameProperty,
                initialValueChooser.Choose(x => x.FacilityName));
            propertyFactory.CreateProperty(ExaminerNamePropertyName, out examinerNameProperty,
                initialValueChooser.Choose(x => x.ExaminerName));
            propertyFactory.CreateProperty(ExaminerLicensePropertyName, out examinerLicenseProperty,
                initialValueChooser.Choose(x => x.ExaminerLicense));
            propertyFactory.CreateProperty(InstrumentDescriptionPropertyName, out instrumentDescriptionProperty,
                initialValueChooser.Choose(x => x.InstrumentDescription));
            propertyFactory.CreateProperty(InstrumentSerialNumberPropertyName, out instrumentSerialNumberProperty,
                initialValueChooser.Choose(x => x.InstrumentSerialNumber));
            propertyFactory.CreateProperty(InstrumentCalibrationDatePropertyName,
                out instrumentCalibrationDateProperty, initialValueChooser.Choose(x => x.InstrumentCalibrationDate));
            propertyFactory.CreateProperty(ReliabilityPropertyName, out reliabilityProperty,
                initialValueChooser.Choose(x => x.Reliability));
            propertyFactory.CreateProperty(SymbolSetPropertyName, out symbolSetProperty,
                initialValueChooser.Choose(x => x.SymbolSet));
            propertyFactory.CreateProperty(PhysicianNamePropertyName, out physicianNameProperty,
                initialValueChooser.Choose(x => x.PhysicianName));

            // Must come after all properties are created, because it reads and writes through the
            // public accessors, which dereference the backing fields set above.
            InitializeStringAndShortTextProperties();
        }

        /// <summary>
        /// Replaces null text values with empty ones, so a test built from the defaults helper or
        /// from a source without these values never exposes a null string or ShortText.
        /// </summary>
        private void InitializeStringAndShortTextProperties()
        {
            // Walks the public properties of Test, including inherited ones, that have a public
            // setter. Properties declared only by subclasses are skipped because the type is fixed
            // to typeof(Test) rather than GetType().
            foreach (var propertyInfo in typeof (Test).GetProperties().Where(propertyInfo => propertyInfo.GetSetMethod() != null))
            {
                if (propertyInfo.PropertyType == typeof(string))
                {
                    // An "is string" test fails only for null, so any value already set, including
                    // an empty one, is left as it is.
                    if (!(propertyInfo.GetValue(this, null) is string))
                        propertyInfo.SetValue(this, string.Empty, null);
                }
                else if (propertyInfo.PropertyType == typeof(ShortText))
                {
                    // Same null-only check for ShortText. A missing value becomes a ShortText
                    // wrapping an empty string.
                    if (!(propertyInfo.GetValue(this, null) is ShortText))
                        propertyInfo.SetValue(this, new ShortText(string.Empty), null);
                }
            }
        }

        public string ExaminerName
        {
            get { return examinerNameProperty.Value; }
            set { examinerNameProperty.Value = value; }
        }

        public string ExaminerLicense
        {
            get { return examinerLicenseProperty.Value; }
            set { examinerLicenseProperty.Value = value; }
        }

        public DateTime CreationDate
        {
            get { return creationDateProperty.Value; }
            set { creationDateProperty.Value = value; }
        }

        public string FacilityName
        {
            get { return facilityNameProperty.Value; }
            set { facilityNameProperty.Value = value; }
        }

        public string Reliability
        {
            get { return reliabilityProperty.Value; }
            set { reliabilityProperty.Value = value; }
        }

        public ShortText InstrumentSerialNumber
        {
            get { return instrumentSerialNumberProperty.Value; }
            set { instrumentSerialNumberProperty.Value = value; }
        }

        public DateTime InstrumentCalibrationDate
        {
            get { return instrumentCalibrationDateProperty.Value; }
            set { instrumentCalibrationDateProperty.Value = value; }
        }

        public ShortText InstrumentDescription
        {
            get { return instrumentDescriptionProperty.Value; }
            set { instrumentDescriptionProperty.Value = value; }
        }

        public SymbolSets SymbolSet
        {
            get { return symbolSetProperty.Value; }
            set { symbolSetProperty.Value = value; }
        }

        public string PhysicianName
        {
            get { return physicianNameProperty.Value; }
            set { physicianNameProperty.Value = value; }
        }

        /// <summary>
        /// Takes a lambda over Test, so the property names above can be computed statically without
        /// an instance.
        /// </summary>
        private static string GetPropertyName(Expression<Func<Test, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// These overrides consult only this class's factory and do not call the DomainEntity
        /// versions.
        /// </summary>
        public override bool IsChanged() { return propertyFactory.IsChanged(); }
        public override bool IsChanged(string propertyName) { return propertyFactory.IsChanged(propertyName); }
        public override void ResetIsChanged() { propertyFactory.ResetIsChanged(); }
        public override bool Equals(object obj)
        {
            // Reference identity skips the comparisons below.
            if (this == obj) return true;
            var that = obj as Test;
            // Equal only when the DomainEntity part and this factory both compare equal. Null or a
            // non-Test gives false.
            return that != null && base.Equals(obj) && propertyFactory.Equals(that.propertyFactory);
        }
        public override string ToString()
        {
            // Base text first, then the factory's text, joined by a comma.
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }
        /// <summary>
        /// Produces the same text as ToString. Because it is virtual, subclasses can extend the
        /// snapshot separately from ToString.
        /// </summary>
        public virtual string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());
        }
        public override int GetHashCode()
        {
            // Mixes the base hash with the factory hash, matching the two parts that Equals
            // compares.
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }
        public override void Serialize(ISerializer serializer)
        {
            // A null serializer is ignored. The base part is written before the factory's
            // properties, the same order in which the deserializing constructor reads them.
            if (serializer == null) return;
            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);
        }

        public override void Dispose()
        {
            // The base part is disposed first, then the factory and its properties.
            base.Dispose();
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Plain ITest value holder used only by the parameterless constructor as the source of
        /// defaults. Members it cannot support throw NotSupportedException.
        /// </summary>
        private class InitializerHelper : ITest
        {
            public DateTime CreationDate { get; set; }
            public string ExaminerName { get; set; }
            public string ExaminerLicense { get; set; }
            public string FacilityName { get; set; }
            public string Reliability { get; set; }
            public ShortText InstrumentSerialNumber { get; set; }
            public ShortText InstrumentDescription { get; set; }
            public DateTime InstrumentCalibrationDate { get; set; }
            /// <summary>
            /// Fixed values, since CtorHelper reads neither of these members.
            /// </summary>
            public bool IsInstrumentSerialNumberEditable { get { return true; } }
            public SymbolSets SymbolSet { get; set; }
            public string PhysicianName { get; set; }
            public string TestDescription { get { return string.Empty; } }
            public ITest Clone()
            {
                throw new NotSupportedException();
            }
            public bool IsSameKind(IKind other)
            {
                throw new NotSupportedException();
            }
        }
    }
}
