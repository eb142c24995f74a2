#region Using


using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    ///     Quality Control False Alarm Rate value.
    /// </summary>
    public class QcFalseAlarmRate : IQcFalseAlarmRate
    {
        #region Constants

        /// <summary>
        ///     The moniker.
        /// </summary>
        public const string Moniker = "QcFalseAlarmRate";

        /// <summary>
        ///     The version value.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        ///     The value property name
        /// </summary>
        public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<QcFalseAlarmRate>(x => x.Value);

        #endregion

        #region Fields

        /// <summary>
        ///     Value property of Qc False Alarm Rate
        /// </summary>
        private Property<double> valueProperty;

        /// <summary>
        ///     Property factory for Qc False Alarm Rate
        /// </summary>
        private PropertyFactory<QcFalseAlarmRate> propertyFactory;

        #endregion

        #region Constructor

        /// <summary>
        ///     Default constructor.
        /// </summary>
        public QcFalseAlarmRate()
        {
            // A null source leaves the chooser to supply defaults for every property, since there
            // is no instance to copy from.
            CtorHelper(new DelegateValueChooser<QcFalseAlarmRate>(null));
        }

        /// <summary>
        ///     Copy constructor.
        /// </summary>
        /// <param name="other">another Qc False Alarm Rate value</param>
        public QcFalseAlarmRate(QcFalseAlarmRate other)
        {
            // The source is checked for null before the chooser is built, so a null copy fails
            // here and not inside the property factory.
            CtorHelper(new DelegateValueChooser<QcFalseAlarmRate>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        ///     Deserializer constructor.
        /// </summary>
        /// <param name="objectSource">object source</param>
        public QcFalseAlarmRate(IObjectSource objectSource)
        {
            // The version is checked before any property is created, so unsupported data throws
            // before the instance holds any state.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        ///     The ctor helper.
        /// </summary>
        /// <param name="initialValueChooser">The chooser of property values.</param>
        private void CtorHelper(IValueChooser<QcFalseAlarmRate> initialValueChooser)
        {
            // A new factory per instance keeps change flags and serialized properties separate
            // between copies.
            this.propertyFactory = new PropertyFactory<QcFalseAlarmRate>();

            // The property is registered under the name taken from the Value expression, so
            // renaming Value also changes the serialized key.
            this.propertyFactory.CreateProperty(
                ValuePropertyName,
                out valueProperty,
                initialValueChooser.Choose(x => x.Value));
        }

        /// <summary>
        ///     Creates the value chooser.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        /// <returns>The value chooser.</returns>
        /// <exception cref="FrameworkException">newer data could not be deserialized</exception>
        private static IValueChooser<QcFalseAlarmRate> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match with "1.0" is read; any other version string, older or newer, is
            // rejected.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<QcFalseAlarmRate>(objectSource);
            }

            // Each version bump needs a new branch here, or data written by this class at the new
            // version can no longer be read by the old one.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Properties

        /// <summary>
        ///     Gets or sets the value of FalseAlarmRate.
        /// </summary>
        public double Value
        {
            get
            {
                return this.valueProperty.Value;
            }
            set
            {
                this.valueProperty.Value = value;
            }
        }

        #endregion

        #region Public Methods 

        /// <inheritdoc />
        /// <summary>
        ///     Checks if any properties have been changed.
        /// </summary>
        /// <returns>a value indicating whether any properties have been changed</returns>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public bool IsChanged()
        {
            // Reports only changes tracked by the factory, that is, sets made through Value since
            // creation or the last reset.
            return propertyFactory.IsChanged();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Checks if the property has been changed.
        /// </summary>
        /// <param name="propertyName">
        ///     The property name
        /// </param>
        /// <returns>
        ///     The value indicating whether the property has
        ///     been changed.
        /// </returns>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        ///     Resets the property changed flags in child properties.
        /// </summary>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <inheritdoc />
        /// <summary>
        ///     Serializes this instance to the serializer.
        /// </summary>
        /// <param name="serializer">The serializer.</param>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.ISerializable" />
        public void Serialize(ISerializer serializer)
        {
            // A null serializer is silently ignored rather than rejected, unlike the constructors,
            // which verify their arguments.
            if (serializer == null)
            {
                return;
            }

            // Properties are written first; the name and version are set afterwards on the same
            // serializer.
            propertyFactory.Serialize(serializer);

            serializer.Name = Moniker;
            // The version written here must stay equal to the one CreateValueChooser accepts, or
            // this class cannot read its own output.
            SerializableUtil.WriteVersion(serializer, VersionValue);
        }

        #endregion
    }
}
