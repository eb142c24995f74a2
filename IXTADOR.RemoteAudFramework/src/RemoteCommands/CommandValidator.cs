/*
 * Checks XML command documents against one XSD schema and reports the outcome as a text message
 * through CommandExecutingEvent whenever an event aggregator was supplied.
 */
using System.IO;
using IXTADOR.RemoteAudFramework.Events;
using Microsoft.Practices.Prism.PubSubEvents;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml;

namespace IXTADOR.RemoteAudFramework.RemoteCommands
{
    public class CommandValidator
    {
        private XmlSchemaSet commandSchema;

        private IEventAggregator eventAggregator;

        private string xsdPath = string.Empty;

        /// <summary>
        /// When isStringData is true, axsdPath holds the schema text itself and is read through a
        /// StringReader; otherwise it is a path or URI passed to XmlReader.Create. This constructor
        /// sets no aggregator, so ValidateCommand publishes no messages.
        /// </summary>
        public CommandValidator(string axsdPath, bool isStringData = false)
        {
            xsdPath = axsdPath;
            commandSchema = new XmlSchemaSet();

            if (isStringData)
            {
                commandSchema.Add(string.Empty, XmlReader.Create(new StringReader(axsdPath)));
            }
            else
            {
                commandSchema.Add(string.Empty, XmlReader.Create(xsdPath));
            }
        }

        public CommandValidator(string axsdPath, IEventAggregator aeventAggregator, bool isStringData = false)
        {
            this.eventAggregator = aeventAggregator;
            this.xsdPath = axsdPath;
            commandSchema = new XmlSchemaSet();
            if (isStringData)
            {
                commandSchema.Add(string.Empty, XmlReader.Create(new StringReader(axsdPath)));
            }
            else
            {
                commandSchema.Add(string.Empty, XmlReader.Create(xsdPath));
            }
        }

        private void Broadcast(string msg)
        {
            if (this.eventAggregator != null)
            {
                this.eventAggregator.GetEvent<CommandExecutingEvent>().Publish(msg);
            }
        }

        public bool ValidateCommand(XDocument command)
        {
            bool isValid = true;
            string error = string.Empty;

            // Because a handler is supplied, validation problems reach the handler instead of
            // throwing. Each event sets isValid to false, and only the last message is kept. The
            // true argument adds schema info to the validated nodes.
            command.Validate(commandSchema,
                (o, e) =>
                {
                    isValid = false;
                    error = e.Message;
                }
                , true);

            // The result is both published, when an aggregator exists, and returned to the caller.
            if (isValid)
            {
                this.Broadcast("XML Command Document is Valid");
            }
            else
            {
                this.Broadcast("Invalid: " + error);
            }

            return isValid;
        }
    }
}
