/*
 * Two-valued enumeration whose instances are built once in the static constructor. Each passes
 * only a moniker to the base, with no separate display text as several sibling enumerations
 * provide.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
  /// <summary>
  /// Direction of the pressure sweep; defaults to positive toward negative.
  /// </summary>
  public sealed class SweepDirection : Enumeration<SweepDirection>
  {
    public static readonly SweepDirection PositiveToNegative;
    public static readonly SweepDirection NegativeToPositive;

    static SweepDirection()
    {
      PositiveToNegative = new SweepDirection("PositiveToNegative");
      NegativeToPositive = new SweepDirection("NegativeToPositive");
      DefaultValue = PositiveToNegative;
    }

    #region Implementation Details

    /// <summary>
    /// Private, so these two fields hold the only instances that can exist.
    /// </summary>
    private SweepDirection(
      string moniker)
      : base(moniker)
    { }
    #endregion
  }
}
