/*
 * Supplies the default header and body text styles for templates, built from a freshly created
 * report configuration. Both styles are built once, in the constructor, and are exposed read-only.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Printing;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.BradaRenApplication
{
	public class ThumbnailTextConfiguration : IxtadorCoreReporting.Interfaces.ITemplateConfigurationDefaults
	{
        public ThumbnailTextConfiguration()
        {
            // A new report configuration is created here rather than received from a caller, so
            // the styles follow whatever CreateReportConfiguration yields, separate from any
            // IConfiguration used elsewhere.
            var rc = ReportConfiguration.CreateReportConfiguration();
            // The header style maps the six ReportHeader values one to one onto font family, size,
            // alignment, bold, italic and underline.
            HeaderTextSettings = new TextSettings(new TextSettings.Initializer
                                        {
                                        	FontFamily = rc.ReportHeaderFont,
                                        	FontSize = rc.ReportHeaderFontSize,
                                        	HorizontalAlignment = rc.ReportHeaderHorizontalAlignment,
                                            Bold = rc.ReportHeaderBold,
                                        	Italic = rc.ReportHeaderItalic,
                                        	Underlined = rc.ReportHeaderUnderlined
                                        });

            // The body style uses the same six fields, taken from the Report values without the
            // Header part.
            TextSettings = new TextSettings(new TextSettings.Initializer
                                        {
                                        	FontFamily = rc.ReportFont,
                                        	FontSize = rc.ReportFontSize,
                                        	HorizontalAlignment = rc.ReportHorizontalAlignment,
                                            Bold = rc.ReportBold,
                                        	Italic = rc.ReportItalic,
                                        	Underlined = rc.ReportUnderlined
                                        });
        }
		
        public TextSettings HeaderTextSettings { get; }
        public TextSettings TextSettings { get; }
	}
}
