/*
 * Models a field's editable label and tooltip, identified by a key and a field name that stay
 * fixed. Each constructor gathers starting values from an IFieldLabel source and hands them to
 * CtorHelper. CtorHelper creates the four string properties through a PropertyFactory that is
 * wired to the change event. Serialize writes the moniker, the version and the four values under
 * their property names. The IObjectSource constructor reads them back through a
 * DeserializerValueChooser.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using Resources = ValbeLia.IxtadorCore.Properties.Resources;

namespace ValbeLia.IxtadorCore.Domain.Model
{
    public class FieldLabelConstants
    {
        /// <summary>
        /// Upper limits used in the tooltips below. Nothing in this file cuts a label or tooltip
        /// down to these lengths.
        /// </summary>
        public const int LabelMaxLength = 20; 
        public const int ToolTipMaxLength = 40;
    }

    public class FieldLabel : NotifyPropertyChanged, IFieldLabel, ISerializable
    {
        /// <summary>
        /// Passes LabelMaxLength, 20, into the resource format text on every read. It is not backed
        /// by a Property, so no change event is raised for it.
        /// </summary>
        public string LabelMaxLengthToolTip { get { return string.Format(Resources.FieldLabelMaxLabelLengthToolTip,FieldLabelConstants.LabelMaxLength); }  }
        public string ToolTipMaxLengthToolTip { get { return string.Format(Resources.FieldLabelMaxToolTipLengthToolTip, FieldLabelConstants.ToolTipMaxLength); } }
        /// <summary>
        /// Serialize writes these as the record's name and version.
        /// </summary>
        public const string Moniker = "FieldLabel";
        public const string VersionValue = "1.0";
        private Property<string> fieldKeyProperty;
        private Property<string> fieldNameProperty;
        private Property<string> labelProperty;
        private Property<string> toolTipProperty;
        private PropertyFactory<FieldLabel> propertyFactory;
        /// <summary>
        /// Serialize writes each value under these names, so renaming a property also changes the
        /// key its value is stored under.
        /// </summary>
        private static readonly string FieldKeyPropertyName = TypeUtil.GetPropertyName<FieldLabel>(x => x.FieldKey);
        private static readonly string FieldNamePropertyName = TypeUtil.GetPropertyName<FieldLabel>(x => x.FieldName);
        private static readonly string LabelPropertyName = TypeUtil.GetPropertyName<FieldLabel>(x => x.Label);
        private static readonly string ToolTipPropertyName = TypeUtil.GetPropertyName<FieldLabel>(x => x.ToolTip);

        public FieldLabel(string key, string fieldName, string label, string toolTip)
        {
            // Initializer holds the raw arguments, and CtorHelper asks the chooser for each value
            // through a lambda over IFieldLabel.
            var valueInitializer =
                new Initializer
                {
                    FieldKey = key,
                    FieldName = fieldName,
                    Label = label,
                    ToolTip = toolTip
                };
            this.CtorHelper(new DelegateValueChooser<IFieldLabel>(valueInitializer));
        }

        /// <summary>
        /// Copies values one by one. A null other throws NullReferenceException.
        /// </summary>
        public FieldLabel(IFieldLabel other)
        {
            // Strings are immutable, so the copy shares no state with other that can change later.
            var valueInitializer =
                new Initializer
                {
                    FieldKey = other.FieldKey,
                    FieldName = other.FieldName,
                    Label = other.Label,
                    ToolTip = other.ToolTip
                };
            this.CtorHelper(new DelegateValueChooser<IFieldLabel>(valueInitializer));
        }

        /// <summary>
        /// Unlike WideBandNormDataPoint, this constructor does not check the version it reads.
        /// </summary>
        public FieldLabel(IObjectSource objectSource)
        {
            // Unlike WideBandNormDataPoint, no ResetIsChanged call follows, so the changed flags
            // are left as the factory sets them.
            this.CtorHelper(new DeserializerValueChooser<IFieldLabel>(objectSource));
        }

        /// <summary>
        /// Each constructor must call this once. It creates the factory and assigns all four
        /// property fields, and the getters would throw NullReferenceException before that.
        /// </summary>
        private void CtorHelper(IValueChooser<IFieldLabel> initialValueChooser)
        {
            // Property changes are passed on to OnPropertyChangedEvent, so WPF bindings get
            // updated.
            this.propertyFactory = new PropertyFactory<FieldLabel>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty<string>(
                FieldKeyPropertyName,
                out this.fieldKeyProperty,
                initialValueChooser.Choose(x => x.FieldKey));

            this.propertyFactory.CreateProperty<string>(
                FieldNamePropertyName,
                out this.fieldNameProperty,
                initialValueChooser.Choose(x => x.FieldName));

            this.propertyFactory.CreateProperty<string>(
                LabelPropertyName,
                out this.labelProperty,
                initialValueChooser.Choose(x => x.Label));

            this.propertyFactory.CreateProperty<string>(
                ToolTipPropertyName,
                out this.toolTipProperty,
                initialValueChooser.Choose(x => x.ToolTip));
        }

        /// <summary>
        /// FieldKey and FieldName can be read but not set. They can only be given through a
        /// constructor.
        /// </summary>
        public string FieldKey
        {
            // Returns whatever the constructor supplied, which may be null.
            get { return this.fieldKeyProperty.Value; }
        }

        public string FieldName
        {
            get { return this.fieldNameProperty.Value; }
        }

        public string Label
        {
            get { return this.labelProperty.Value; }
            set { this.labelProperty.Value = value; }
        }

        public string ToolTip
        {
            get { return this.toolTipProperty.Value; }
            set { this.toolTipProperty.Value = value; }
        }

        /// <summary>
        /// A null serializer throws here, while WideBandNormDataPoint simply returns.
        /// </summary>
        public void Serialize(ISerializer serializer)
        {
            // The name and version are written before the values, the reverse of the order used by
            // WideBandNormDataPoint.
            serializer.Name = Moniker;
            SerializableUtil.WriteVersion(serializer, VersionValue);
            serializer.WriteValue(FieldKeyPropertyName, this.fieldKeyProperty.Value);
            serializer.WriteValue(FieldNamePropertyName, this.fieldNameProperty.Value);
            serializer.WriteValue(LabelPropertyName, this.labelProperty.Value);
            serializer.WriteValue(ToolTipPropertyName, this.toolTipProperty.Value);
        }

        /// <summary>
        /// Exists only to carry constructor arguments into DelegateValueChooser. It raises no
        /// events and is never handed out.
        /// </summary>
        private class Initializer : IFieldLabel
        {
            public string FieldKey { get; set; }

            public string FieldName { get; set; }

            public string Label { get; set; }

            public string ToolTip { get; set; }
        }
    }
}
