/*
 * Wraps a screening result total limited by an explicit list to the whole numbers 0 through 4.
 * Convert parses text and returns 0 when the text is blank.
 */
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public sealed class ScreeningResultTotal
  {
    public static readonly ScreeningResultTotal MinimumValue = new ScreeningResultTotal(MinValue);
    public static readonly ScreeningResultTotal MaximumValue = new ScreeningResultTotal(MaxValue);
    public ScreeningResultTotal(int value)
    {
      // ValidValues is an instance field initialized before this body runs; with no access
      // modifier it is private.
      ConstraintUtil.Verify(new MustEqualOneOf<int>(ValidValues), value);

      this.Value = value;
    }

    public int Value { get; private set; }

    private const int MinValue = 0;
    private const int MaxValue = 4;
    
    /// <summary>
    /// "3" parses to 3, which is in the list; "5" reaches the constructor and fails the list check.
    /// </summary>
    public static int Convert(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return ScreeningResultTotal.DefaultValue.Value;
      }

      ParseUtil.TryParseInt(value, out int totalValue);

      return new ScreeningResultTotal(totalValue).Value;
    }

    public static readonly ScreeningResultTotal DefaultValue = new ScreeningResultTotal(MinValue);

    /// <summary>
    /// The list's ends match MinValue and MaxValue, so MinimumValue and MaximumValue construct
    /// without failing the check.
    /// </summary>
    List<int> ValidValues = new List<int> { 0, 1, 2, 3, 4 }; 
  }
}
