/*
 * Represents a reliability entry with two change-tracked properties, EntityId and Name, created
 * through a PropertyFactory that raises property-changed notifications. The blank, copy and
 * deserializing constructors all go through CtorHelper, differing only in the value chooser that
 * supplies initial values. An empty EntityId is replaced with a new Guid, so every instance ends
 * up with a non-empty id. Change tracking and serialization are delegated to the factory after the
 * moniker and version are written.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.Linq.Expressions;
    using IxtadorCore.Domain.ModelProperties;
    using IxtadorCore.Framework;
    using IxtadorCore.Framework.Property;
    using IxtadorCore.Util;

    public class Reliability : NotifyPropertyChanged, IReliability, IPrincipalCollectionValue<Reliability>, ICustomSerializable, ISerializable, IChanged
    {
        public const string Moniker = "Reliability";
        public const string VersionMoniker = "Version";
        public const string VersionValue = "1.0";

        /// <summary>
        /// Both property names are taken from lambda expressions, so they stay in step with the
        /// property names used for change tracking and serialization.
        /// </summary>
        public static readonly string NamePropertyName = TypeUtil.GetPropertyName((Reliability r) => r.Name);
        public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName((Reliability r) => r.EntityId);

        public event Action<Reliability> OnDelete;

        private Property<string>        nameProperty;
        private Property<Guid>          entityIdProperty;

        private PropertyFactory<Reliability> propertyFactory;

        /// <summary>
        /// Plain holder that the value chooser reads initial values from. In the blank constructor
        /// it supplies Guid.Empty and a null Name.
        /// </summary>
        private class Initializer : IReliability
        {
            public Guid EntityId { get; set; }
            public string Name { get; set; }
        }

        public Reliability()
        {
            var initializer = new Initializer();
            CtorHelper(new DelegateValueChooser<IReliability>(initializer));
        }

        /// <summary>
        /// Copies the other entry's EntityId as well, so the copy shares its id unless that id is
        /// empty. The argument must not be null.
        /// </summary>
        public Reliability(IReliability other)
        {
            var initializer = new Initializer
                              {
                                  EntityId       = other.EntityId,
                                  Name           = other.Name,
                              };
            CtorHelper(new DelegateValueChooser<IReliability>(initializer));
        }

        public Reliability(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IReliability>(objectSource));
        }

        private void CtorHelper(IValueChooser<IReliability> initialValueChooser)
        {
            // The factory must exist before either property is created, and it wires property
            // changes to OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<Reliability>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty, initialValueChooser.Choose(x => x.EntityId));
            // The blank constructor, or a source that yields Guid.Empty, ends up with a freshly
            // generated id here.
            if (entityIdProperty.Value.Equals(Guid.Empty))
            {
                entityIdProperty.Value = Guid.NewGuid();
            }

            propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
        }

        public Guid EntityId
        {
            get => entityIdProperty.Value;
            // ReSharper disable once UnusedMember.Global
            set => entityIdProperty.Value = new Guid(value.ToString());
        }

        public string Name
        {
            get => nameProperty.Value;
            set => nameProperty.Value = value;
        }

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
        /// Returns Name directly, so the result is null when no name was set.
        /// </summary>
        public override string ToString()
        {
            return nameProperty.Value;
        }

        /// <summary>
        /// Writes the element name, then the version "1.0", then the factory's properties, in that
        /// order.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            propertyFactory.Serialize(serializer);
        }
    }
}
