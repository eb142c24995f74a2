/*
 * Stores a single Facility in an XML file whose root element, Facilities, holds one Facility
 * element. The constructor creates the repository directory if it is missing. GetFacilityXml loads
 * the file, or first writes a file that holds only an empty root when none exists, so both reading
 * and saving can create the file. GetFacility returns an empty Facility when no Facility element
 * is present, and null when loading or deserializing throws. Save replaces any Facility elements
 * with a freshly serialized one and rewrites the file, logging failures instead of throwing them.
 */
namespace ValbeLia.IxtadorSuiteCore.Domain.ModelEntities
{
    using System;
    using System.IO;
    using System.Xml.Linq;
    using IxtadorCore.Domain.ModelEntities;
    using IxtadorCore.Framework;
    using IxtadorCore.Util;
    using IxtadorCore.Xml;
    using NLog;


    public class FacilityRepository : IFacilityRepository
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly string pathFilename;
        private const string XmlElementFacilities = "Facilities";
        private const string XmlElementFacility = "Facility";

        public FacilityRepository(string repositoryPath, string filename)
        {
            var path = ArgumentUtil.VerifyMandatoryArgument(repositoryPath, "repositoryPath");

            if (!Directory.Exists(path))
            {
                Logger.Info("Filesystem template directory '" + path + "' does not exist; creating a new one.");

                Directory.CreateDirectory(path);
            }

            pathFilename = Path.Combine(repositoryPath, filename);
        }

        public Facility GetFacility()
        {
            // Stays null if anything below throws, so callers can receive null as well as an empty
            // Facility.
            Facility facility = null;
            try
            {
                XDocument root = GetFacilityXml();
                // A missing Facilities root or a missing Facility child both give null here, which
                // selects the default Facility.
                var elem = root.Element(XmlElementFacilities)?.Element(XmlElementFacility);

                facility = elem == null
                           ? new Facility()
                           : new Facility(new ObjectSource(new XmlDeserializer(elem), SuiteObjectFactory.Instance));
            }
            catch (Exception exc)
            {
                Logger.Error(exc);
            }

            return facility;
        }

        public void Save(Facility facility)
        {
            if (facility == null)
            {
                return;
            }

            try
            {
                var xDocument = GetFacilityXml();

                var ser = new XmlSerializer(XmlElementFacility);
                facility.Serialize(ser);

                var facilitiesElem = xDocument.Element(XmlElementFacilities);
                // Removing every existing Facility element before adding the new one leaves
                // exactly one in the file. If the root is not Facilities, nothing is removed or
                // added, but the document is still saved.
                facilitiesElem?.Elements(XmlElementFacility).Remove();

                facilitiesElem?.Add(ser.XElement);

                xDocument.Save(pathFilename);
            }
            catch (Exception exc)
            {
                Logger.Warn("Failed to save FacilityConfiguration; exception " + exc.Message + ".");
            }
        }

        private XDocument GetFacilityXml()
        {
            XDocument doc = null;
            // Even a read creates the file on disk when it is absent.
            if (!File.Exists(pathFilename))
            {
                doc = new XDocument();
                doc.Add(new XElement(XmlElementFacilities));
                doc.Save(pathFilename);
            }
            else
            {
                doc = XDocument.Load(pathFilename);
            }

            return doc;
        }
    }
}
