/*
 * Holds one user-defined field (key, label, value and an enabled flag) as four Property objects
 * created by a PropertyFactory. Both constructors feed CtorHelper an IValueChooser: one wraps the
 * arguments in an Initializer, the other reads from a deserialized IObjectSource. CtorHelper
 * passes OnPropertyChangedEvent to the factory, so the public accessors read and write through the
 * factory-made properties. Serialize writes the moniker, the version and the four values under the
 * same names used to create the properties.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// user data for a user defined field
    /// </summary>
    public class UserDefinedFieldData : NotifyPropertyChanged, IUserDefinedFieldData, ISerializable
    {
        /// <summary>
        /// Set as the serializer's Name at the start of Serialize.
        /// </summary>
        public const string Moniker = "UserDefinedFieldData";
        public const string VersionValue = "1.0";

        private Property<string> fieldKeyProperty;
        private Property<string> labelProperty;
        private Property<string> valueProperty;
        private Property<bool> isEnabledProperty;

        /// <summary>
        /// Derived once from lambda expressions, so each name always matches its property; each
        /// serves as both the factory property name and the serialization key.
        /// </summary>
        private readonly static string FieldKeyPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldData>(x => x.FieldKey);
        private readonly static string LabelPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldData>(x => x.Label);
        private readonly static string ValuePropertyName = TypeUtil.GetPropertyName<UserDefinedFieldData>(x => x.Value);
        private readonly static string IsEnabledPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldData>(x => x.IsEnabled);

        #region Construction
        private PropertyFactory<UserDefinedFieldData> propertyFactory;

        /// <summary>
        /// Packing the arguments into an Initializer lets this path share CtorHelper with
        /// deserialization.
        /// </summary>
        public UserDefinedFieldData(string key, string label, string value, bool isEnabled)
        {
            var initializer = new Initializer
                {
                    FieldKey = key,
                    Label = label,
                    Value = value,
                    IsEnabled = isEnabled
                };

            CtorHelper(new DelegateValueChooser<IUserDefinedFieldData>(initializer));
        }

        public UserDefinedFieldData(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IUserDefinedFieldData>(objectSource));
        }

        /// <summary>
        /// Must run before any accessor is used, because the four Property fields stay null until
        /// CreateProperty assigns them; each initial value comes from the chooser via a selector on
        /// IUserDefinedFieldData.
        /// </summary>
        private void CtorHelper(IValueChooser<IUserDefinedFieldData> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<UserDefinedFieldData>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
                FieldKeyPropertyName,
                out fieldKeyProperty,
                initialValueChooser.Choose(x => x.FieldKey));

            propertyFactory.CreateProperty(
                LabelPropertyName,
                out labelProperty,
                initialValueChooser.Choose(x => x.Label));

            propertyFactory.CreateProperty(
                ValuePropertyName,
                out valueProperty,
                initialValueChooser.Choose(x => x.Value));

            propertyFactory.CreateProperty(
                IsEnabledPropertyName,
                out isEnabledProperty,
                initialValueChooser.Choose(x => x.IsEnabled));
        }

        /// <summary>
        /// A plain carrier of constructor arguments that the delegate chooser reads the initial
        /// values from.
        /// </summary>
        private class Initializer : IUserDefinedFieldData
        {
            public string FieldKey { get; set; }
            public string Label { get; set; }
            public string Value { get; set; }
            public bool IsEnabled { get; set; }
        }

        #endregion

        /// <summary>
        /// Reads and writes go to the Property made in CtorHelper, not to a backing field.
        /// </summary>
        public string FieldKey
        {
            get { return fieldKeyProperty.Value; }
            set { fieldKeyProperty.Value = value; }
        }

        public string Label
        {
            get { return labelProperty.Value; }
            set { labelProperty.Value = value; }
        }

        public string Value
        {
            get { return valueProperty.Value; }
            set { valueProperty.Value = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabledProperty.Value; }
            set { isEnabledProperty.Value = value; }
        }

        /// <summary>
        /// Name and version are written before the four values, which follow in key, label, value,
        /// enabled order.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            serializer.WriteValue(FieldKeyPropertyName, fieldKeyProperty.Value);
            serializer.WriteValue(LabelPropertyName, labelProperty.Value);
            serializer.WriteValue(ValuePropertyName, valueProperty.Value);
            serializer.WriteValue(IsEnabledPropertyName, isEnabledProperty.Value);
        }

        #region IDisposable

        /// <summary>
        /// Releases the factory and, through it, the properties it created.
        /// </summary>
        public void Dispose()
        {
            propertyFactory.Dispose();
        }

        #endregion
    }
}
