/*
 * Provides a property that holds a current value and also remembers the distinct values it has
 * taken, saving that set to a file with DataContractSerializer. On construction the set is loaded
 * from the path, the current value is added, and the file is rewritten only if the set grew. Each
 * later change of this property's value goes through AddValue, and callers may also add or remove
 * entries directly. The set is exposed as Values through an inner property named after this one
 * with an added "s".
 */
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework.Property
{
    public class PersistentCollectionProperty<TValue> : Property<TValue>
    {
        private string path;
        private Property<HashSet<TValue>> valuesProperty;
        
        public PersistentCollectionProperty(string path, string propertyName) : base(propertyName, default(TValue))
        {
            CtorHelper(this, path, propertyName);
        }

        public PersistentCollectionProperty(string path, string propertyName, TValue initialValue) : base(propertyName, initialValue)
        {
            CtorHelper(this, path, propertyName);
        }

        public PersistentCollectionProperty(string path, string propertyName, IConstraint<TValue> constraint) : base(propertyName, constraint, default(TValue))
        {
            CtorHelper(this, path, propertyName);
        }

        public PersistentCollectionProperty(string path, string propertyName, IConstraint<TValue> constraint, TValue initialValue) : base(propertyName, constraint, initialValue)
        {
            CtorHelper(this, path, propertyName);
        }

        /// <summary>
        /// Shared by all four constructors; it is static and assigns the fields on the instance
        /// passed in, running after the base constructor has set Value.
        /// </summary>
        private static void CtorHelper(PersistentCollectionProperty<TValue> persistentCollectionProperty, string path, string propertyName)
        {
            persistentCollectionProperty.path = ArgumentUtil.VerifyMandatoryArgument(path, "path");
            // The inner property's name is the property name plus "s", so "Server" becomes
            // "Servers"; its starting set is read from the file.
            persistentCollectionProperty.valuesProperty = new Property<HashSet<TValue>>(ArgumentUtil.VerifyMandatoryArgument(propertyName, "propertyName") + "s", Retrieve(path));
            HashSet<TValue> values = persistentCollectionProperty.valuesProperty.Value;
            // HashSet.Add returns false for a value already present, in which case the file is
            // left untouched.
            if (values.Add(persistentCollectionProperty.Value))
            {
                // A new set is stored, so the inner property receives an instance distinct from
                // the one just mutated.
                persistentCollectionProperty.valuesProperty.Value = Store(path, new HashSet<TValue>(values));
            }
            // Changes to the inner set property are forwarded so that listeners of this object
            // learn that Values changed.
            persistentCollectionProperty.valuesProperty.PropertyChanged += persistentCollectionProperty.OnPropertyChangedEvent;
            // Each change to this property can record its new value.
            persistentCollectionProperty.MyPropertyChanged += persistentCollectionProperty.OnMyPropertyChanged;
        }

        public IEnumerable<TValue> Values
        {
            get { return valuesProperty.Value; }
        }

        /// <summary>
        /// Only changes under this property's own name record the value.
        /// </summary>
        private void OnMyPropertyChanged(string propertyName)
        {
            if (Name == propertyName)
                AddValue(Value);
        }

        public void AddValue(TValue newValue)
        {
            // Default values such as null or zero are never recorded.
            if (Equals(newValue, default(TValue)))
                return;

            HashSet<TValue> values = valuesProperty.Value;
            if (values.Add(newValue))
            {
                // The file is rewritten before the inner property is updated.
                valuesProperty.Value = Store(path, new HashSet<TValue>(values));
            }
        }

        public void RemoveValue(TValue oldValue)
        {
            // Default values are ignored for removal too, mirroring AddValue.
            if (Equals(oldValue, default(TValue)))
                return;

            HashSet<TValue> values = valuesProperty.Value;
            if (values.Remove(oldValue))
            {
                valuesProperty.Value = Store(path, new HashSet<TValue>(values));
            }
        }

        /// <summary>
        /// A missing file, or content that fails with a SerializationException, yields an empty
        /// set; any other I/O or read error propagates to the caller.
        /// </summary>
        private static HashSet<TValue> Retrieve(string path)
        {
            if (!File.Exists(path))
                return new HashSet<TValue>();

            using (FileStream fileStream = new FileStream(path, FileMode.Open))
            {
                try
                {
                    // A deserialized object that is not a HashSet<TValue> becomes null through the
                    // as-cast and is replaced by an empty set.
                    return new DataContractSerializer(typeof(HashSet<TValue>)).ReadObject(fileStream) as HashSet<TValue>
                           ?? new HashSet<TValue>();
                }
                catch (SerializationException)
                {
                    return new HashSet<TValue>();
                }
            }
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. The set is returned unchanged so the
        /// caller can store and assign in one expression; null skips the file entirely.
        /// </summary>
        private static HashSet<TValue> Store(string path, HashSet<TValue> values)
        {
            if (values == null)
                return null;

            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                new DataContractSerializer(typeof(HashSet<TValue>)).WriteObject(fileStream, values);
            }
            return values;
        }
    }
}
