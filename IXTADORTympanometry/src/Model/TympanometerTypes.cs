/*
 * Enumeration of the supported instrument models. Each instance is created once in the static
 * constructor with a moniker and display text, most of it taken from resources.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  /// <summary>
  /// Supported instrument models; TympStar is the default.
  /// </summary>
  public class TympanometerTypes : Enumeration<TympanometerTypes>
  {
    /// <summary>
    /// Each field is assigned exactly once in the static constructor, and readonly prevents any
    /// later replacement.
    /// </summary>
    public static readonly TympanometerTypes Norrinix;
    public static readonly TympanometerTypes TympStar;
    public static readonly TympanometerTypes TympStarPro;
    public static readonly TympanometerTypes Allegro;
    public static readonly TympanometerTypes TympStarPro2;

    static TympanometerTypes()
    {
      Norrinix = new TympanometerTypes("Norrinix", Resources.Norrinix);
      TympStar = new TympanometerTypes("TympStar", Resources.TympStar);
      TympStarPro = new TympanometerTypes("TympStarPro", Resources.TympStarProPhrase);
      // Display text is fixed rather than taken from resources, so it is never localised.
      Allegro = new TympanometerTypes("Allegro", "Allegro");
      TympStarPro2 = new TympanometerTypes("TympStarPro2", Resources.TympStarPro2Phrase);
      DefaultValue = TympStar;
    }

    #region Implementation Details

    /// <summary>
    /// Private, so no model beyond these five can be created outside the class.
    /// </summary>
    private TympanometerTypes(
      string moniker,
      string linguaFranca)
      : base(moniker, linguaFranca)
    { }
    #endregion
  }
}
