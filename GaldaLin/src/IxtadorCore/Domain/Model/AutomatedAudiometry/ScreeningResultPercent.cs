/*
 * Wraps a screening result percentage, checked against a minimum constraint of 0 and a maximum
 * constraint of 100 rather than a list. Convert parses text and returns 0 when the text is blank.
 */
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public sealed class ScreeningResultPercent
  { 
    public static readonly ScreeningResultPercent MinimumValue = new ScreeningResultPercent(MinValue);
    public static readonly ScreeningResultPercent MaximumValue = new ScreeningResultPercent(MaxValue);

    public ScreeningResultPercent(int value)
    {
      // The two constraints are checked in turn, so a value such as 37 passes without having to
      // appear in any list.
      ConstraintUtil.Verify(new MinimumConstraint<int>(MinValue), value);
      ConstraintUtil.Verify(new MaximumConstraint<int>(MaxValue), value);
      this.Value = value;
    }
    public int Value { get; }
    /// <summary>
    /// Blank text returns 0; otherwise the constructor checks the parsed value, so "150" fails the
    /// maximum constraint.
    /// </summary>
    public static int Convert(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return ScreeningResultPercent.DefaultValue.Value;
      }

      ParseUtil.TryParseInt(value, out int percentValue);

      return new ScreeningResultPercent(percentValue).Value;
    }
    private const int MinValue = 0;
    private const int MaxValue = 100;
    /// <summary>
    /// MinValue is a compile-time constant, so declaring it before this line has no effect on the
    /// static initialization order.
    /// </summary>
    public static readonly ScreeningResultPercent DefaultValue = new ScreeningResultPercent(MinValue);
  }
}
