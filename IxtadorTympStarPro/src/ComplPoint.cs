/*
 * Pairs one pressure with a compliance value, wrapping a raw short compliance in a ComplVal when
 * needed. A pressure of 32767 marks a point as unused.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ComplPoint : IComplPoint
  {
    private short pressure;
    private ComplVal compliance;
    public static ComplPoint POINT_NOT_USED = new ComplPoint((short) 32767, new ComplVal((short) 0));

    public bool IsValid
    {
      get
      {
        // Any point whose pressure is 32767 reports invalid, not only the POINT_NOT_USED instance,
        // whatever its compliance.
        return !(pressure == 32767);
      }
    }

    internal ComplPoint()
    {
    }

    public ComplPoint(short pressure, short compliance)
    {
      this.pressure = pressure;
      this.compliance = new ComplVal(compliance);
    }

    public ComplPoint(short pressure, ComplVal compliance)
    {
      this.pressure = pressure;
      this.compliance = compliance;
    }

    public short Pressure
    {
      get
      {
        return this.pressure;
      }
    }

    public IComplVal Compliance
    {
      get
      {
        return this.compliance;
      }
    }
  }
}
