/*
 * Defines the two bone vibrator placements, mastoid and forehead, as Enumeration values with
 * resource text; Mastoid is made the default once both instances exist.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model
{
  public sealed class BoneVibrator : Enumeration<BoneVibrator>
  {
      public static readonly BoneVibrator Mastoid = new BoneVibrator("Mastoid", Resources.MastoidPhrase);
      public static readonly BoneVibrator Forehead = new BoneVibrator("Forehead", Resources.ForeheadPhrase);

      static BoneVibrator()
    {
      DefaultValue = Mastoid;
    }

    private BoneVibrator(string moniker, string phrase) : base(moniker, phrase)
    {
    }
  }
}
