/*
 * Holds an examiner's entity id, name and license as tracked properties that report changes and
 * can be serialized. Every constructor hands a value chooser to CtorHelper, which builds the
 * property factory and the three properties. The public accessors then read and write those
 * properties. Change tracking and serialization both go through the same factory.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.ModelEntities
{
    public class Examiner : NotifyPropertyChanged, IExaminer, IPrincipalCollectionValue<Examiner>, ICustomSerializable, ISerializable, IChanged
    {
        #region Static

        /// <summary>
        /// These property-name strings are taken from the lambdas. CtorHelper uses them as the keys
        /// of the created properties, and callers can pass them to IsChanged(string).
        /// </summary>
        public static readonly string NamePropertyName = TypeUtil.GetPropertyName<Examiner>(x => x.Name);
        public static readonly string LicensePropertyName = TypeUtil.GetPropertyName<Examiner>(x => x.License);
        public static readonly string EntityIdPropertyName = TypeUtil.GetPropertyName<Examiner>(x => x.EntityId);

        #endregion

        #region Constants

        /// <summary>
        /// Serialize writes Moniker as the serializer name and VersionValue as the version.
        /// </summary>
        public const string Moniker = "Examiner";
        public const string VersionMoniker = "Version";
        public const string VersionValue = "1.0";

        #endregion

        #region Fields

        /// <summary>
        /// The backing properties are filled by CtorHelper through out parameters and stay null
        /// until it runs, so every constructor must call it before any accessor is used.
        /// </summary>
        private Property<string> nameProperty;
        private Property<string> licenseProperty;
        private Property<Guid> entityIdProperty;

        private PropertyFactory<Examiner> propertyFactory;

        #endregion

        #region Constructor

        /// <summary>
        /// The Initializer keeps its defaults, so EntityId starts as Guid.Empty and Name and
        /// License start as null.
        /// </summary>
        public Examiner()
        {
            var initializer = new Initializer();

            CtorHelper(new DelegateValueChooser<IExaminer>(initializer));
        }

        /// <summary>
        /// Copies the three values from other into an Initializer. A null other throws
        /// NullReferenceException on the first read.
        /// </summary>
        public Examiner(IExaminer other)
        {
            var initializer = new Initializer
            {
                EntityId = other.EntityId,
                Name = other.Name,
                License = other.License
            };

            CtorHelper(new DelegateValueChooser<IExaminer>(initializer));
        }

        /// <summary>
        /// Initial values come from objectSource through a DeserializerValueChooser instead of an
        /// Initializer.
        /// </summary>
        public Examiner(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IExaminer>(objectSource));
        }

        #endregion

        #region Event

        public event Action<Examiner> OnDelete;

        #endregion

        #region Publics

        public Guid EntityId
        {
            get { return entityIdProperty.Value; }
            // Parses the string form of value, which yields a Guid equal to value.
            set { entityIdProperty.Value = new Guid(value.ToString()); }
        }

        public string Name
        {
            get { return nameProperty.Value; }
            set { nameProperty.Value = value; }
        }

        public string License
        {
            get { return licenseProperty.Value; }
            set { licenseProperty.Value = value; }
        }

        /// <summary>
        /// Determines whether [is changed].
        /// </summary>
        /// <returns><c>true</c> if [is changed]; otherwise, <c>false</c>.</returns>
        public bool IsChanged()
        {
            // True when the factory reports that any of its properties changed since the last
            // ResetIsChanged.
            return propertyFactory.IsChanged();
        }


        /// <summary>
        /// Determines whether [is changed] [the specified property name].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        /// <returns><c>true</c> if [is changed] [the specified property name]; otherwise, <c>false</c>.</returns>
        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the is changed.
        /// </summary>
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Returns Name, so an examiner built with the default constructor yields null here.
            return nameProperty.Value;
        }

        #endregion

        #region ISerializer

        public void Serialize(ISerializer serializer)
        {
            // Sets the element name and writes the version before the factory writes each
            // property.
            serializer.Name = Moniker;

            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        #endregion

        #region Nested Type

        /// <summary>
        /// This plain IExaminer only carries the initial values to DelegateValueChooser.
        /// </summary>
        private class Initializer : IExaminer
        {
            public Guid EntityId { get; set; }
            public string Name { get; set; }
            public string License { get; set; }
        }

        #endregion

        #region Helper

        private void CtorHelper(IValueChooser<IExaminer> initialValueChooser)
        {
            // The factory is given OnPropertyChangedEvent as its callback, so change notifications
            // from the three properties go through the base class.
            propertyFactory = new PropertyFactory<Examiner>(OnPropertyChangedEvent);

            // Each property is registered under its name, with the initial value the chooser picks
            // for the matching IExaminer member, in the order EntityId, Name, License.
            propertyFactory.CreateProperty(EntityIdPropertyName, out entityIdProperty, initialValueChooser.Choose(x => x.EntityId));
            propertyFactory.CreateProperty(NamePropertyName, out nameProperty, initialValueChooser.Choose(x => x.Name));
            propertyFactory.CreateProperty(LicensePropertyName, out licenseProperty, initialValueChooser.Choose(x => x.License));
        }

        #endregion
    }
}
