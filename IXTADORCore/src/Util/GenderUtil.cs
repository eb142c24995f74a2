/*
 * Formats a Gender as its ToString text, or as an empty string when it is null.
 */
using ValbeLia.IxtadorCore.Domain.Model;

namespace ValbeLia.IxtadorCore.Util
{
  public static class GenderUtil
  {
    public static string Format(this Gender gender)
    {
      if (gender != null)
        return gender.ToString();

      return string.Empty;
    }
  }
}
