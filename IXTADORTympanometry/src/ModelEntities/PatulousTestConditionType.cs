/*
 * Stores an instrument's test-condition descriptor as three string factory properties: type code,
 * label and short label. The parameterless constructor starts from a chooser with no source, and
 * the object-source constructor reads the values back during deserialization; both build the
 * properties in CtorHelper. Equality, hashing, text and serialization all go through the factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using System;

namespace ValbeLia.IxtadorTympanometry.Domain.ModelEntities
{
    /// <summary>
    /// The condition a patulous tube-function recording was taken under (for example sitting or
    /// lying), as the instrument names it: a type code, a label and a short label. EtfPatulousData
    /// holds it as a property of the same name, so it is written inline and read back through the
    /// object factory under that name.
    /// </summary>
    public class PatulousTestConditionType : ICustomSerializableEx, ISerializable, IDisposable
    {
        public const string Moniker = "PatulousTestConditionType";
        private const string VersionValue = "1.0";

        /// <summary>
        /// Keys under which the three strings are held by the factory and written by Serialize.
        /// </summary>
        private static readonly string TypePropertyName = TypeUtil.GetPropertyName<PatulousTestConditionType>(x => x.Type);
        private static readonly string LabelPropertyName = TypeUtil.GetPropertyName<PatulousTestConditionType>(x => x.Label);
        private static readonly string AbbreviatedLabelPropertyName = TypeUtil.GetPropertyName<PatulousTestConditionType>(x => x.AbbreviatedLabel);

        /// <summary>
        /// No change callback is given, and the class has no change event of its own, so setting a
        /// value notifies no one.
        /// </summary>
        private PropertyFactory<PatulousTestConditionType> propertyFactory;
        private Property<string> typeProperty;
        private Property<string> labelProperty;
        private Property<string> abbreviatedLabelProperty;

        public PatulousTestConditionType()
        {
            // With nothing to copy from, the values are set afterwards through the setters.
            CtorHelper(new DelegateValueChooser<PatulousTestConditionType>(null));
        }

        public PatulousTestConditionType(IObjectSource objectSource)
        {
            // The source goes through the mandatory-argument check before the chooser reads the
            // three strings from it.
            CtorHelper(new DeserializerValueChooser<PatulousTestConditionType>(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        private void CtorHelper(IValueChooser<PatulousTestConditionType> initialValueChooser)
        {
            // Each CreateProperty call fills its out field, so the getters work only after all
            // three calls have run.
            propertyFactory = new PropertyFactory<PatulousTestConditionType>();
            propertyFactory.CreateProperty(TypePropertyName, out typeProperty, initialValueChooser.Choose(x => x.Type));
            propertyFactory.CreateProperty(LabelPropertyName, out labelProperty, initialValueChooser.Choose(x => x.Label));
            propertyFactory.CreateProperty(AbbreviatedLabelPropertyName, out abbreviatedLabelProperty, initialValueChooser.Choose(x => x.AbbreviatedLabel));
        }

        public string Type
        {
            get { return typeProperty.Value; }
            // Stored as given; no check is made against a list of known codes.
            set { typeProperty.Value = value; }
        }

        public string Label
        {
            get { return labelProperty.Value; }
            set { labelProperty.Value = value; }
        }

        public string AbbreviatedLabel
        {
            get { return abbreviatedLabelProperty.Value; }
            set { abbreviatedLabelProperty.Value = value; }
        }

        public void Serialize(ISerializer serializer)
        {
            if (serializer == null)
            {
                // With no serializer nothing is written.
                return;
            }
            // Property values go first; the element name and version are set afterwards.
            propertyFactory.Serialize(serializer);
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(this, obj))
            {
                return true;
            }
            var other = obj as PatulousTestConditionType;
            // Two conditions with the same type, label and short label are equal even as separate
            // instances.
            return other != null && propertyFactory.Equals(other.propertyFactory);
        }

        public override string ToString()
        {
            return propertyFactory.ToString();
        }

        public override int GetHashCode()
        {
            // Hashes the factory state that Equals compares, so changing a label while the object
            // is in a hashed set changes its hash.
            return propertyFactory.GetHashCode();
        }

        public void Dispose()
        {
            propertyFactory.Dispose();
        }
    }
}
