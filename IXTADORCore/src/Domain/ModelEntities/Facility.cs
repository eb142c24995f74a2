/*
 * Holds a facility's name, address and contact strings, each kept in a property object made by one
 * shared property factory that raises change events, tracks edits and writes the values out. Both
 * constructors end in the same helper and differ only in where the first values come from: a blank
 * Initializer for a new facility, or the stored data for one being read back. Serialize writes the
 * element name, then the version, then the properties, which is the order the reading constructor
 * expects. Dispose hands all cleanup to the factory.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    /// <summary>
    /// The facility (clinic) whose name and contact data the reports print. Its properties are
    /// created through propertyFactory, which handles change notification, change tracking and
    /// serialization.
    /// </summary>
    public class Facility : NotifyPropertyChanged, IFacility, ICustomSerializable, ISerializable, IChanged, IDisposable
    {
        /// <summary>
        /// Element name written by Serialize; CoreObjectFactory registers this type's reading
        /// constructor under the same constant, so the two always agree.
        /// </summary>
        public const string Moniker = "Facility";
        /// <summary>
        /// The only version the reading constructor accepts.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// Names taken from the properties themselves; they identify each value to the property
        /// factory and are what IsChanged(string) expects.
        /// </summary>
        public static readonly string NamePropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Name);
        public static readonly string Address1PropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Address1);
        public static readonly string Address2PropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Address2);
        public static readonly string CityPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.City);
        public static readonly string StatePropertyName = TypeUtil.GetPropertyName<Facility>(x => x.State);
        public static readonly string ZipPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Zip);
        public static readonly string CountryPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Country);
        public static readonly string UrlPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Url);
        public static readonly string EmailPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Email);
        public static readonly string PhonePropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Phone);
        public static readonly string FaxPropertyName = TypeUtil.GetPropertyName<Facility>(x => x.Fax);

        /// <summary>
        /// Owns every property object below; change tracking, serialization and disposal all go
        /// through it.
        /// </summary>
        private PropertyFactory<Facility> propertyFactory;
        private Property<string> nameProperty;
        private Property<string> address1Property;
        private Property<string> address2Property;
        private Property<string> cityProperty;
        private Property<string> stateProperty;
        private Property<string> zipProperty;
        private Property<string> countryProperty;
        private Property<string> urlProperty;
        private Property<string> emailProperty;
        private Property<string> phoneProperty;
        private Property<string> faxProperty;

        public Facility()
        {
            CtorHelper(new DelegateValueChooser<IFacility>(new Initializer()));
        }

        /// <summary>
        /// Reads the version before any value. A missing version is read normally. Any value other
        /// than VersionValue, such as "1.1" or "0.9", throws with the newer-data phrase before a
        /// single property is made.
        /// </summary>
        public Facility(IObjectSource objectSource)
        {
            var version = SerializableUtil.ReadVersion(objectSource);
            if (version != null && version != VersionValue)
            {
                throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
            }

            CtorHelper(new DeserializerValueChooser<IFacility>(objectSource));
        }

        /// <summary>
        /// Creates the factory first, passing OnPropertyChangedEvent so that later edits raise
        /// change notices, then makes one property per field; the chooser supplies each first value
        /// through the same lambda shape as the public property.
        /// </summary>
        private void CtorHelper(IValueChooser<IFacility> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<Facility>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
            propertyFactory.CreateProperty(Address1PropertyName, out address1Property, initialValueChooser.Choose(x => x.Address1));
            propertyFactory.CreateProperty(Address2PropertyName, out address2Property, initialValueChooser.Choose(x => x.Address2));
            propertyFactory.CreateProperty(CityPropertyName, out cityProperty, initialValueChooser.Choose(x => x.City));
            propertyFactory.CreateProperty(StatePropertyName, out stateProperty, initialValueChooser.Choose(x => x.State));
            propertyFactory.CreateProperty(ZipPropertyName, out zipProperty, initialValueChooser.Choose(x => x.Zip));
            propertyFactory.CreateProperty(CountryPropertyName, out countryProperty, initialValueChooser.Choose(x => x.Country));
            propertyFactory.CreateProperty(UrlPropertyName, out urlProperty, initialValueChooser.Choose(x => x.Url));
            propertyFactory.CreateProperty(EmailPropertyName, out emailProperty, initialValueChooser.Choose(x => x.Email));
            propertyFactory.CreateProperty(PhonePropertyName, out phoneProperty, initialValueChooser.Choose(x => x.Phone));
            propertyFactory.CreateProperty(FaxPropertyName, out faxProperty, initialValueChooser.Choose(x => x.Fax));
        }

        /// <summary>
        /// Every accessor works on the property object made in CtorHelper, never on a plain field,
        /// so values are stored and changed only where the property factory can see them.
        /// </summary>
        public string Name { get => nameProperty.Value; set => nameProperty.Value = value; }
        public string Address1 { get => address1Property.Value; set => address1Property.Value = value; }
        public string Address2 { get => address2Property.Value; set => address2Property.Value = value; }
        public string City { get => cityProperty.Value; set => cityProperty.Value = value; }
        public string State { get => stateProperty.Value; set => stateProperty.Value = value; }
        public string Zip { get => zipProperty.Value; set => zipProperty.Value = value; }
        public string Country { get => countryProperty.Value; set => countryProperty.Value = value; }
        public string Url { get => urlProperty.Value; set => urlProperty.Value = value; }
        public string Email { get => emailProperty.Value; set => emailProperty.Value = value; }
        public string Phone { get => phoneProperty.Value; set => phoneProperty.Value = value; }
        public string Fax { get => faxProperty.Value; set => faxProperty.Value = value; }

        /// <summary>
        /// Asks the factory about all properties at once; the string overload asks about one, named
        /// by the PropertyName constants above.
        /// </summary>
        public bool IsChanged()
        {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Sets the element name first so the data can be found again by Moniker, writes
        /// VersionValue for the reading constructor's check, then lets the factory write each
        /// property.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        /// <summary>
        /// Serves as the source of first values for a new facility; nothing sets its properties
        /// here, so every field starts as null.
        /// </summary>
        private class Initializer : IFacility
        {
            public string Name { get; set; }
            public string Address1 { get; set; }
            public string Address2 { get; set; }
            public string City { get; set; }
            public string State { get; set; }
            public string Zip { get; set; }
            public string Country { get; set; }
            public string Url { get; set; }
            public string Email { get; set; }
            public string Phone { get; set; }
            public string Fax { get; set; }
        }
    }
}
