/*
 * Holds the Delta sub-test of a MultiHz tympanometry record: an admittance status and two line
 * lists, each kept as a property registered with one PropertyFactory. All three constructors pass
 * through CtorHelper and differ only in the value chooser they supply. The default constructor
 * builds its chooser from null, the copy constructor from the source instance, and the
 * deserializing constructor from CreateValueChooser after a version check. That same factory then
 * drives equality, hashing, serialization and disposal of the three properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Runtime.Serialization.Formatters;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class MultiHzDelta : TympanometryMultiHzProperties, ICustomSerializableEx
    {
        /// <summary>
        /// Used as the serializer name in Serialize and passed into the exception when stored data
        /// carries an unknown version.
        /// </summary>
        public const string Moniker = "MultiHzDelta";

        /// <summary>
        /// Names come from lambda expressions rather than string literals, so renaming a property
        /// keeps these keys in step; CtorHelper registers each property under its key.
        /// </summary>
        public static readonly string LinesPropertyName = GetPropertyName(x => x.Lines);
        public static readonly string Lines2PropertyName = GetPropertyName(x => x.Lines2);
        public static readonly string AdmittanceStatusPropertyName = GetPropertyName(x => x.AdmittanceStatus);

        /// <summary>
        /// The only version CreateValueChooser accepts, and the one Serialize writes, so saved and
        /// loaded data stay matched.
        /// </summary>
        private const string VersionValue = "1.0";

        private PropertyFactory<MultiHzDelta> propertyFactory;
        private Property<AdmittanceStatus> admittanceStatusProperty;
        private Property<List<MultiHzDeltaLine>> linesProperty;
        private Property<List<MultiHzDeltaLine>> lines2Property;

        public MultiHzDelta()
        {
            CtorHelper(new DelegateValueChooser<MultiHzDelta>(null));
        }

        public MultiHzDelta(MultiHzDelta other)
            : base(other)
        {
            CtorHelper(new DelegateValueChooser<MultiHzDelta>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public MultiHzDelta(IObjectSource objectSource)
            : base(objectSource)
        {
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// Creates the factory first, with OnPropertyChangedEvent as its change callback, because
        /// every CreateProperty call goes through it. The out arguments bind the backing fields.
        /// The chooser supplies each starting value, looked up by the same property selector.
        /// </summary>
        protected void CtorHelper(IValueChooser<MultiHzDelta> initialValueChooser)
        {
            MultiHzSubTestType = MultiHzSubTestType.Delta;
            propertyFactory = new PropertyFactory<MultiHzDelta>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(
                AdmittanceStatusPropertyName,
                out admittanceStatusProperty,
                initialValueChooser.Choose(x => x.AdmittanceStatus));
            propertyFactory.CreateProperty(
                LinesPropertyName,
                out linesProperty,
                initialValueChooser.Choose(x => x.Lines));
            propertyFactory.CreateProperty(
                Lines2PropertyName,
                out lines2Property,
                initialValueChooser.Choose(x => x.Lines2));
        }

        /// <summary>
        /// The setter casts to List, so null is accepted, but any other IEnumerable that is not a
        /// List&lt;MultiHzDeltaLine&gt; throws InvalidCastException; Lines2 behaves the same way.
        /// </summary>
        public IEnumerable<MultiHzDeltaLine> Lines { get { return linesProperty.Value; } set { linesProperty.Value = (List<MultiHzDeltaLine>)value; } }

        public IEnumerable<MultiHzDeltaLine> Lines2 { get { return lines2Property.Value; } set { lines2Property.Value = (List<MultiHzDeltaLine>)value; } }

        public override string TestDescription
        {
            get { return string.Format(Properties.Resources.MultiHzDeltaTestDescriptionPhrase); }
        }

        /// <summary>
        /// Always false, whatever the two line lists hold.
        /// </summary>
        public override bool IsEmpty
        {
            get
            {
                return false;
            }
        }

        public AdmittanceStatus AdmittanceStatus { get { return admittanceStatusProperty.Value; } set { admittanceStatusProperty.Value = value; } }

        /// <summary>
        /// updates AdmittanceStatus on every change of Admittance in UI
        /// </summary>
        public void ChangeAdmittance(AdmittanceStatus admittance)
        {
            AdmittanceStatus = admittance;
        }

        /// <summary>
        /// Returns false for anything that is not a MultiHzDelta, or when either list is null on
        /// one side only. Otherwise Lines must be non-null on both sides and equal by Equals, and
        /// Ear must match. When both Lines2 are null, that result alone decides; otherwise Lines2
        /// must also compare equal. Example: same Ear, equal Lines and both Lines2 null gives true.
        /// Both Lines null gives false even when everything else matches.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            var otherAdmt = other as MultiHzDelta;
            if (otherAdmt == null) return false;

            if (Lines == null && otherAdmt.Lines != null) return false;
            if (Lines2 == null && otherAdmt.Lines2 != null) return false;

            if (Lines != null && otherAdmt.Lines == null) return false;
            if (Lines2 != null && otherAdmt.Lines2 == null) return false;

            var linesAreSameKind = Ear.Equals(otherAdmt.Ear) &&
                        Lines != null && otherAdmt.Lines != null && otherAdmt.Lines.Equals(Lines);

            if (Lines2 == null && otherAdmt.Lines2 == null) return linesAreSameKind;

            var lines2AreSameKind = otherAdmt.Lines2 != null && Lines2 != null && Equals(otherAdmt.Lines2, Lines2);

            return linesAreSameKind && lines2AreSameKind;
        }

        public override ITest Clone()
        {
            return new MultiHzDelta(this);
        }

        private static string GetPropertyName(Expression<Func<MultiHzDelta, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Beyond base equality, compares the factories, which hold the admittance status and both
        /// line lists.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }

            var tympanometry = obj as MultiHzDelta;

            return tympanometry != null &&
                   base.Equals(obj) &&
                   propertyFactory.Equals(tympanometry.propertyFactory);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(
                base.GetHashCode(),
                propertyFactory.GetHashCode());
        }

        /// <summary>
        /// A null serializer is ignored. Base data is written first, then this class's properties,
        /// then the name and the version that CreateValueChooser checks when reading.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }

            base.Serialize(serializer);

            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        /// <summary>
        /// Reads the stored "Version" entry and accepts only VersionValue; any other value throws a
        /// FrameworkException that carries the Moniker.
        /// </summary>
        private static DeserializerValueChooser<MultiHzDelta> CreateValueChooser(IObjectSource objectSource)
        {
            string versionString;
            objectSource.Choose("Version", out versionString);

            if (versionString == VersionValue)
            {
                return new DeserializerValueChooser<MultiHzDelta>(objectSource);
            }

            throw new FrameworkException(
                SerializableUtil.NewerDataPhrase,
                Moniker);
        }

        /// <summary>
        /// Disposes every line in both lists and empties them before disposing the factory; a null
        /// list is skipped by the null-conditional calls.
        /// </summary>
        public override void Dispose()
        {
            linesProperty.Value?.ForEach(line => line.Dispose());
            linesProperty.Value?.Clear();

            lines2Property.Value?.ForEach(line => line.Dispose());
            lines2Property.Value?.Clear();

            propertyFactory.Dispose();
        }
    }
}
