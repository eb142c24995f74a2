/*
 * Checks an XML element against one or more XSD schemas supplied as text. Problems found while
 * validating are logged, and the method then throws XmlSchemaException. A static flag shared with
 * the error handler records whether validation failed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Schema;
using NLog;

namespace ValbeLia.IxtadorCore.Xml
{
    /// <summary>
    /// Xml Helper that allows validation of Xml layout file to ensure reliability of state
    /// </summary>
    public static class XmlValidator
    {
        /// <summary>
        /// This flag is shared by all calls and is reset to true at the start of each Validate
        /// call.
        /// </summary>
        private static bool validXml;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static void Validate(XElement xmlElement, List<string> xsdSources)
        {
            if (xmlElement == null)
            {
                throw new ArgumentNullException($"{nameof(xmlElement)}");
            }

            if (xsdSources == null || !xsdSources.Any() ||
                // ReSharper disable once UseStringIsNullOrEmpty
                xsdSources.Any(x => x.Equals(string.Empty)))
            {
                throw new ArgumentException("Argument is null, is an empty list, or the list contains and empty string", $"{nameof(xsdSources)}");
            }

            validXml = true;

            var doc = new XDocument(xmlElement);
            var schemaSet = new XmlSchemaSet();

            foreach (var source in xsdSources)
            {
                // Each source is the schema text itself, not a file path. Problems found while
                // reading a schema go to ValidationCallBack, which does nothing with them.
                var schema = XmlSchema.Read(new StringReader(source), ValidationCallBack);

                schemaSet.Add(schema);
            }

            doc.Validate(schemaSet, OnValidationErrors);

            if (!validXml)
            {
                throw new XmlSchemaException();
            }
        }

        private static void ValidationCallBack(Object sender, ValidationEventArgs validationEventArgs)
        {
        }

        private static void OnValidationErrors(Object sender, ValidationEventArgs validationEventArgs)
        {
            // Only the first validation error is logged, and any later ones return early.
            if (!validXml)
            {
                return;
            }

            Logger.Warn($"XML Validation Error\n{validationEventArgs.Exception}");
            validXml = false;
        }
    }
}
