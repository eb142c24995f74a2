/*
 * Lets the user edit IXTADOR Corti device settings: serial number, port name, whether erasing
 * tests needs confirmation, and which patient fields act as the two identifiers. The constructor
 * reads Configuration.Instance.CortiConfiguration and builds a port choice list that is never
 * empty. If no port is stored, it writes an empty port name back into that configuration. It then
 * creates five properties through a factory wired to this view model's change event. SaveChanges
 * replaces the whole CortiConfiguration with a new object built from the current property values
 * and disposes the old one.
 */
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class CortiViewModel : ViewModel
    {
        public static readonly string PortNamePropertyName = "PortName";
        private ViewModelProperty<ShortText> serialNumberProperty;
        public static readonly string SerialNumberPropertyName = "SerialNumber";
        private ViewModelProperty<string> portNameProperty;
        public static readonly string ConfirmationToEraseTestsPropertyName = "RequireConfirmationToEraseTests";
        private ViewModelProperty<bool> confirmationToEraseTestsProperty;
        public static readonly string Identifier1FieldPropertyName = "Identifier1Field";
        private ViewModelProperty<FieldNames> identifier1FieldProperty;
        public static readonly string Identifier2FieldPropertyName = "Identifier2Field";
        private ViewModelProperty<FieldNames> identifier2FieldProperty;
        private const string CortiDevice = "IXTADOR Corti";

        private ViewModelPropertyFactory<CortiViewModel> propertyFactory;

        public CortiViewModel()
        {
            Name = CortiDevice;

            var config = Configuration.Instance.CortiConfiguration;

            // The port list holds at most the one configured port. For example, "COM3" gives
            // ["COM3"], while null or "" gives no entry here.
            var portName = config.PortName;
            var portNameValues = new List<String>();
            if (!String.IsNullOrEmpty(portName))
            {
                portNameValues.Add(portName);
            }

            // True only when the configured port was null or empty; an empty string is then added
            // so the choice list always has one entry.
            if (!portNameValues.Any())
            {
                portNameValues.Add(String.Empty);
            }

            // Same condition that produced the empty-string entry, so here PortName becomes "".
            // This changes the shared configuration before any save.
            if (String.IsNullOrEmpty(config.PortName))
            {
                config.PortName = portNameValues.FirstOrDefault();
            }

            propertyFactory = new ViewModelPropertyFactory<CortiViewModel>(OnPropertyChangedEvent);
            // Choices come from the stored SerialNumbers list, and the initial selection is the
            // stored SerialNumber.
            propertyFactory.CreateProperty(
                SerialNumberPropertyName,
                Resources.SerialNumberPhrase,
                Resources.SerialNumberPhrase,
                out serialNumberProperty,
                config.SerialNumbers,
                config.SerialNumber);

            propertyFactory.CreateProperty(
                PortNamePropertyName,
                Resources.PortNamePhrase,
                Resources.PortNamePhrase,
                out portNameProperty,
                portNameValues,
                config.PortName);

            // A bool property takes no choice list.
            propertyFactory.CreateProperty(
                ConfirmationToEraseTestsPropertyName,
                Resources.RequireConfirmationToEraseTestsPhrase,
                Resources.RequireConfirmationToEraseTestsPhrase,
                out confirmationToEraseTestsProperty,
                config.RequireConfirmationToEraseTests);

            // Copies the configurable field names into one new list that both identifier
            // properties receive as their choices.
            var identifierFieldNames=new List<FieldNames>();
            identifierFieldNames.AddRange(CortiConfiguration.ConfigurableIdentifierFieldNames);
            // The stored key is converted to a FieldNames through FieldNamesConverter, with
            // FirstName passed as the second argument; the second identifier passes LastName
            // instead.
            propertyFactory.CreateProperty(
                Identifier1FieldPropertyName,
                Resources.Identifier1Phrase,
                Resources.Identifier1Phrase,
                out identifier1FieldProperty,
                identifierFieldNames,
                FieldNamesConverter.ConvertFieldNameKey(config.Identifier1FieldKey, FieldNames.FirstName));

            propertyFactory.CreateProperty(
                Identifier2FieldPropertyName,
                Resources.Identifier2Phrase,
                Resources.Identifier2Phrase,
                out identifier2FieldProperty,
                identifierFieldNames,
                FieldNamesConverter.ConvertFieldNameKey(config.Identifier2FieldKey, FieldNames.LastName));
        }

        public IViewModelProperty<ShortText> SerialNumber
        {
            get { return serialNumberProperty; }
        }

        public IViewModelProperty<string> PortName
        {
            get { return portNameProperty; }
        }

        public IViewModelProperty<bool> RequireConfirmationToEraseTests
        {
            get { return confirmationToEraseTestsProperty; }
        }

        public IViewModelProperty<FieldNames> Identifier1Field
        {
            get { return identifier1FieldProperty; }
        }

        public IViewModelProperty<FieldNames> Identifier2Field
        {
            get { return identifier2FieldProperty; }
        }

        public void SaveChanges()
        {
            // The old instance is captured before the replacement so it can still be disposed
            // afterwards.
            var config = Configuration.Instance.CortiConfiguration;

            // Only these five members are set. Any other member of the new CortiConfiguration,
            // such as SerialNumbers, keeps what its parameterless constructor gives. Identifier
            // choices are stored by their Key.
            Configuration.Instance.CortiConfiguration = new CortiConfiguration()
            {
                SerialNumber = SerialNumber.Value,
                PortName = PortName.Value,
                RequireConfirmationToEraseTests = RequireConfirmationToEraseTests.Value,
                Identifier1FieldKey = identifier1FieldProperty.Value.Key,
                Identifier2FieldKey = identifier2FieldProperty.Value.Key,
            };
            // Runs after the swap, so Configuration.Instance is never left pointing at the
            // disposed object.
            config.Dispose();
        }

        /// <summary>
        /// Base view model first, then the factory that created the five properties.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
