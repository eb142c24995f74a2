/*
 * Adds two change-tracked values to the Test base: the originating audiometer type and an
 * IsFromAmtas flag. Each of the three constructors picks a value source and hands it to
 * CtorHelper: built-in defaults, another instance, or a deserialized object source. CtorHelper
 * registers both properties with a private PropertyFactory. The overrides for equality, hashing,
 * change tracking, snapshots, serialization and disposal combine the Test result with the same
 * operation on that factory.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.ModelEntities
{
    public abstract partial class Audiometry : Test, IAudiometry
    {

        /// <summary>
        /// Defaults come from an InitializerHelper, whose auto-properties are never set, so
        /// OriginatingAudiometer starts at its enum default and IsFromAmtas at false.
        /// </summary>
        protected Audiometry()
        {
            CtorHelper(new DelegateValueChooser<IAudiometry>(new InitializerHelper()));
        }

        /// <summary>
        /// base(other) copies the Test values, then the two properties here take their initial
        /// values from the object returned by ArgumentUtil.VerifyMandatoryArgument.
        /// </summary>
        protected Audiometry(IAudiometry other) : base(other)
        {
            CtorHelper(new DelegateValueChooser<IAudiometry>(
                ArgumentUtil.VerifyMandatoryArgument(other, nameof(other))));
        }

        /// <summary>
        /// The two properties are read back from objectSource through a DeserializerValueChooser
        /// after the Test part has read its own values.
        /// </summary>
        protected Audiometry(IObjectSource objectSource) : base(objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IAudiometry>(objectSource));
        }

        private void CtorHelper(IValueChooser<IAudiometry> initialValueChooser)
        {
            // The factory reports value changes through OnPropertyChangedEvent. Every constructor
            // must run CtorHelper before the properties or the overrides below are used.
            propertyFactory = new PropertyFactory<Test>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(OriginatingAudiometerPropertyName, out originatingAudiometerProperty,
                initialValueChooser.Choose(x => x.OriginatingAudiometer));
            propertyFactory.CreateProperty(IsFromAmtasPropertyName, out isFromAmtasProperty,
                initialValueChooser.Choose(x => x.IsFromAmtas));
        }

        #region InitializerHelper class
        /// <summary>
        /// A minimal IAudiometry used only as the initial value source for the parameterless
        /// constructor; every settable member keeps its type default.
        /// </summary>
        private class InitializerHelper : IAudiometry
        {
            public AudiometerType OriginatingAudiometer { get; }
            public bool IsFromAmtas { get; }

            public bool IsEmpty => true;
            public TestType TestType => default(TestType);
            public bool IsSameKind(IKind other) => other is InitializerHelper;

            public DateTime CreationDate { get; set; }
            public string ExaminerName { get; set; }
            public string ExaminerLicense { get; set; }
            public string FacilityName { get; set; }
            public string Reliability { get; set; }
            public IxtadorCore.Domain.ModelProperties.ShortText InstrumentSerialNumber { get; set; }
            public IxtadorCore.Domain.ModelProperties.ShortText InstrumentDescription { get; set; }
            public DateTime InstrumentCalibrationDate { get; set; }
            public SymbolSets SymbolSet { get; set; }
            public string TestDescription => string.Empty;
            public ITest Clone() => new InitializerHelper();
            public string PhysicianName { get; set; }
            public bool AllowMaskedUnmaskedCohabit { get; set; }
        }
        #endregion

        /// <summary>
        /// CtorHelper registers the two properties under these names, and IsChanged(string) can be
        /// queried with them.
        /// </summary>
        public static readonly string OriginatingAudiometerPropertyName = GetPropertyName(x => x.OriginatingAudiometer);
        public static readonly string IsFromAmtasPropertyName = GetPropertyName(x => x.IsFromAmtas);

        public abstract bool IsEmpty { get; }
        public abstract TestType TestType { get; }

        public AudiometerType OriginatingAudiometer
        {
            get => originatingAudiometerProperty.Value;
            set => originatingAudiometerProperty.Value = value;
        }

        public bool IsFromAmtas
        {
            get => isFromAmtasProperty.Value;
            set => isFromAmtasProperty.Value = value;
        }

        private static string GetPropertyName(Expression<System.Func<Audiometry, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public override string CreateStateSnapshot()
        {
            return StringUtil.CommaSeparate(base.CreateStateSnapshot(),
                propertyFactory.ToString());
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// True when either the Test state or one of the two properties here has changed.
        /// </summary>
        public override bool IsChanged() => base.IsChanged() || propertyFactory.IsChanged();
        public override bool IsChanged(string propertyName) => base.IsChanged(propertyName) || propertyFactory.IsChanged(propertyName);
        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Matches only other Audiometry instances whose Test state and both property values agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (this == obj) return true;
            if (!(obj is Audiometry other)) return false;
            return base.Equals(obj) && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
            => StringUtil.CommaSeparate(base.ToString(), propertyFactory.ToString());

        /// <summary>
        /// A null serializer writes nothing; otherwise the Test values are written first, then this
        /// class's properties.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
                return;

            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Disposes the Test part before this class's property factory.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }

        private Property<AudiometerType> originatingAudiometerProperty;
        private Property<bool> isFromAmtasProperty;
        private PropertyFactory<Test> propertyFactory;

    }
}
