/*
 * Holds one shared copy of the template browser, template editor and configuration window
 * settings, copied from Configuration when the class is first used. Callers change the values
 * through TemplateSettings and ConfigurationSettings and then call Save, which writes them all
 * back to Configuration in a single call. Values changed directly in Configuration after that
 * first copy are not picked up here.
 */
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Reports
{
  /// <summary>
  /// The settings for report generation.
  /// </summary>
  public class SuiteReportSettings
  {
    private static readonly SuiteReportSettings instance;
    private readonly ITemplateSettings templateSettings;
    private readonly IConfigurationSettings configurationSettings;
    
    /// <summary>
    /// The static constructor runs once before the type is first used, so every caller of Instance
    /// receives this same object.
    /// </summary>
    static SuiteReportSettings()
    {
      instance = new SuiteReportSettings();
    }

    /// <summary>
    /// Default constructor.
    /// </summary>
    private SuiteReportSettings()
    {
      // Every value Save writes back is loaded here first; a value added to Save must also be
      // copied in here, or Save would write whatever the new settings object starts with.
      templateSettings = new TemplateSettings();
      templateSettings.TemplateBrowserSettings.LastBrowsedCategory = Configuration.Instance.TemplateBrowserLastBrowsedCategory;
      templateSettings.TemplateEditorSettings.LastTop = Configuration.Instance.TemplateEditorLastTop;
      templateSettings.TemplateEditorSettings.LastLeft = Configuration.Instance.TemplateEditorLastLeft;
      templateSettings.TemplateEditorSettings.LastHeight = Configuration.Instance.TemplateEditorLastHeight;
      templateSettings.TemplateEditorSettings.LastWidth = Configuration.Instance.TemplateEditorLastWidth;
      templateSettings.TemplateEditorSettings.LastWindowState = Configuration.Instance.TemplateEditorLastWindowState;

      configurationSettings = new ConfigurationSettings();
      configurationSettings.LastTop = Configuration.Instance.ConfigurationLastTop;
      configurationSettings.LastLeft = Configuration.Instance.ConfigurationLastLeft;
      configurationSettings.LastWidth = Configuration.Instance.ConfigurationLastWidth;
      configurationSettings.LastHeight = Configuration.Instance.ConfigurationLastHeight;
    }

    /// <summary>
    /// The singleton instance.
    /// </summary>
    public static SuiteReportSettings Instance
    {
      get { return instance; }
    }

    /// <summary>
    /// The template settings.
    /// </summary>
    public ITemplateSettings TemplateSettings

    { 
      get { return templateSettings; }
    }

    /// <summary>
    /// The configuration settings.
    /// </summary>
    public IConfigurationSettings ConfigurationSettings
    {
      get { return configurationSettings; }
    }

    /// <summary>
    /// Saves the current values of the two configuration items.
    /// </summary>
    public void Save()
    {
      // The template editor values are passed as height, left, top, width, while the configuration
      // window values are passed as top, left, width, height; any reordering must follow
      // SaveSettings' own parameter order or values would land in the wrong settings.
      ITemplateEditorSettings tes = templateSettings.TemplateEditorSettings;
      Configuration.Instance.SaveSettings(
                                    templateSettings.TemplateBrowserSettings.LastBrowsedCategory,
                                    tes.LastHeight,
                                    tes.LastLeft,
                                    tes.LastTop,
                                    tes.LastWidth,
                                    tes.LastWindowState,
                                    configurationSettings.LastTop,
                                    configurationSettings.LastLeft,
                                    configurationSettings.LastWidth,
                                    configurationSettings.LastHeight);
      
    }
  }
}
