/*
 * Supplies default text styling for report templates: one TextSettings for headers and one for
 * body text, each filled from six matching font values in Configuration's ReportConfiguration.
 * Both objects are created once in the constructor. Whenever Configuration raises PropertyChanged,
 * their properties are overwritten in place, so code that kept a reference to either object sees
 * the new values without fetching it again.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using System.ComponentModel;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Reports
{
  public class SuiteTemplateConfiguration : ITemplateConfigurationDefaults
  {
    private readonly TextSettings headerTextSettings;
    private readonly TextSettings textSettings;

    /// <summary>
    /// Default constructor.
    /// </summary>
    public SuiteTemplateConfiguration()
    {
      // The handler writes through both TextSettings fields, which are assigned just below within
      // this constructor.
      Configuration.Instance.PropertyChanged += ConfigurationOnPropertyChanged;

      // Header values come from the ReportHeader settings and body values from the Report
      // settings; GetDefaults copies the same pairs, so a refresh gives the same result as
      // construction.
      headerTextSettings = new TextSettings(new TextSettings.Initializer
                             {
                               FontFamily = Configuration.Instance.ReportConfiguration.ReportHeaderFont,
                               FontSize = Configuration.Instance.ReportConfiguration.ReportHeaderFontSize,
                               HorizontalAlignment = Configuration.Instance.ReportConfiguration.ReportHeaderHorizontalAlignment,
                               Bold = Configuration.Instance.ReportConfiguration.ReportHeaderBold,
                               Italic = Configuration.Instance.ReportConfiguration.ReportHeaderItalic,
                               Underlined = Configuration.Instance.ReportConfiguration.ReportHeaderUnderlined
                             });
      textSettings = new TextSettings(new TextSettings.Initializer
                        {
                          FontFamily = Configuration.Instance.ReportConfiguration.ReportFont,
                          FontSize = Configuration.Instance.ReportConfiguration.ReportFontSize,
                          HorizontalAlignment = Configuration.Instance.ReportConfiguration.ReportHorizontalAlignment,
                          Bold = Configuration.Instance.ReportConfiguration.ReportBold,
                          Italic = Configuration.Instance.ReportConfiguration.ReportItalic,
                          Underlined = Configuration.Instance.ReportConfiguration.ReportUnderlined
                        });
    }

    /// <summary>
    /// The text settings for header portions of the template.
    /// </summary>
    public TextSettings HeaderTextSettings
    {
      // The field is readonly, so this returns the same object for this instance's whole lifetime.
      get { return headerTextSettings; }
    }

    /// <summary>
    /// The text settings for the overall template.
    /// </summary>
    public TextSettings TextSettings
    {
      get { return textSettings; }
    }

    /// <summary>
    /// Ignores which property changed and copies all twelve values again.
    /// </summary>
    private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
    {
      GetDefaults();
    }
    
    private void GetDefaults()
    {
      // Sets properties on the existing objects rather than creating new ones, so references
      // already handed out stay current.
      HeaderTextSettings.FontFamily = Configuration.Instance.ReportConfiguration.ReportHeaderFont;
      HeaderTextSettings.FontSize = Configuration.Instance.ReportConfiguration.ReportHeaderFontSize;
      HeaderTextSettings.HorizontalAlignment = Configuration.Instance.ReportConfiguration.ReportHeaderHorizontalAlignment;
      HeaderTextSettings.Bold = Configuration.Instance.ReportConfiguration.ReportHeaderBold;
      HeaderTextSettings.Italic = Configuration.Instance.ReportConfiguration.ReportHeaderItalic;
      HeaderTextSettings.Underlined= Configuration.Instance.ReportConfiguration.ReportHeaderUnderlined;
      TextSettings.FontFamily = Configuration.Instance.ReportConfiguration.ReportFont;
      TextSettings.FontSize = Configuration.Instance.ReportConfiguration.ReportFontSize;
      TextSettings.HorizontalAlignment = Configuration.Instance.ReportConfiguration.ReportHorizontalAlignment;
      TextSettings.Bold = Configuration.Instance.ReportConfiguration.ReportBold;
      TextSettings.Italic = Configuration.Instance.ReportConfiguration.ReportItalic;
      TextSettings.Underlined = Configuration.Instance.ReportConfiguration.ReportUnderlined;
    }
  }
}
