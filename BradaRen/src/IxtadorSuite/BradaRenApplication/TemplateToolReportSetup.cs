/*
 * A snapshot of report display settings copied from the configuration in the constructor: paper
 * size, logo path, whether graphs are fully connected, and whether normative curves are shown. The
 * setters are private, so later configuration changes are not reflected.
 */
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
using IxtadorSPatient = ValbeLia.IxtadorCore.Domain.ModelEntities.Patient;
using IxtadorSSession = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;


namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class TemplateToolReportSetup : IAudiometryReportSetup
    {
        public TemplateToolReportSetup(IConfiguration configuration)
        {
            PaperSize = configuration.ReportConfiguration.PaperSize;
            LogoPath = configuration.ReportConfiguration.LogoPath;
            // Values come from three sections: report, audiometry and tympanometry configuration.
            IsGraphsFullyConnected = configuration.AudiometryConfiguration.AreGraphsFullyConnected;
            DisplayNormativeCurves = configuration.TympanometryConfiguration.DisplayNormativeCurves;
        }

        public PaperSize PaperSize { get; private set; }
        /// <summary>
        /// This class never assigns CompanyInformation, LogoAlignment, DisplayFacilityInformation
        /// or ReportFileType, so they keep their type defaults.
        /// </summary>
        public string CompanyInformation { get; private set; }
        public string LogoPath { get; private set; }
        public HorizontalAlignment LogoAlignment { get; private set; }
        public bool DisplayFacilityInformation { get; private set; }
        public bool IsGraphsFullyConnected { get; private set; }
        public bool DisplayNormativeCurves { get; private set; }
        public ReportFileFormats ReportFileType { get; private set; }
    }
}
