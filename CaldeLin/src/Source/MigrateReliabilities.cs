/*
 * Carries reliability names from the legacy Reliability.dat list into the suite's
 * GeneralConfiguration. Non-empty names become Reliability entities. Those absent from the loaded
 * configuration get a new GUID and are added, and the configuration is saved once. The legacy file
 * is then renamed to Reliability.dat.old so a later run returns immediately. When the
 * configuration cannot be loaded, the method logs a failure and leaves the legacy file untouched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace CaldeLin.Source
{
    public class MigrateReliabilities
    {
        /// <summary>
        /// FileName, a const, is usable here despite its later position; as a static readonly it
        /// would still be null during this initializer.
        /// </summary>
        private static readonly string FilePath = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, FileName);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string FileName = "Reliability.dat";
        private const string Moniker = "GeneralConfiguration";

        public static void Migrate()
        {
            // A missing file, such as after an earlier successful run, means nothing to migrate.
            if (!File.Exists(FilePath))
            {
                return;
            }

            List<Reliability> reliabilities = new List<Reliability>();
            PersistentCollectionProperty<string> reliabilityNames = ConfigurationCore.CreateNameCollection(FilePath, nameof(ReliabilityName));
            foreach (string reliabilityName in reliabilityNames.Values)
            {
                ShortText relNam = new ShortText(reliabilityName);
                // Empty names are dropped, so a file of blanks leads only to the rename.
                if (!relNam.IsEmpty())
                {
                    reliabilities.Add(new Reliability { Name = relNam });
                }
            }

            if (reliabilities.Any())
            {
                GeneralConfiguration generalConfiguration = CreateGeneralConfiguration();
                // Returning here skips the rename, so the legacy file is retried on the next run.
                if (generalConfiguration == null)
                {
                    Logger.Error("Migration failed.");
                    return;
                }

                foreach (Reliability reliability in reliabilities)
                {
                    // A name already in the configuration is skipped rather than replaced.
                    Reliability dbReliability = generalConfiguration.Reliabilities.FirstOrDefault(x => x.Name.Equals(reliability.Name));
                    if (dbReliability == null)
                    {
                        reliability.EntityId = Guid.NewGuid();
                        generalConfiguration.Reliabilities.Add(reliability);
                    }
                }

                generalConfiguration.Save();
            }

            string filePathBackup = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, $"{FileName}.old");
            try
            {
                // Fails if Reliability.dat.old already exists; only the exception message is
                // logged and the source file stays.
                File.Move(FilePath, filePathBackup);
            }
            catch (Exception ex)
            {
                Logger.Error(ex.Message);
            }
        }

        public static GeneralConfiguration CreateGeneralConfiguration()
        {
            ObjectFactory factory = new ObjectFactory();
            factory.Add(CoreObjectFactory.Instance);
            factory.Add(SuiteObjectFactory.Instance);

            try
            {
                // Errors reading or parsing the configuration are logged and turned into null for
                // Migrate.
                using (StreamReader streamReader = new StreamReader(ConfigurationUtil.GeneralConfigurationFilePath))
                using (XmlReader xmlReader = XmlReader.Create(streamReader))
                {
                    XDocument xDocument = XDocument.Load(xmlReader);
                    XElement element = xDocument.Element(Moniker);
                    // A root not named GeneralConfiguration gives null, the same as a read
                    // failure.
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
