/*
 * Holds a compliance curve as an array of pressure/compliance points plus a unit. The points are
 * handed in ready-made, or built from raw short arrays with pressures either generated on a fixed
 * grid or taken from a parallel array. Both short-array constructors set the unit to ul.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ComplCrv : IComplCrv
  {
    private ComplPoint[] complPoints;
    private ComplUnit complUnit;

    internal ComplCrv()
    {
    }

    /// <summary>
    /// Point i gets pressure 200 - 6*i, so count 3 gives 200, 194 and 188. TympArray needs at least
    /// count entries.
    /// </summary>
    public ComplCrv(short[] TympArray, int count)
    {
      this.complPoints = new ComplPoint[count];
      short pressure = 200;
      for (int index = 0; index < count; ++index)
      {
        short compliance = TympArray[index];
        this.complPoints[index] = new ComplPoint(pressure, compliance);
        pressure -= 6;
      }
      this.complUnit = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.ComplUnit.ul;
    }

    public ComplCrv(ComplPoint[] points, ComplUnit unit)
    {
      this.complPoints = points;
      this.complUnit = unit;
    }

    public ComplCrv(short[] TympArray, short[] pressureArray, int count)
    {
        this.complPoints = new ComplPoint[count];
        for (int index = 0; index < count; ++index)
        {
            short compliance = TympArray[index];
            short pressure = pressureArray[index];
            this.complPoints[index] = new ComplPoint(pressure, compliance);
        }
        this.complUnit = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.ComplUnit.ul;
    }


    public IComplPoint[] ComplPoint
    {
      get
      {
        return this.complPoints;
      }
    }

    public IComplUnit ComplUnit
    {
      get
      {
        return this.complUnit;
      }
    }
  }
}
