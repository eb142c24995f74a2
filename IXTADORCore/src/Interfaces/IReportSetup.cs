/*
 * Read-only page setup for reports: paper size, company text, logo path and alignment, and whether
 * facility information and normative curves are shown.
 */
using System.Windows;

using ValbeLia.IxtadorCore.Printing;

namespace ValbeLia.IxtadorCore.Interfaces
{
    public interface IReportSetup
    {
        PaperSize PaperSize { get; }

        string CompanyInformation { get; }

        string LogoPath { get; }

        HorizontalAlignment LogoAlignment { get; }

        bool DisplayFacilityInformation { get; }

        bool DisplayNormativeCurves { get; }
    }
}
