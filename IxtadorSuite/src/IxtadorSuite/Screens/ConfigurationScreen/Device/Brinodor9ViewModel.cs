/*
 * Presents the serial number and serial port settings for one device and writes them back to the
 * global configuration. The constructor seeds both properties from the stored device
 * configuration. For the port it builds choices from the ports found on the machine, adding the
 * stored port name when it is not among them. SaveChanges copies the old configuration with the
 * edited values applied, installs the copy and disposes the old one.
 */
using System;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class Brinodor9ViewModel : ViewModel
    {
        /// <summary>
        /// Unlike the port property this is not mapped: its value is the ShortText itself, chosen
        /// from the stored SerialNumbers list.
        /// </summary>
        private readonly ViewModelProperty<ShortText> serialNumberProperty;
        private readonly MappedViewModelProperty<string, ShortText> brinodor9PortNameProperty;
        private const string Brinodor9AutoTymp = "IXTADOR 39 AutoTymp";
        /// <summary>
        /// Both names come from property expressions, so a renamed property keeps its key in step;
        /// for example x =&gt; x.Brinodor9PortName yields "Brinodor9PortName".
        /// </summary>
        public static readonly string PortNamePropertyName = GetPropertyName(x => x.Brinodor9PortName);
        public static readonly string SerialNumberPropertyName = GetPropertyName(x => x.SerialNumber);

        private ViewModelPropertyFactory<Brinodor9ViewModel> propertyFactory;

        public Brinodor9ViewModel()
        {
            Name = Brinodor9AutoTymp;

            Configuration app = Configuration.Instance;
            var brinodor9Configuration = app.Brinodor9Configuration;

            propertyFactory = new ViewModelPropertyFactory<Brinodor9ViewModel>(OnPropertyChangedEvent);

            propertyFactory.CreateProperty
            (
                SerialNumberPropertyName,
                Resources.SerialNumberPhrase,
                Resources.Brinodor9SerialNumberToolTip,
                out serialNumberProperty,
                brinodor9Configuration.SerialNumbers,
                brinodor9Configuration.SerialNumber
            );

            // Each entry pairs a port name (Key) with its description (Value).
            var ports = ValbeLia.IxtadorCore.Util.ComPortManager.GetPortNamesWithDescription();

            // The label shown joins name and description, for example "COM3 - USB Serial", while
            // the mapped value keeps only the port name "COM3".
            var validPorts = ports
                .Select(port => new Tuple<string, ShortText>($"{port.Key} - {port.Value}", new ShortText(port.Key)))
                .ToList();

            // When the stored port is not currently present, it is appended with its bare name as
            // the label, so the saved setting stays selectable and is not lost on save.
            if (validPorts.Find(x => x.Item2.Equals(new ShortText(brinodor9Configuration.Brinodor9PortName))) == null)
            {
                validPorts.Add(new Tuple<string, ShortText>(
                    brinodor9Configuration.Brinodor9PortName,
                    new ShortText(brinodor9Configuration.Brinodor9PortName)
                ));
            }

            if (validPorts.Count < 1)
            {
                //Add empty selection if there are no ports available
                validPorts.Add(new Tuple<string, ShortText>(string.Empty, new ShortText(string.Empty)));
            }

            // This mapper is built per instance from the port list gathered here, and the initial
            // value is the stored port name.
            propertyFactory.CreateProperty
            (
                PortNamePropertyName,
                Resources.PortNamePhrase,
                Resources.Brinodor9PortNameToolTip,
                out brinodor9PortNameProperty,
                new Mapper<string, ShortText>(validPorts),
                new ShortText(brinodor9Configuration.Brinodor9PortName)
            );
        }

        public IViewModelProperty<ShortText> SerialNumber => serialNumberProperty;
        public IViewModelProperty<string> Brinodor9PortName => brinodor9PortNameProperty;

        private static string GetPropertyName(
            System.Linq.Expressions.Expression<Func<Brinodor9ViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The copy constructor keeps every other device setting; only the serial number and port
        /// name are replaced before the old configuration is disposed.
        /// </summary>
        public void SaveChanges()
        {
            Configuration config = Configuration.Instance;
            var oldConfig = config.Brinodor9Configuration;

            config.Brinodor9Configuration =
                new IxtadorSuiteCore.Configuration.Suite.Brinodor9Configuration(oldConfig)
                {
                    SerialNumber = serialNumberProperty.Value,
                    Brinodor9PortName = (string) brinodor9PortNameProperty.MappedValue
                };

            oldConfig.Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
