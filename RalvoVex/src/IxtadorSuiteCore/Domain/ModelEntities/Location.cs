/*
 * Represents a location with an id and a name, both held as properties made by a PropertyFactory
 * that reports changes through OnPropertyChangedEvent and tracks edits. The three constructors
 * differ only in where the starting values come from: an Initializer with default values, an
 * Initializer copied from another ILocation, or an object source being deserialized. Each passes a
 * value chooser to CtorHelper. Change tracking and serialization are handed to the same factory.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    public class Location : NotifyPropertyChanged, ILocation, IPrincipalCollectionValue<Location>, ICustomSerializable, ISerializable, IChanged {
        private ValbeLia.IxtadorCore.Framework.Property.Property<string> nameProperty;

        private ValbeLia.IxtadorCore.Framework.Property.Property<Guid> entityIdProperty;

        private PropertyFactory<Location> propertyFactory;

        public const string Moniker = "Location";
        public const string VersionMoniker = "Version";
        public const string VersionValue = "1.0";
        public event Action<Location> OnDelete;

        public Location() {
            // The Initializer is left at its defaults, so both properties start with default
            // values.
            var initialValueChooser = new Initializer();

            CtorHelper(new DelegateValueChooser<ILocation>(initialValueChooser));
        }

        public Location(ILocation other) {
            // Copies the id and name from other, so the new location shares its EntityId.
            var initialValueChooser = new Initializer {EntityId = other.EntityId, Name = other.Name};

            CtorHelper(new DelegateValueChooser<ILocation>(initialValueChooser));
        }

        public Location(IObjectSource objectSource) {
            CtorHelper(new DeserializerValueChooser<ILocation>(objectSource));
        }
        
        /// <summary>
        /// Every constructor funnels here, so the factory exists before either property is created.
        /// Each Choose call picks that property's starting value.
        /// </summary>
        private void CtorHelper(IValueChooser<ILocation> initialValueChooser) {
            propertyFactory = new PropertyFactory<Location>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty, initialValueChooser.Choose(x => x.EntityId));

            propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
        }

        public static readonly string NamePropertyName = TypeUtil.GetPropertyName<Location>(x => x.Name);
        public Guid EntityId {
            get => entityIdProperty.Value;
	        // The value is round-tripped through its string form, which produces an equal Guid.
	        set => entityIdProperty.Value = new Guid( value.ToString());
        }
        public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<Location>(x => x.EntityId);

        public string Name
        {
            get => nameProperty.Value;
            set => nameProperty.Value = value;
        }
        #region Private Helper Classes

        /// <summary>
        /// A plain ILocation that carries the starting values for the delegate chooser.
        /// </summary>
        private class Initializer : ILocation
        {
            public Guid EntityId { get; set; }
            public string Name { get; set; }
        }

        #endregion

        public bool IsChanged() {
            return propertyFactory.IsChanged();
        }

        public bool IsChanged(string propertyName) {
            return propertyFactory.IsChanged(propertyName);
        }

        public void ResetIsChanged() {
            propertyFactory.ResetIsChanged();
        }

        public override string ToString() {
            return nameProperty.Value;
        }

        /// <summary>
        /// Writes the moniker, then the version, then the factory's properties, in that order.
        /// </summary>
        public void Serialize(ISerializer serializer) {
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }
    }
}
