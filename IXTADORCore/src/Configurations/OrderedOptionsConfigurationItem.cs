/*
 * Wraps an OrderedOptionsBase object as a configuration item with a label and tooltip, and
 * requires subclasses to supply IsChanged and ResetIsChanged. The concrete class stores the given
 * options, records TOptions as the item type, and disposes the options together with the item.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorCore.Configurations
{
  public abstract class OrderedOptionsConfigurationItem<TOptions> :  ConfigurationItem where TOptions : OrderedOptionsBase
  {
    public TOptions Options { get; protected set; }

    public abstract bool IsChanged();

    public abstract void ResetIsChanged();

    public override void Dispose()
    {
      this.Options?.Dispose();
    }
  }

  public class OrderedOptionsConfigurationItem<TConfiguration, TOptions> : OrderedOptionsConfigurationItem<TOptions> where TOptions : OrderedOptionsBase, new()
  {
    public OrderedOptionsConfigurationItem( TConfiguration configuration,
                                     TOptions options,
                                     string label, string tooltip )
    {
      this.Options = options;

      ItemType = typeof (TOptions);
      Label = label;
      ToolTip = tooltip;
    }

    /// <summary>
    /// Returns false on every call, and ResetIsChanged below has nothing to clear.
    /// </summary>
    public override bool IsChanged()
    {
      return false;
    }

    public override void ResetIsChanged()
    {
    }
  }
}
