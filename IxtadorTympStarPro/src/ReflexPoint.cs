/*
 * Pairs a time with a compliance value. The ComplVal passed in is stored as the same reference,
 * and the internal constructor leaves compliance null.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ReflexPoint : IReflexPoint
  {
    private short time;
    private ComplVal compliance;

    internal ReflexPoint()
    {
    }

    public ReflexPoint(short time, ComplVal compliance)
    {
      this.time = time;
      this.compliance = compliance;
    }

    public short Time
    {
      get
      {
        return this.time;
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
