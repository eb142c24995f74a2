/*
 * Turns a template XML file into a thumbnail file holding Base64 text. GenerateThumbnail reads the
 * file through the crypto text reader and checks for a Template root element. It then builds a
 * fresh ReportManager in InitializeReportingFactory and deserialises the template with that
 * manager's object factory. Finally it renders a thumbnail and writes it to the user folder as
 * <name>_Thumbnail.xml. The reportManager field is replaced on every call and must be set before
 * deserialisation.
 */
using System;
using System.IO;
using System.Xml.Linq;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Repositories;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Data;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Reports;
using ValbeLia.BrisaLor;
using ValbeLia.IxtadorSuite.BradaRenApplication;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace VelraLin
{
    public class TemplateThumbnailGenerator
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private const string FailedToLoadTemplateFormat = @"Failed to load Template [{0}].";

        /// <summary>
        /// Used both to read the template and to write the thumbnail, so both files go through the
        /// same crypto reader and writer.
        /// </summary>
        private readonly ITextReaderWriterFactory textReaderWriterFactory;
        private ReportManager reportManager;

        public TemplateThumbnailGenerator()
        {
            textReaderWriterFactory = new CryptoTextReaderWriterFactory();
        }

        /// <summary>
        /// Creates two separate design-time data providers from one configuration and passes both
        /// to Initialize. The default logo override is applied through the second provider's
        /// Config.
        /// </summary>
        private void InitializeReportingFactory(string userFolder, string lockedFolder)
        {
            var configuration = new ConfigurationCore();
            var dataProvider = new ThumbnailDesignTimeDataProvider(configuration);
            var dataProvider2 = new ThumbnailDesignTimeDataProvider(configuration);
            // Display the default logo on the thumbnail, not one which is specific to a single user.
            dataProvider2.Config.ReportConfiguration.LogoPath = Path.Combine(ConfigurationUtil.LogoFilePath, "logo.png");
            
            var templateConfiguration = new ThumbnailTextConfiguration();
            var reportingConfiguration = new ThumbnailReportingConfiguration
                                            {
                                                TemplateRepositoryDirectoryPath =  userFolder,
                                                LockedTemplateRepositoryPath = lockedFolder
                                            };
            reportManager = new ReportManager();
            // Must complete before deserialisation in GenerateThumbnail, because the ObjectSource
            // there takes reportManager.TemplateManager.ReportObjectFactory.
            reportManager.Initialize(reportingConfiguration, new TemplateSettings(), templateConfiguration,
                                       dataProvider, dataProvider2);

        }
        
        /// <summary>
        /// Returns false when the root is not Template, or when rendering or writing fails. A read
        /// or parse failure instead escapes as a FrameworkException, because ReadDocumentFromFile
        /// is called outside the try block.
        /// </summary>
        public bool GenerateThumbnail(string userFolder, string lockedFolder, string templateSourcePath)
        {
            var document = ReadDocumentFromFile(templateSourcePath);
            var templateElement = document.Element("Template");  // First, ensure it is a template

            // Checking the root first means no report manager is built for a file that is not a
            // template.
            if (templateElement == null)
                return false;

            InitializeReportingFactory(userFolder, lockedFolder);
            // For example, a templateSourcePath ending in Audio.xml gives the name Audio, and the
            // output file becomes Audio_Thumbnail.xml inside userFolder.
            var name = Path.GetFileNameWithoutExtension(templateSourcePath);
            try
            {
                var source = new ObjectSource(new XmlDeserializer(templateElement), reportManager.TemplateManager.ReportObjectFactory);
                var template = new Template(source);
                // The rendered bytes are stored on the template and are also the bytes that get
                // encoded and written.
                template.Thumbnail = CustomReportUtil.CreateThumbnail(template, Template.ThumbnailSize);
                return WriteThumbnailToFile(template.Thumbnail, name, userFolder);

            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Logger.Warn(string.Format(FailedToLoadTemplateFormat, name));
                return false;
            }
        }
        
        /// <summary>
        /// Logs the full exception and the path, then rethrows as a FrameworkException that carries
        /// only the original message.
        /// </summary>
        private XDocument ReadDocumentFromFile(string path)
        {
            try
            {
                using (var reader = textReaderWriterFactory.CreateTextReader(path, false))
                {
                    return XDocument.Load(reader);
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Logger.Error("Exception reading file '" + path + "'");
                throw new FrameworkException(e.Message);
            }
        }

        /// <summary>
        /// Returns false rather than creating a missing folder. An existing thumbnail is deleted
        /// first, and a failed delete also returns false without writing.
        /// </summary>
        private bool WriteThumbnailToFile(byte[] thumbnail, string templateName, string writePath)
        {
            if (!Directory.Exists(writePath))
            {
                Logger.Error("Path [" + writePath + "] not found; cannot write thumbnail file");
                return false;
            }

            // The output document has one root element, named by TemplateInfoXml.ThumbnailMoniker,
            // whose text is the Base64 encoding of the thumbnail bytes.
            XElement element = new XElement(TemplateInfoXml.ThumbnailMoniker, Convert.ToBase64String(thumbnail));
            var doc = new XDocument();
            doc.Add(element);
            var fileName = Path.Combine(writePath, templateName + "_Thumbnail.xml");

            if (File.Exists(fileName))
            {
                try
                {
                    File.Delete(fileName);
                }
                catch (Exception e)
                {
                    Logger.Error(e);
                    Logger.Error("Failed to delete previous thumbnail file [" + fileName + "]; cannot write out new file");
                    return false;
                }
            }

            try
            {
                using (TextWriter wr = textReaderWriterFactory.CreateTextWriter(fileName, false))
                {
                    doc.Save(wr);
	                Logger.Info("Thumbnail file [" + fileName + "] created");
	                wr.Flush();
                    wr.Close();
                }
            }
            catch (Exception e)
            {
                Logger.Error(e);
                Logger.Error("Failed to write thumbnail file [" + fileName + "]");
                return false;
            }

            return true;
        }
    }
}
