/*
 * Moves examiner names from the legacy Testers.dat list into the suite's GeneralConfiguration.
 * Migrate reads the names and drops empty ones. It then loads the configuration through
 * CreateGeneralConfiguration, adds each name not yet present with a new GUID, and saves. Finally
 * it renames the legacy file to Testers.dat.old so later runs find nothing. If the configuration
 * cannot be loaded, it returns before the rename and leaves the file for the next run.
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
    public class MigrateExaminers
    {
        /// <summary>
        /// FileName is a const, so it is already set here though declared below; as a static
        /// readonly it would still be null at this point.
        /// </summary>
        private static readonly string FilePath = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, FileName);
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string FileName = "Testers.dat";
        private const string Moniker = "GeneralConfiguration";

        public static void Migrate()
        {
            // A missing file means nothing to migrate, which is also the case after a successful
            // earlier rename.
            if (!File.Exists(FilePath))
            {
                return;
            }

            List<Examiner> examiners = new List<Examiner>();
            IEnumerable<string> value = ConfigurationCore.CreateNameCollection(FilePath, nameof(ExaminerName)).Values;
            foreach (string tester in value)
            {
                ShortText exr = new ShortText(tester);
                if (!exr.IsEmpty())
                {
                    examiners.Add(new Examiner { Name = exr });
                }
            }

            // With no usable names the configuration is neither loaded nor saved, but the file is
            // still renamed below.
            if (examiners.Any())
            {
                GeneralConfiguration generalConfiguration = CreateGeneralConfiguration();
                if (generalConfiguration == null)
                {
                    Logger.Error("Migration failed.");
                    return;
                }

                foreach (Examiner examiner in examiners)
                {
                    // Existing names are skipped, so a rerun after a failed rename adds no
                    // duplicates.
                    Examiner dbExaminer = generalConfiguration.Examiners.FirstOrDefault(x => x.Name.Equals(examiner.Name));
                    if (dbExaminer == null)
                    {
                        examiner.EntityId = Guid.NewGuid();
                        generalConfiguration.Examiners.Add(examiner);
                    }
                }

                generalConfiguration.Save();
            }

            string filePathBackup = Path.Combine(ConfigurationUtil.IxtadorSuiteRepositoryPath, $"{FileName}.old");
            try
            {
                // File.Move throws if Testers.dat.old already exists; the error is only logged and
                // Testers.dat stays in place.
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
                // Read and XML parse errors are logged and become a null result, which Migrate
                // reports as a failed migration.
                using (StreamReader streamReader = new StreamReader(ConfigurationUtil.GeneralConfigurationFilePath))
                using (XmlReader xmlReader = XmlReader.Create(streamReader))
                {
                    XDocument xDocument = XDocument.Load(xmlReader);
                    XElement element = xDocument.Element(Moniker);
                    // Element returns the root only when it is named GeneralConfiguration; any
                    // other root gives null.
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
