/*
 * Holds a reflex curve as an array of time/compliance points plus a unit. It is built from ready
 * points, from a raw array of processed samples, or empty with unit ul.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ReflexCrv : IReflexCrv
  {
    private ReflexPoint[] points;
    private ComplUnit complUnit;

    public ReflexCrv(ReflexPoint[] pts, ComplUnit unit)
    {
      this.points = pts;
      this.complUnit = unit;
    }

    public ReflexCrv()
    {
      this.points = new ReflexPoint[0];
      this.complUnit = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.ComplUnit.ul;
    }

    public ReflexCrv(short[] StapedialProcessedDataArray)
    {
      this.points = new ReflexPoint[StapedialProcessedDataArray.Length];
      for (short index = 0; (int) index < StapedialProcessedDataArray.Length; ++index)
        this.points[(int) index] = new ReflexPoint((short) (((int) index + 1) * 48), new ComplVal(StapedialProcessedDataArray[(int) index]));
      this.complUnit = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.ComplUnit.ul;
    }

    public bool CurveHasData
    {
      get
      {
        if (this.points != null)
          return this.points.Length > 0;
        return false;
      }
      set
      {
        // Setting true leaves the points unchanged. Setting false replaces them with an empty
        // array, so the getter then returns false.
        if (value)
          return;
        this.points = new ReflexPoint[0];
      }
    }

    public IReflexPoint[] ReflexPoints
    {
      get
      {
        return this.points;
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
