/*
 * Holds an admittance status and a pressure as two framework properties owned by a
 * PropertyFactory. All three constructors go through CtorHelper and differ only in where the
 * initial values come from: explicit arguments, another IEtfShift, or a deserialization source.
 * Equality, hashing, ToString, serialization and disposal all delegate to the factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using System;
using System.Linq.Expressions;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    public class EtfShift : ISerializable, IEtfShift, IDisposable
    {
        #region Fields
        private Property<AdmittanceStatus> admittanceProperty;
        private Property<Pressure> pressureProperty;
        private PropertyFactory<EtfShift> propertyFactory;
        /// <summary>
        /// This exact text is written as the serializer name, spelled as it stands.
        /// </summary>
        public const string Moniker = @"EftShift";
        /// <summary>
        /// This version string is written after the properties in Serialize.
        /// </summary>
        private const string VersionValue = @"1.0";
        #endregion

        #region Ctors/Dtors
        #region Test initializer ctor

        /// <summary>
        /// The arguments are wrapped in the private Initializer, so they take the same
        /// value-chooser path as the copy constructor.
        /// </summary>
        public EtfShift(AdmittanceStatus admittance, Pressure pressure)
        {
            Initializer initializer = new Initializer()
            {
                Admittance = admittance,
                Pressure = pressure
            };
            CtorHelper(new DelegateValueChooser<IEtfShift>(initializer));
        }
        #endregion

        #region Copy ctor

        public EtfShift(IEtfShift other)
        {
            // The source goes through VerifyMandatoryArgument before any property is created.
            CtorHelper(new DelegateValueChooser<IEtfShift>(ArgumentUtil.VerifyMandatoryArgument(other, @"other")));
        }
        #endregion

        #region ISerializable ctor

        public EtfShift(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IEtfShift>(ArgumentUtil.VerifyMandatoryArgument(objectSource, @"objectSource")));
        }
        #endregion
        #endregion

        #region Private methods
        private void CtorHelper(IValueChooser<IEtfShift> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<EtfShift>();
            // The names come from the static fields below. These are initialized when the type is
            // initialized, so they are set before any constructor runs.
            propertyFactory.CreateProperty(AdmittancePropertyName, out admittanceProperty, initialValueChooser.Choose(x => x.Admittance));
            propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty, initialValueChooser.Choose(x => x.Pressure));
        }
        #endregion

        #region IEtfShift

        public AdmittanceStatus Admittance
        {
            get { return admittanceProperty.Value; }
            set { admittanceProperty.Value = value; }
        }

        public Pressure Pressure
        {
            get { return pressureProperty.Value; }
            set { pressureProperty.Value = value; }
        }
        #endregion

        #region Implementation of ISerializable

        /// <summary>
        /// Serializes this instance using the supplied <paramref name="serializer"/>.
        /// </summary>
        /// <remarks>
        /// This method will be called when serializing instances of the <see cref="EtfShift"/> type.
        /// </remarks>
        /// <param name="serializer">Serializer to use when serializing this instance. May be <c>null</c> in which case
        /// this method will simply return.</param>
        /// <seealso cref="ISerializable"/>
        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                return;
            }
            // The properties are written first; the moniker and version are set on the serializer
            // afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }
        #endregion
        #region Overrides of Object

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            // Only EtfShift instances can be equal. Another IEtfShift, such as an Initializer,
            // never compares equal.
            EtfShift otherInstance = obj as EtfShift;
            return otherInstance != null &&
                    propertyFactory.Equals(otherInstance.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            return propertyFactory.GetHashCode();
        }
        #endregion

        #region Overrides of IDisposable

        /// <see cref="IDisposable"/>
        public void Dispose()
        {
            // This releases the property factory that backs both properties.
            propertyFactory.Dispose();
        }
        #endregion

        #region Private fields
        /// <summary>
        /// The names are taken from lambda expressions, so they follow renames of the properties
        /// they key in CtorHelper.
        /// </summary>
        private static readonly string AdmittancePropertyName = TypeUtil.GetPropertyName<EtfShift>(x => x.Admittance);
        private static readonly string PressurePropertyName = TypeUtil.GetPropertyName<EtfShift>(x => x.Pressure);
        #endregion

        #region Private classes
        /// <summary>
        /// A plain auto-property carrier that lets explicit arguments act as an IEtfShift source
        /// for the value chooser.
        /// </summary>
        private class Initializer : IEtfShift
        {
            #region Implementation of IEtfShift

            public AdmittanceStatus Admittance { get; set; }
            public Pressure Pressure { get; set; }
            #endregion
        }
        #endregion
    }
}
