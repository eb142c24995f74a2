/*
 * Wraps a unit code in argUnit1, with an optional second code in argUnit2, and maps the first code
 * to display text and a divisor. Shared instances exist for codes 2, 5 and 3. FromUnitType builds
 * a new instance with argUnit2 set to 0.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ComplUnit : IComplUnit
  {
    /// <summary>
    /// These initializers read const fields, which are compile-time values, so their order relative
    /// to the const declarations below does not matter.
    /// </summary>
    public static ComplUnit ul = new ComplUnit(MilliLitre_100);
    public static ComplUnit daPa = new ComplUnit(Deka_Pascal);
    public static ComplUnit mmho = new ComplUnit(Milli_mho);
    public const short CubicCentiMetre_100 = 1;
    public const short MilliLitre_100 = 2;
    public const short Milli_mho = 3;
    public const short Degree_3600 = 4;
    public const short Deka_Pascal = 5;
    private short argUnit1;
    private short argUnit2;

    internal ComplUnit()
    {
    }

    public static ComplUnit FromUnitType(short number)
    {
      return new ComplUnit(number, (short) 0);
    }

    public override string ToString()
    {
      return this.Txt(this.argUnit1);
    }

    protected string Txt(short item)
    {
      switch (item)
      {
        case CubicCentiMetre_100:
          return "cc";
        case MilliLitre_100:
          return "ml";
        case Milli_mho:
          return "mƱ";
        case Degree_3600:
          return "deg";
        case Deka_Pascal:
          return "dPa";
        default:
          return "";
      }
    }

    public float Divisor
    {
      get
      {
        // Codes 1, 2 and 3 divide by 1000, and every other code, including 4 and 5, divides by 1.
        // For example, ul (code 2) gives 1000 and daPa (code 5) gives 1.
        switch (this.argUnit1)
        {
          case CubicCentiMetre_100:
            return 1000f;
          case MilliLitre_100:
            return 1000f;
          case Milli_mho:
            return 1000f;
          default:
            return 1f;
        }
      }
    }

    public ComplUnit(short val)
    {
      this.argUnit1 = val;
    }

    public ComplUnit(short val, short val2)
    {
      this.argUnit1 = val;
      this.argUnit2 = val2;
    }

    public short ArgUnit1
    {
      get
      {
        return this.argUnit1;
      }
    }

    public short ArgUnit2
    {
      get
      {
        return this.argUnit2;
      }
    }
  }
}
