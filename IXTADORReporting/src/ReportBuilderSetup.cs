/*
 * Adapts a report configuration into the read-only IReportSetup shape used for printing. The
 * constructor reads five values from the configuration once. All properties have private setters,
 * so later reassignments on the configuration don't reach this object.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Printing;
using System.Windows;


namespace ValbeLia.BrisaLor
{
    public class ReportBuilderSetup : IReportSetup
    {
        public ReportBuilderSetup(IReportConfiguration  configuration)
        {
            PaperSize = configuration.PaperSize;
            LogoPath = configuration.LogoPath;
            // The configuration's AreGraphsFullyConnected feeds the differently named
            // IsGraphsFullyConnected.
            IsGraphsFullyConnected = configuration.AreGraphsFullyConnected;
            DisplayNormativeCurves = configuration.DisplayNormativeCurves;
            AllegroReflexPolarityOption = configuration.AllegroReflexPolarityOption;
        }

        public PaperSize PaperSize { get; private set; }

        public string CompanyInformation { get; private set; }

        public string LogoPath { get; private set; }

        public HorizontalAlignment LogoAlignment { get; private set; }

        public bool DisplayFacilityInformation { get; private set; }

        public bool IsGraphsFullyConnected { get; private set; }

        public bool DisplayNormativeCurves { get; private set; }

        public ReflexPolarityOption AllegroReflexPolarityOption { get; private set; }

        public ReportFileFormats ReportFileType { get; private set; }
    }
}
