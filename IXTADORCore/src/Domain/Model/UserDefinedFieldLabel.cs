/*
 * Holds a user-defined field's key, name, label, tool tip and enabled flag as factory properties
 * that raise change notification when set. The three constructors take explicit values, a copy of
 * another label, or a stored object source, and each one passes a value chooser to CtorHelper,
 * which creates every property. Serialize writes the moniker and version, then each value under
 * the property name that the object-source constructor reads back. Two read-only properties format
 * the length limits into localized tool-tip text.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    /// <summary>
    /// label for a user defined field
    /// </summary>
    public class UserDefinedFieldLabel : NotifyPropertyChanged, IUserDefinedFieldLabel, ISerializable
    {
        /// <summary>
        /// Serialize writes Moniker and VersionValue at the start of each record, so changing
        /// either changes the stored format.
        /// </summary>
        public const string Moniker = "UserDefinedFieldLabel";
        public const string VersionValue = "1.0";

        /// <summary>
        /// These limits appear only in the tool-tip text below. Nothing in this class enforces them
        /// on Label or ToolTip.
        /// </summary>
        private const int LabelMaxLength = 20;
        private const int ToolTipMaxLength = 40;

        /// <summary>
        /// These fields are not readonly because CtorHelper, a method rather than a constructor,
        /// assigns them through out arguments.
        /// </summary>
        private Property<string> fieldKeyProperty;
        private Property<string> fieldNameProperty;
        private Property<string> labelProperty;
        private Property<string> toolTipProperty;
        private Property<bool> isEnabledProperty;

        /// <summary>
        /// Each name is taken from a lambda, so renaming a property also renames its serialized key
        /// and its change notification.
        /// </summary>
        private readonly static string FieldKeyPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldLabel>(x => x.FieldKey);
        private readonly static string FieldNamePropertyName = TypeUtil.GetPropertyName<UserDefinedFieldLabel>(x => x.FieldName);
        private readonly static string LabelPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldLabel>(x => x.Label);
        private readonly static string ToolTipPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldLabel>(x => x.ToolTip);
        private readonly static string IsEnabledPropertyName = TypeUtil.GetPropertyName<UserDefinedFieldLabel>(x => x.IsEnabled);

        #region Construction
        /// <summary>
        /// Created in CtorHelper; until then every property accessor would fail, so each
        /// constructor calls CtorHelper before returning.
        /// </summary>
        private PropertyFactory<UserDefinedFieldLabel> propertyFactory;

        /// <summary>
        /// The arguments go into an Initializer, so construction from values follows the same
        /// CtorHelper path as copying and deserialization.
        /// </summary>
        public UserDefinedFieldLabel(string key, string fieldName, string label, string toolTip, bool isEnabled)
        {
            var initializer = new Initializer
                {
                    FieldKey = key,
                    FieldName = fieldName,
                    Label = label,
                    ToolTip = toolTip,
                    IsEnabled = isEnabled
                };

            CtorHelper(new DelegateValueChooser<IUserDefinedFieldLabel>(initializer));
        }

        /// <summary>
        /// Copies the values from other into new properties, so the two objects do not share
        /// property state afterwards. A null other fails here.
        /// </summary>
        public UserDefinedFieldLabel(IUserDefinedFieldLabel other)
        {
            var initializer = new Initializer
            {
                FieldKey = other.FieldKey,
                FieldName = other.FieldName,
                Label = other.Label,
                ToolTip = other.ToolTip,
                IsEnabled = other.IsEnabled
            };

            CtorHelper(new DelegateValueChooser<IUserDefinedFieldLabel>(initializer));
        }

        /// <summary>
        /// The deserializer chooser reads each value under the names that Serialize writes.
        /// </summary>
        public UserDefinedFieldLabel(IObjectSource objectSource)
        {
            CtorHelper(new DeserializerValueChooser<IUserDefinedFieldLabel>(objectSource));
        }

        private void CtorHelper(IValueChooser<IUserDefinedFieldLabel> initialValueChooser)
        {
            // The factory takes OnPropertyChangedEvent, so every property it creates raises change
            // notification without passing the callback to each CreateProperty call.
            propertyFactory = new PropertyFactory<UserDefinedFieldLabel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty(
                FieldKeyPropertyName,
                out fieldKeyProperty,
                initialValueChooser.Choose(x => x.FieldKey));

            propertyFactory.CreateProperty(
                FieldNamePropertyName,
                out fieldNameProperty,
                initialValueChooser.Choose(x => x.FieldName));

            propertyFactory.CreateProperty(
                LabelPropertyName,
                out labelProperty,
                initialValueChooser.Choose(x => x.Label));

            propertyFactory.CreateProperty(
                ToolTipPropertyName,
                out toolTipProperty,
                initialValueChooser.Choose(x => x.ToolTip));

            propertyFactory.CreateProperty(
                IsEnabledPropertyName,
                out isEnabledProperty,
                initialValueChooser.Choose(x => x.IsEnabled));
        }

        /// <summary>
        /// Implements the label interface, so a DelegateValueChooser can read constructor arguments
        /// just as it reads another label.
        /// </summary>
        private class Initializer : IUserDefinedFieldLabel
        {
            public string FieldKey { get; set; }
            public string FieldName { get; set; }
            public string Label { get; set; }
            public string ToolTip { get; set; }
            public bool IsEnabled { get; set; }
        }

        #endregion

        /// <summary>
        /// Fills the length limit into the resource text, for example 20 for the label.
        /// </summary>
        public string LabelMaxLengthToolTip
        {
            get { return string.Format(Properties.Resources.FieldLabelMaxLabelLengthToolTip, LabelMaxLength); }
        }

        public string ToolTipMaxLengthToolTip
        {
            // With a resource text such as "Max {0} characters", this gives "Max 40 characters".
            // If the text has no placeholder, it comes back unchanged.
            get { return string.Format(Properties.Resources.FieldLabelMaxToolTipLengthToolTip, ToolTipMaxLength); }
        }

        /// <summary>
        /// FieldKey and FieldName have no setters, so they are fixed once constructed.
        /// </summary>
        public string FieldKey { get { return fieldKeyProperty.Value; } }

        /// <summary>
        /// Only the constructors set FieldName, whether from an argument, from another label, or
        /// from stored data.
        /// </summary>
        public string FieldName { get { return fieldNameProperty.Value; } }

        public string Label
        {
            get { return labelProperty.Value; }
            set { labelProperty.Value = value; }
        }

        public string ToolTip
        {
            get { return toolTipProperty.Value; }
            set { toolTipProperty.Value = value; }
        }

        public bool IsEnabled
        {
            get { return isEnabledProperty.Value; }
            set { isEnabledProperty.Value = value; }
        }

        /// <summary>
        /// FieldKey and FieldName are written too, so they come back through the object-source
        /// constructor.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // The name and version are set before any value is written. A null serializer throws
            // here.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);

            serializer.WriteValue(FieldKeyPropertyName, fieldKeyProperty.Value);
            serializer.WriteValue(FieldNamePropertyName, fieldNameProperty.Value);
            serializer.WriteValue(LabelPropertyName, labelProperty.Value);
            serializer.WriteValue(ToolTipPropertyName, toolTipProperty.Value);
            serializer.WriteValue(IsEnabledPropertyName, isEnabledProperty.Value);
        }
    }
}
