/*
 * Supplies default text settings for templates, built once from a report configuration: one set
 * from the header font values and one from the body font values. The properties return those two
 * objects unchanged.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Interfaces;

using static ValbeLia.IxtadorCore.Configurations.TextSettings;

namespace ValbeLia.BrisaLor
{
    public class ReportTextConfiguration : ITemplateConfigurationDefaults
    {
        private readonly TextSettings headerTextSettings;
        private readonly TextSettings textSettings;

        public ReportTextConfiguration(IReportConfiguration reportConfig)
        {
            // Initializer is TextSettings.Initializer, reachable unqualified through the using
            // static directive. Each field comes from the matching ReportHeader setting.
            headerTextSettings = new TextSettings(new Initializer
            {
                FontFamily = reportConfig.ReportHeaderFont,
                FontSize = reportConfig.ReportHeaderFontSize,
                HorizontalAlignment = reportConfig.ReportHeaderHorizontalAlignment,
                Bold = reportConfig.ReportHeaderBold,
                Italic = reportConfig.ReportHeaderItalic,
                Underlined = reportConfig.ReportHeaderUnderlined
            });

            // The same mapping for body text, taken from the settings without the Header prefix.
            textSettings = new TextSettings(new Initializer
            {
                FontFamily = reportConfig.ReportFont,
                FontSize = reportConfig.ReportFontSize,
                HorizontalAlignment = reportConfig.ReportHorizontalAlignment,
                Bold = reportConfig.ReportBold,
                Italic = reportConfig.ReportItalic,
                Underlined = reportConfig.ReportUnderlined
            });
        }

        public TextSettings HeaderTextSettings => headerTextSettings;

        public TextSettings TextSettings => textSettings;
    }
}
