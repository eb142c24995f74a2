/*
 * Stores the ordered set of patient information options and exposes them for editing, and it can
 * read data saved in an older format. The default and copy constructors hand CtorHelper a
 * DelegateValueChooser over a private Initializer. The deserializing constructor first reads the
 * saved version to pick a value chooser, runs CtorHelper with it, and then lets the chooser adjust
 * the finished object through OnCompletion. CtorHelper creates the one factory-backed options
 * property, substitutes new options when none arrive, and builds the header and a single
 * ordered-options configuration item around the options object. Serialization writes the moniker,
 * version 1.1 and the factory's properties.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.ElreBex.Properties;

namespace ValbeLia.ElreBex.Model.Configuration
{
    public class PatientInformationConfiguration : Configuration, IComponentConfiguration, IPatientInformationConfiguration
    {
        #region  -  Properties  ----------------------------------------------------------------

        public const String Moniker = "PatientInformationConfiguration";
        public const String VersionValue = "1.1";

        /// <summary>
        /// Taken from a lambda, so it follows any rename of the property. It is the key passed to
        /// CreateProperty.
        /// </summary>
        private static readonly String PatientInformationOptionsPropertyName = GetPropertyName(x => x.PatientInformationOptions);
        #endregion

        #region  -  Fields  --------------------------------------------------------------------

        /// <summary>
        /// Created in CtorHelper. Every later member that uses it depends on that having run.
        /// </summary>
        private PropertyFactory<PatientInformationConfiguration> propertyFactory;
        private Property<PatientInformationOptions> patientInformationOptionsProperty;
        #endregion

        #region  -  Methods  -------------------------------------------------------------------

        /// <summary>
        /// Constructor: Default.
        /// </summary>
        public PatientInformationConfiguration()
        {
            // A new options object with its own defaults, so nothing is shared with other
            // instances.
            Initializer initializer = new Initializer
                                      {
                                          PatientInformationOptions = new PatientInformationOptions()
                                      };
            CtorHelper(new DelegateValueChooser<IPatientInformationConfiguration>(initializer));
        }

        /// <summary>
        /// Constructor: Copy.
        /// </summary>
        public PatientInformationConfiguration(PatientInformationConfiguration other)
        {
            // New options are built from other's options rather than reusing the reference, so the
            // copy does not hold other's options object. A null other throws when its options are
            // read.
            Initializer initializer = new Initializer
                                      {
                                          PatientInformationOptions = new PatientInformationOptions(other.PatientInformationOptions)
                                      };
            CtorHelper(new DelegateValueChooser<IPatientInformationConfiguration>(initializer));
        }


        /// <summary>
        /// Constructor: Serializable: Deserialized an object from an object source.
        /// </summary>
        public PatientInformationConfiguration(IObjectSource objectSource)
        {
            // The order matters. The chooser is created from the version first, CtorHelper then
            // creates the property from it, and OnCompletion comes last because it reads the
            // finished options.
            var valueChooser = CreateValueChooser(objectSource);
            CtorHelper(valueChooser);
            valueChooser.OnCompletion(this);
        }


        /// <summary>
        /// Return a new instance of a DeserializerValueChooser based on the version in the object source
        /// </summary>
        private static DeserializerValueChooser<PatientInformationConfiguration> CreateValueChooser(IObjectSource objectSource)
        {
            // Reads the version that Serialize wrote. For example, "1.1" gives a plain
            // DeserializerValueChooser, "1.0" gives the Version10ToVersion11 upgrader, and
            // anything else, such as "2.0", reaches the throw.
            String version = SerializableUtil.ReadVersion(objectSource);
            if (version == VersionValue)
            {
                return new DeserializerValueChooser<PatientInformationConfiguration>(objectSource);
            }
            if (Version10ToVersion11.OldVersionValue == version)
            {
                return new Version10ToVersion11(objectSource);
            }

            // Any version other than 1.1 or 1.0, older or newer, throws with the NewerDataPhrase
            // message.
            throw new FrameworkException(SerializableUtil.NewerDataPhrase, "Patient Information Options");
        }

        /// <summary>
        /// Delegate constructors to perform initialization
        /// </summary>
        private void CtorHelper(IValueChooser<IPatientInformationConfiguration> initialValueChooser)
        {
            propertyFactory = new PropertyFactory<PatientInformationConfiguration>(OnPropertyChangedEvent);
            // The options come from the chooser through ChooseSerializable. The null check that
            // follows gives later code, including OnCompletion, a non-null options object.
            propertyFactory.CreateProperty(PatientInformationOptionsPropertyName, out patientInformationOptionsProperty, initialValueChooser.ChooseSerializable(x => x.PatientInformationOptions));
            if (patientInformationOptionsProperty.Value == null)
            {
                patientInformationOptionsProperty.Value = new PatientInformationOptions();
            }

            #region  -  Configuration Items  ------------------------------------------------------

            Header = Resources.PatientInformationPropertiesPhrase;
            // The item is handed the current options object itself rather than a selector. If the
            // PatientInformationOptions setter later replaces that object, the item keeps the one
            // present at construction.
            var configurationItems = new List<IConfigurationItem>
                                     {
                                         new OrderedOptionsConfigurationItem<PatientInformationConfiguration, PatientInformationOptions>(this, PatientInformationOptions, Resources.PatientInformationOptionsPhrase, Resources.PatientInformationOptionsToolTip)
                                     };

            ConfigurationItems = configurationItems;

            #endregion
        }

        /// <summary>
        /// Assigned only in CtorHelper, on every construction path. Dispose relies on it being
        /// non-null.
        /// </summary>
        public List<IConfigurationItem> ConfigurationItems { get; private set; }
        public String Header { get; private set; }

        #endregion


        public PatientInformationOptions PatientInformationOptions
        {
            get => patientInformationOptionsProperty.Value;
            set => patientInformationOptionsProperty.Value = value;
        }

        /// <summary>
        /// A holder that implements IPatientInformationConfiguration, so DelegateValueChooser can
        /// read the initial options through that interface.
        /// </summary>
        private class Initializer : IPatientInformationConfiguration
        {
            public PatientInformationOptions PatientInformationOptions { get; set; }
        }

        public void Serialize(ISerializer serializer)
        {
            serializer.Name = Moniker;            // All top-level data objects are given the name as their moniker
            // Writes "1.1", the version that CreateValueChooser accepts without conversion.
            SerializableUtil.WriteVersion(serializer, VersionValue);

            propertyFactory.Serialize(serializer);
        }

        /// <summary>
        /// Return true, when any entry is changed.
        /// </summary>
        public bool IsChanged()
        {
            // Reports changes for the options property, the only property created through this
            // factory.
            return propertyFactory.IsChanged();
        }

        /// <summary>
        /// Returns the results of the propertyExpression as a property name.
        /// </summary>
        /// <remarks>
        /// This method provides a quick, easy method to extract the propertyname from a lambda expression, without having to hard-code strings.
        /// IE - we can obtain the property name "TimeAtPeak" from the lambda expression "x = > x.TimeAtPeak
        /// </remarks>
        private static string GetPropertyName (Expression<Func<PatientInformationConfiguration, object>> propertyExpression) => TypeUtil.GetPropertyName(propertyExpression);

        public void ResetIsChanged()
        {
            // Resets change tracking through the same factory that IsChanged queries.
            propertyFactory.ResetIsChanged();
        }

        public void Dispose()
        {
            // The factory is disposed first, then each item is disposed and the list cleared. A
            // repeated call therefore finds no items to dispose again.
            propertyFactory.Dispose();
            ConfigurationItems.ForEach(item => item.Dispose());
            ConfigurationItems.Clear();
        }

        /// <summary>
        /// Reads version 1.0 data through the normal deserializer, then updates one stored value to
        /// its current resource text.
        /// </summary>
        private class Version10ToVersion11 : DeserializerValueChooser<PatientInformationConfiguration>
        {
            #region  -  Properties  ----------------------------------------------------------------

            public const String OldVersionValue = "1.0";

            /// <summary>
            /// The literal tooltip text stored in 1.0 data. Only an exact match of this text is
            /// replaced.
            /// </summary>
            public const String OldFirstNameLastNameTooltip = "[first name], [last name]";

            #endregion

            #region  -  Methods  -------------------------------------------------------------------

            public Version10ToVersion11(IObjectSource objectSource):base(objectSource)
            {
                // The source is checked for null and its version is read again. Creating this
                // chooser over anything other than 1.0 data therefore throws, even when it is
                // created outside CreateValueChooser.
                this.objectSource = ArgumentUtil.VerifyMandatoryArgument(objectSource, nameof(objectSource));
                if (OldVersionValue != SerializableUtil.ReadVersion(this.objectSource))
                {
                    throw new FrameworkException(SerializableUtil.NewerDataPhrase, PatientInformationConfiguration.Moniker);
                }
            }

            public override void OnCompletion(PatientInformationConfiguration configuration)
            {
                // Runs after CtorHelper, so PatientInformationOptions is non-null. Equals compares
                // exactly, so a tooltip that was edited away from the old literal is left
                // unchanged.
                if (configuration.PatientInformationOptions.FirstNameLastName.ToolTip.Equals(OldFirstNameLastNameTooltip))
                {
                    configuration.PatientInformationOptions.FirstNameLastName.ToolTip = Resources.FirstNameLastNameTooltip;
                }
            }

            #endregion
        }
    }
}
