/*
 * Wraps a test frequency in hertz and allows only the octave steps 250, 500, 1000, 2000, 4000 and
 * 8000. Convert turns text into a validated int and falls back to 250 when the text is blank.
 * Format renders a value followed by the localized Hz unit.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework.Constraints;
using ValbeLia.IxtadorCore.Util;
using System.Collections.Generic;

namespace ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry
{
  public sealed class ScreeningDataFrequency
  {
    /// <summary> Show the possible range of values. </summary>
    public static readonly ScreeningDataFrequency MinimumValue = new ScreeningDataFrequency(MinValue);
    /// <summary>
    /// Both bounds are themselves members of the valid list, so constructing them passes the same
    /// check as any other value.
    /// </summary>
    public static readonly ScreeningDataFrequency MaximumValue = new ScreeningDataFrequency(MaxValue);

    /// <summary> Constructor </summary>
    public ScreeningDataFrequency(int value)
    {
      // validValues is an instance field whose initializer runs before this constructor body, so
      // the list is ready for the check.
      ConstraintUtil.Verify(new MustEqualOneOf<int>(validValues), value);
      this.Value = value;
    }

    public int Value { get; }

    public static int Convert(string value)
    {
      // Null, empty or whitespace-only text returns 250 without parsing.
      if (string.IsNullOrWhiteSpace(value))
      {
        return ScreeningDataFrequency.DefaultValue.Value;
      }

      // Whatever value the parse leaves is checked by the constructor below, so "750" is tested
      // against the list just as "1000" is.
      ParseUtil.TryParseInt(value, out int frequency);

      return new ScreeningDataFrequency(frequency).Value;
    }

    /// <summary>
    /// A frequency of 1000 formats as "1000 " followed by Resources.Hz; a null frequency gives an
    /// empty string.
    /// </summary>
    public static string Format(ScreeningDataFrequency frequency)
    {
      return frequency != null
               ? string.Format("{0} {1}", frequency.Value, Resources.Hz)
               : string.Empty;
    }

    private const int MinValue = 250;
    private const int MaxValue = 8000;

    public static readonly ScreeningDataFrequency DefaultValue = new ScreeningDataFrequency(250);

    private readonly List<int> validValues =
      new List<int> { 250, 500, 1000, 2000, 4000, 8000 };
  }
}
