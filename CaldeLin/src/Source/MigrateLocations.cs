/*
 * Migrates location names from the legacy Locations.dat list into the suite's
 * GeneralConfiguration. Migrate collects the non-empty names and loads the configuration with
 * CreateGeneralConfiguration. Each location whose name is not yet stored gets a fresh GUID and is
 * added before a single Save. The legacy file is then renamed to Locations.dat.old. A
 * configuration that cannot be loaded ends the method early and keeps the legacy file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelProperties;
using NLog;

namespace CaldeLin.Source
{
    public class MigrateLocations
    {
        /// <summary>
        /// This works only because FileName is a compile-time const; a static readonly declared
        /// below would be null here.
        /// </summary>
        private static readonly string FilePath = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, FileName);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string FileName = "Locations.dat";
        private const string Moniker = "GeneralConfiguration";

        public static void Migrate()
        {
            // No file, no work; this also covers the run after a completed rename.
            if (!File.Exists(FilePath))
            {
                return;
            }

            List<Location> locations = new List<Location>();
            IEnumerable<string> value = ConfigurationCore.CreateNameCollection(FilePath, nameof(LocationName)).Values;
            foreach (string locationName in value)
            {
                ShortText locNam = new ShortText(locationName);
                if (!locNam.IsEmpty())
                {
                    locations.Add(new Location { Name = locNam });
                }
            }

            // Empty input skips loading and saving, yet still renames the file.
            if (locations.Any())
            {
                GeneralConfiguration generalConfiguration = CreateGeneralConfiguration();
                if (generalConfiguration == null)
                {
                    Logger.Error("Migration failed.");
                    return;
                }

                foreach (Location location in locations)
                {
                    // Matching on name keeps reruns from duplicating entries; a matched location
                    // keeps its stored EntityId.
                    Location dbLoc = generalConfiguration.Locations.FirstOrDefault(x => x.Name.Equals(location.Name));
                    if (dbLoc == null)
                    {
                        location.EntityId = Guid.NewGuid();
                        generalConfiguration.Locations.Add(location);
                    }
                }

                // Exceptions from Save are not caught here and reach the caller's handler, which
                // skips the remaining migrations.
                generalConfiguration.Save();
            }

            string filePathBackup = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, $"{FileName}.old");
            try
            {
                // Throws if Locations.dat.old exists already; only logged, leaving Locations.dat
                // for another attempt.
                File.Move(FilePath, filePathBackup);
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
            }
        }

        public static GeneralConfiguration CreateGeneralConfiguration()
        {
            ObjectFactory factory = new ObjectFactory();
            factory.Add(CoreObjectFactory.Instance);
            factory.Add(SuiteObjectFactory.Instance);

            try
            {
                // Any failure opening or parsing the file is logged and returned as null.
                using (StreamReader streamReader = new StreamReader(ConfigurationUtil.GeneralConfigurationFilePath))
                using (XmlReader xmlReader = XmlReader.Create(streamReader))
                {
                    XDocument xDocument = XDocument.Load(xmlReader);
                    XElement element = xDocument.Element(Moniker);
                    // Null when the root element is not GeneralConfiguration; otherwise the
                    // element is deserialized with core and suite object factories.
                    return element == null ? null : new GeneralConfiguration(new ObjectSource(new XmlDeserializer(element), factory));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                return null;
            }
        }
    }
}
