/*
 * Turns a patient state string holding XML into a Patient built from its Patient root element.
 * Null or empty input, and any exception raised while parsing or building the Patient, give null;
 * exceptions are logged only at debug level.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using IxtadorCore.Domain.ModelEntities;
    using IxtadorCore.Framework;
    using IxtadorCore.Xml;
    using NLog;

    public class PatientUtil : IxtadorCore.Domain.PatientUtil
    {
        public static Patient Deserialize(string patientState)
        {
            if (string.IsNullOrEmpty(patientState))
            {
                return null;
            }

            try
            {
                var xDocument = XDocument.Load(new StringReader(patientState));

                // When the root element is not named Patient, this is null and is passed on. Any
                // exception that results is caught below and turns into a null result.
                var xElement = xDocument.Element("Patient");
                return new Patient(new ObjectSource(
                                                    new XmlDeserializer(xElement), SuiteObjectFactory.Instance));
            }
            catch (Exception exc)
            {
                Logger.Debug(exc);
            }

            return null;
        }

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    }
}
