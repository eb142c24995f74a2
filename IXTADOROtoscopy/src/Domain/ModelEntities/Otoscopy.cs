/*
 * Models the otoscopy test of one ear as a Test whose ear and image details are kept as two
 * properties made by a PropertyFactory. All three constructors end in CtorHelper and differ only
 * in where the starting values come from: no source, another test to copy, or a deserializer over
 * an object source. Each override for change tracking, equality, hashing, serialization and
 * disposal combines the base Test's part with the factory's part. A null list of details is
 * replaced by an empty list while the test is being built.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOtoscopy.Domain.Model;

namespace ValbeLia.IxtadorOtoscopy.Domain.ModelEntities
{
    /// <summary>
    /// The otoscopy test of one ear: its images, one detail per image type. A session holds one
    /// test per ear.
    /// </summary>
    public class Otoscopy : Test, IOtoscopy
    {
        public const string Moniker = "Otoscopy";
        private const string VersionValue = "1.0";

        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<Otoscopy>(x => x.Ear);
        public static readonly string OtoscopyDetailsPropertyName = TypeUtil.GetPropertyName<Otoscopy>(x => x.OtoscopyDetails);

        private PropertyFactory<Otoscopy> propertyFactory;
        private Property<Ear> earProperty;
        private Property<IEnumerable<OtoscopyDetail>> otoscopyDetailsProperty;

        public Otoscopy()
        {
            CtorHelper(new DelegateValueChooser<IOtoscopy>(null));
        }

        /// <summary>
        /// Copies the base data through the base constructor, then takes the ear and details from
        /// the other test; Clone uses this constructor.
        /// </summary>
        public Otoscopy(Otoscopy other) : base(other)
        {
            CtorHelper(new DelegateValueChooser<IOtoscopy>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        public Otoscopy(IObjectSource objectSource) : base(objectSource)
        {
            // Reads the ear and details through a deserializing chooser, after the base
            // constructor has read the base data from the same object source.
            CtorHelper(new DeserializerValueChooser<IOtoscopy>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<IOtoscopy> valueChooser)
        {
            // The factory is handed OnPropertyChangedEvent, which OtoscopyDetail's factory is not.
            propertyFactory = new PropertyFactory<Otoscopy>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(EarPropertyName, out earProperty, valueChooser.Choose(x => x.Ear));
            propertyFactory.CreateProperty(OtoscopyDetailsPropertyName, out otoscopyDetailsProperty, valueChooser.Choose(x => x.OtoscopyDetails));

            // The views enumerate the details without a null check.
            if (OtoscopyDetails == null)
            {
                // Runs only when the chooser gives null; a list that is supplied, even an empty
                // one, is kept as it is.
                otoscopyDetailsProperty.Value = new List<OtoscopyDetail>();
            }
        }

        public Ear Ear
        {
            get { return earProperty.Value; }
            set { earProperty.Value = value; }
        }

        public IEnumerable<OtoscopyDetail> OtoscopyDetails
        {
            get { return otoscopyDetailsProperty.Value; }
            set { otoscopyDetailsProperty.Value = value; }
        }

        public override string TestDescription => "Otoscopy";

        public override ITest Clone()
        {
            return new Otoscopy(this);
        }

        /// <summary>
        /// Otoscopy tests of the same ear are of one kind, so a session keeps one per ear.
        /// </summary>
        public override bool IsSameKind(IKind other)
        {
            // Any IOtoscopy counts, not only this class, and only the ear is compared: a left-ear
            // test and a right-ear test are of different kinds. Two tests that both have a null
            // ear are of the same kind.
            return other is IOtoscopy otoscopy && Equals(otoscopy.Ear, Ear);
        }

        /// <summary>
        /// The test counts as changed when the base data or either property has changed.
        /// </summary>
        public override bool IsChanged() { return base.IsChanged() || propertyFactory.IsChanged(); }

        public override void ResetIsChanged()
        {
            base.ResetIsChanged();
            propertyFactory.ResetIsChanged();
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var that = obj as Otoscopy;
            // The base comparison gets the original obj, and the properties are compared only when
            // the base data matches.
            return that != null && base.Equals(obj) && propertyFactory.Equals(that.propertyFactory);
        }

        public override int GetHashCode()
        {
            return ObjectUtil.CalculateHashCode(base.GetHashCode(), propertyFactory.GetHashCode());
        }

        /// <summary>
        /// The base data first, then the ear and the details, then this type's name and version.
        /// </summary>
        public override void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }
            // The base data goes first, so a reader has to take the base data before the
            // properties.
            base.Serialize(serializer);
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override void Dispose()
        {
            base.Dispose();
            // The factory is disposed after the base.
            propertyFactory.Dispose();
        }
    }
}
