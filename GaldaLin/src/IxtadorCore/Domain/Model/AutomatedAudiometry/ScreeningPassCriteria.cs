/*
 * Wraps a pass-criteria count limited to 2, 3 or 4. Convert turns text such as ">=3" into that
 * count and returns 2 when the text is blank.
 */
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public sealed class ScreeningPassCriteria
  {
    public static readonly ScreeningPassCriteria MinimumValue = new ScreeningPassCriteria(MinValue);
    public static readonly ScreeningPassCriteria MaximumValue = new ScreeningPassCriteria(MaxValue);

    public ScreeningPassCriteria(int value)
    {
      ConstraintUtil.Verify(new MustEqualOneOf<int>(validValues), value);
      this.Value = value;
    }

    /// <summary>
    /// Only the constructor assigns this value, after the check, and the setter is private.
    /// </summary>
    public int Value { get; private set; }

    private const int MinValue = 2;
    private const int MaxValue = 4;
    private const string GreaterThanEqualTo = ">=";

    public static int Convert(string value)
    {
      if (string.IsNullOrWhiteSpace(value))
      {
        return ScreeningPassCriteria.DefaultValue.Value;
      }

      // Every ">=" is removed before parsing, so ">=3" and "3" both yield 3; any other prefix is
      // left for the parser and the constructor check.
      ParseUtil.TryParseInt(value.Replace(GreaterThanEqualTo, string.Empty), out int numOfDataPointsValue);

      return new ScreeningPassCriteria(numOfDataPointsValue).Value;
    }

    /// <summary>
    /// Blank input returns this default of 2, the same as MinValue.
    /// </summary>
    public static readonly ScreeningPassCriteria DefaultValue = new ScreeningPassCriteria(2);

    private readonly List<int> validValues =
      new List<int>{2, 3, 4};
  }
}
