namespace ValbeLia.IxtadorSuite.Reports
{
    using System.Windows;
    using ValbeLia.IxtadorCore.Printing;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Reports.Audiometry;
    using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

    /// <summary>
    /// How audiometry reports are laid out, read from the configuration whenever asked: paper,
    /// logo, the facility, whether the audiogram graphs are fully connected and whether the
    /// normative curves are drawn.
    /// </summary>
    public class AudiometryReportSetup : IAudiometryReportSetup
    {
        public PaperSize PaperSize => Configuration.Instance.ReportConfiguration.PaperSize;

        public string CompanyInformation => FacilityUtil.Instance.GetFacility()?.Name;

        public string LogoPath => Configuration.Instance.ReportConfiguration.LogoPath;

        public HorizontalAlignment LogoAlignment => Configuration.Instance.ReportConfiguration.ReportHorizontalAlignment;

        public bool DisplayFacilityInformation => true;

        public bool DisplayNormativeCurves => Configuration.Instance.TympanometryConfiguration.DisplayNormativeCurves;

        public bool IsGraphsFullyConnected => Configuration.Instance.AudiometryConfiguration.AreGraphsFullyConnected;
    }
}
