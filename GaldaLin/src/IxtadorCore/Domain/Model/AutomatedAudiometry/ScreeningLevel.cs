/*
 * Wraps a screening level in decibels, allowed only in 5 dB steps from 15 to 40. Convert validates
 * parsed text and turns blank input into 40, the maximum. Format appends the localized dB unit.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public sealed class ScreeningLevel 
  {
    public static readonly ScreeningLevel MinimumValue = new ScreeningLevel(MinValue);
    public static readonly ScreeningLevel MaximumValue = new ScreeningLevel(MaxValue);
    
    /// <summary> Constructor </summary>
    public ScreeningLevel(int value)
    {
      // The explicit list enforces the steps, so 22 fails the check even though it lies between
      // MinValue and MaxValue.
      ConstraintUtil.Verify(new MustEqualOneOf<int>(validValues), value);
      this.Value = value;
    }
    public int Value { get; }

    private const int MinValue = 15;
    private const int MaxValue = 40;

    public static int Convert(string value)
    {
      // Blank text returns 40, whereas the frequency and percent wrappers fall back to their
      // minimums.
      if (string.IsNullOrWhiteSpace(value))
      {
        return ScreeningLevel.DefaultValue.Value;
      }

      // The parsed value goes through the constructor check, so "45" is tested against the list
      // like any other value.
      ParseUtil.TryParseInt(value, out int dBValue);

      return new ScreeningLevel(dBValue).Value;

    }
    /// <summary>
    /// A level of 25 gives "25 " followed by Resources.Db; a null level yields an empty string.
    /// </summary>
    public static string Format(ScreeningLevel screeningLevel)
    {
      return screeningLevel != null
               ? string.Format("{0} {1}", screeningLevel.Value, Resources.Db)
               : string.Empty;
    }

    public static readonly ScreeningLevel DefaultValue = new ScreeningLevel(40);

    /// <summary>
    /// Instance field, so its initializer runs before the constructor body that checks against it.
    /// </summary>
    private readonly List<int> validValues =
      new List<int> { 15, 20, 25, 30, 35, 40};
  }
}
