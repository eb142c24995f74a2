/*
 * Wraps an OptionsBase object as a configuration item with a label and tooltip. The item owns the
 * options and disposes them in Dispose, skipping a null one. The two-parameter class takes the
 * options ready-made and records TOptions as the item type.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Configurations
{
  public abstract class OptionsConfigurationItem<TOptions> :  ConfigurationItem where TOptions : OptionsBase
  {
    public TOptions Options { get; protected set; }
    
    public override void Dispose()
    {
      this.Options?.Dispose();
    }
  }

  public class OptionsConfigurationItem<TConfiguration, TOptions> : OptionsConfigurationItem<TOptions> where TOptions : OptionsBase, new()
  {
    private TConfiguration configuration;

    public OptionsConfigurationItem( TConfiguration configuration,
                                     TOptions options,
                                     string label, string tooltip )
    {
      this.configuration = configuration;
      this.Options = options;
      ItemType = typeof (TOptions);

      Label = label;
      ToolTip = tooltip;
    }
  }
}
