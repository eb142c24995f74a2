/*
 * Builds a patient list document from patient demographics and checks documents against an XML
 * schema embedded in the assembly. AddPatient collects patients in the order they are added.
 * Serialize turns each one into a Patient element, in that order, and loads the result into an
 * XmlDocument. ValidatePatientList is static and works on any document, using a schema set that is
 * read and compiled once, on first use.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Xml
{
    /// <summary>
    /// The patient list that the PC hands to an instrument: a PatientList element with one Patient
    /// per patient, laid out by the PatientList.xsd schema of this assembly.
    /// </summary>
    public class XmlPatientList
    {
        /// <summary>
        /// Must match the embedded resource's full name exactly, or reading the schema fails on the
        /// first validation.
        /// </summary>
        private const string SchemaResourceName = "ValbeLia.IxtadorCore.Xml.PatientList.xsd";

        /// <summary>
        /// Lazy, so the schema is loaded only when a document is first validated, then shared by
        /// every later call.
        /// </summary>
        private static readonly Lazy<XmlSchemaSet> Schemas = new Lazy<XmlSchemaSet>(LoadSchemas);

        private readonly List<IPatientDemographics> patients = new List<IPatientDemographics>();

        public void AddPatient(IPatientDemographics patient)
        {
            patients.Add(patient);
        }

        public XmlDocument Serialize()
        {
            // XElement skips null content, so a patient without a gender gets no Gender element,
            // while missing text fields become empty elements. The birthdate is always written as
            // year-month-day, e.g. 2001-03-09, whatever the current culture.
            var list = new XElement("PatientList",
                patients.Select(patient => new XElement("Patient",
                    new XElement("EntityId", patient.EntityId),
                    new XElement("Identifier", (string)patient.Identifier ?? string.Empty),
                    new XElement("FirstName", (string)patient.FirstName ?? string.Empty),
                    new XElement("MiddleName", (string)patient.MiddleName ?? string.Empty),
                    new XElement("LastName", (string)patient.LastName ?? string.Empty),
                    patient.Gender == null ? null : new XElement("Gender", patient.Gender.Moniker),
                    new XElement("Birthdate", patient.Birthdate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)),
                    new XElement("Address1", patient.Address1 ?? string.Empty),
                    new XElement("Address2", patient.Address2 ?? string.Empty),
                    new XElement("City", patient.City ?? string.Empty),
                    new XElement("State", patient.State ?? string.Empty),
                    new XElement("ZipCode", patient.ZipCode ?? string.Empty),
                    new XElement("Country", patient.Country ?? string.Empty),
                    new XElement("PhoneNumber", patient.PhoneNumber ?? string.Empty),
                    new XElement("Email", patient.Email ?? string.Empty))));

            var document = new XmlDocument();
            using (var reader = list.CreateReader())
            {
                document.Load(reader);
            }

            return document;
        }

        /// <summary>
        /// Checks a patient list against the schema: null when it is valid, otherwise the first
        /// error found.
        /// </summary>
        public static string ValidatePatientList(XmlDocument document)
        {
            string error = null;
            document.Schemas = Schemas.Value;
            // The handler keeps only the first message it receives and ignores later ones. Because
            // a handler is given, Validate reports each problem to it instead of throwing.
            document.Validate((sender, e) => error = error ?? e.Message);
            return error;
        }

        private static XmlSchemaSet LoadSchemas()
        {
            var schemas = new XmlSchemaSet();
            using (var stream = typeof(XmlPatientList).Assembly.GetManifestResourceStream(SchemaResourceName))
            {
                schemas.Add(XmlSchema.Read(stream, null));
            }

            // Compiling the set before it is returned means every validation shares an already
            // compiled schema.
            schemas.Compile();
            return schemas;
        }
    }
}
