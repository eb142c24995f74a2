/*
 * Copies report layout options from an IConfiguration into read-only properties, so thumbnail
 * rendering can use them as its audiometry report setup. The values are read once, in the
 * constructor, so later changes to the configuration do not reach an existing instance.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class ThumbnailReportSetup : IAudiometryReportSetup, IReportSetup
    {
        public PaperSize PaperSize { get; }
        public string CompanyInformation { get; }
        public string LogoPath { get; }
        public System.Windows.HorizontalAlignment LogoAlignment { get; }
        public bool DisplayFacilityInformation { get; }
        public bool IsGraphsFullyConnected { get; }
        public bool DisplayNormativeCurves { get; }

        public ReportFileFormats ReportFileType { get; }

        /// <summary>
        /// Only paper size, logo path, graph connection and normative curves are copied.
        /// CompanyInformation, LogoAlignment, DisplayFacilityInformation and ReportFileType keep
        /// their type default values. DisplayNormativeCurves comes from the tympanometry section,
        /// not the audiometry one.
        /// </summary>
        public ThumbnailReportSetup(IConfiguration configuration)
        {
            PaperSize = configuration.ReportConfiguration.PaperSize;
            LogoPath = configuration.ReportConfiguration.LogoPath;
            IsGraphsFullyConnected = configuration.AudiometryConfiguration.AreGraphsFullyConnected;
            DisplayNormativeCurves = configuration.TympanometryConfiguration.DisplayNormativeCurves;
        }
    }
}
