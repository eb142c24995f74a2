/*
 * Supplies the default header and body text styles by reading one ReportConfiguration from
 * CreateReportConfiguration and copying six values into each TextSettings: font family, size,
 * horizontal alignment, bold, italic and underline. Both objects are built once in the constructor
 * and returned unchanged by the read-only properties. TemplateToolUtil passes an instance to the
 * report manager as its template text defaults.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
    public class TemplateToolTextConfiguration : ITemplateConfigurationDefaults
    {
        private readonly TextSettings headerTextSettings;
        private readonly TextSettings textSettings;

        public TemplateToolTextConfiguration()
        {
            ReportConfiguration reportConfiguration = ReportConfiguration.CreateReportConfiguration();

            // The header style uses the ReportHeader-prefixed settings; the body style below uses
            // the same six settings without that prefix.
            headerTextSettings = new TextSettings(new TextSettings.Initializer()
            {
                FontFamily = reportConfiguration.ReportHeaderFont,
                FontSize = reportConfiguration.ReportHeaderFontSize,
                HorizontalAlignment = reportConfiguration.ReportHeaderHorizontalAlignment,
                Bold = reportConfiguration.ReportHeaderBold,
                Italic = reportConfiguration.ReportHeaderItalic,
                Underlined = reportConfiguration.ReportHeaderUnderlined,

            });

            textSettings = new TextSettings(new TextSettings.Initializer
            {
                FontFamily = reportConfiguration.ReportFont,
                FontSize = reportConfiguration.ReportFontSize,
                HorizontalAlignment = reportConfiguration.ReportHorizontalAlignment,
                Bold = reportConfiguration.ReportBold,
                Italic = reportConfiguration.ReportItalic,
                Underlined = reportConfiguration.ReportUnderlined,
            });
        }

        public TextSettings HeaderTextSettings
        {
            get { return headerTextSettings; }
        }

        public TextSettings TextSettings
        {
            get { return textSettings; }
        }
    }
}
