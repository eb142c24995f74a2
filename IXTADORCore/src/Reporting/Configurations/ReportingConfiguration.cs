using System;
using System.IO;
using ValbeLia.IxtadorCore.Interfaces;

namespace ValbeLia.IxtadorCore.Reporting.Configurations
{
    public class ReportingConfiguration : IReportingConfiguration
    {
        private const string ManufacturerName = "ValbeLia";
        private const string ProgramName = "IXTADOR Suite";
        private const string GsisuiteRepositoryDirectory = "IXTADORSuiteRepository";
        private const string TemplateRepositoryDirectory = "TemplateRepository";

        /// <summary>
        /// Gives "ValbeLia\IXTADOR Suite" below the chosen root folder.
        /// </summary>
        private static readonly string IxtadorSuiteApplicationPathFragment =
            Path.Combine(ManufacturerName, ProgramName);

        private static string IxtadorSuiteCommonApplicationPath
        {
            get
            {
                string path;
                try
                {
                    // If the special-folder lookup throws, the drive "C:" is used as the root
                    // instead.
                    path = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
                }
                catch (Exception)
                {
                    path = @"C:";
                }

                return Path.Combine(path, IxtadorSuiteApplicationPathFragment);
            }
        }

        /// <summary>
        /// Static fields initialize in textual order. This one must stay below
        /// IxtadorSuiteApplicationPathFragment, which the property reads, or the property would see
        /// null. It is computed once per process.
        /// </summary>
        private static readonly string IxtadorSuiteTemplateRepositoryDirectoryPath =
            Path.Combine(IxtadorSuiteCommonApplicationPath, GsisuiteRepositoryDirectory, TemplateRepositoryDirectory);

        private const string ReleaseLockedTemplatesRepositoryFolder = "ReportTemplates";

        /// <summary>
        /// Resolves to the common application data folder plus ValbeLia\IXTADOR
        /// Suite\IXTADORSuiteRepository\TemplateRepository\ReportTemplates.
        /// </summary>
        public string LockedTemplateRepositoryPath
        {
            get
            {
                try
                {
                    return Path.Combine(IxtadorSuiteTemplateRepositoryDirectoryPath, ReleaseLockedTemplatesRepositoryFolder);
                }
                catch (Exception)
                {
                    return @"C:";
                }
            }
        }

        public string TemplateRepositoryDirectoryPath => IxtadorSuiteTemplateRepositoryDirectoryPath;


        public ITemplateSettings TemplateSettings { get; set; }
    }
}
