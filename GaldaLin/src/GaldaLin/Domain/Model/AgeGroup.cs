/*
 * Defines the fixed set of age groups as Enumeration values, each pairing a moniker with display
 * text taken from Resources.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.GaldaLin.Properties;

namespace ValbeLia.GaldaLin.Domain.Model
{
  public sealed class AgeGroup : Enumeration<AgeGroup>
  {
    public static readonly AgeGroup Child56 = new AgeGroup("Child56", Resources.AgeGroupChild5_6);
    public static readonly AgeGroup Child710 = new AgeGroup("Child710", Resources.AgeGroupChild7_10);
    public static readonly AgeGroup Child1114 = new AgeGroup("Child1114", Resources.AgeGroupChild11_14);
    public static readonly AgeGroup Adult = new AgeGroup("Adult", Resources.AgeGroupAdult);

    /// <summary>
    /// Static field initializers run before this body, so Child710 already exists when it becomes
    /// DefaultValue.
    /// </summary>
    static AgeGroup()
    {
      DefaultValue = Child710;
    }

    private AgeGroup(string moniker, string linguaFranca) : base(moniker, linguaFranca)
    {
    }

  }
}
