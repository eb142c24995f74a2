#region Using


using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

#endregion

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    /// <summary>
    /// Quality Control Time Per Trial value.
    /// </summary>
    public class QcTimePerTrial : IQcTimePerTrial
    {
        #region Constants

        /// <summary>
        /// The moniker.
        /// </summary>
        public const string Moniker = "QcTimePerTrial";

        /// <summary>
        /// The version value.
        /// </summary>
        public const string VersionValue = "1.0";

        /// <summary>
        /// The value property name
        /// </summary>
        public static readonly string ValuePropertyName = TypeUtil.GetPropertyName<QcTimePerTrial>(x => x.Value);

        #endregion

        #region Fields

        /// <summary>
        /// Value property of Qc Time Per Trial
        /// </summary>
        private Property<double> valueProperty;

        /// <summary>
        /// Property factory for Qc Time Per Trial
        /// </summary>
        private PropertyFactory<QcTimePerTrial> propertyFactory;

        #endregion

        #region Constructor

        /// <summary>
        /// Default constructor.
        /// </summary>
        public QcTimePerTrial()
        {
            // A null source leaves the chooser to supply defaults for every property, since there
            // is no instance to copy from.
            CtorHelper(new DelegateValueChooser<QcTimePerTrial>(null));
        }

        /// <summary>
        /// Copy constructor.
        /// </summary>
        /// <param name="other">another Qc Time Per Trial value</param>
        public QcTimePerTrial(QcTimePerTrial other)
        {
            // The source is checked for null before the chooser is built, so a null copy fails
            // here and not inside the property factory.
            CtorHelper(new DelegateValueChooser<QcTimePerTrial>(ArgumentUtil.VerifyMandatoryArgument(other, "other")));
        }

        /// <summary>
        /// Deserializer constructor.
        /// </summary>
        /// <param name="objectSource">object source</param>
        public QcTimePerTrial(IObjectSource objectSource)
        {
            // The version is checked before any property is created, so unsupported data throws
            // before the instance holds any state.
            CtorHelper(CreateValueChooser(ArgumentUtil.VerifyMandatoryArgument(objectSource, "objectSource")));
        }

        /// <summary>
        /// The ctor helper.
        /// </summary>
        /// <param name="initialValueChooser">The chooser of property values.</param>
        private void CtorHelper(IValueChooser<QcTimePerTrial> initialValueChooser)
        {
            // A new factory per instance keeps change flags and serialized properties separate
            // between copies.
            this.propertyFactory = new PropertyFactory<QcTimePerTrial>();

            // The property is registered under the name taken from the Value expression, so
            // renaming Value also changes the serialized key.
            this.propertyFactory.CreateProperty(
                                               ValuePropertyName,
                                               out valueProperty,
                                               initialValueChooser.Choose(x => x.Value));
        }

        /// <summary>
        /// Creates the value chooser.
        /// </summary>
        /// <param name="objectSource">The object source.</param>
        /// <returns>The value chooser.</returns>
        /// <exception cref="FrameworkException">newer data could not be deserialized</exception>
        private static IValueChooser<QcTimePerTrial> CreateValueChooser(IObjectSource objectSource)
        {
            // Only an exact match with "1.0" is read; any other version string, older or newer, is
            // rejected.
            if (SerializableUtil.ReadVersion(objectSource) == VersionValue)
            {
                return new DeserializerValueChooser<QcTimePerTrial>(objectSource);
            }

            // Each version bump needs a new branch here, or data written by this class at the new
            // version can no longer be read by the old one.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, Moniker);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the value of Time Per trial.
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
        /// <summary>
        /// Checks if any properties have been changed.
        /// </summary>
        /// <returns>a value indicating whether any properties have been changed</returns>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public bool IsChanged()
        {
            // Reports only changes tracked by the factory, that is, sets made through Value since
            // creation or the last reset.
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Checks if the property has been changed.
        /// </summary>
        /// <param name="propertyName">
        /// The property name
        /// </param>
        /// <returns>
        /// The value indicating whether the property has
        /// been changed.
        /// </returns>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public bool IsChanged(string propertyName)
        {
            return propertyFactory.IsChanged(propertyName);
        }

        /// <summary>
        /// Resets the property changed flags in child properties.
        /// </summary>
        /// <seealso cref="T:ValbeLia.IxtadorCore.Framework.IChanged" />
        public void ResetIsChanged()
        {
            propertyFactory.ResetIsChanged();
        }

        /// <summary>
        /// Serializes this instance to the serializer.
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
