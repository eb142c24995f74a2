using System;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  /// <summary>
  /// Vector stored as X and Y; magnitude and angle are derived.
  /// </summary>
  public class ScalarVector : Vector
  {
    private double x;
    private double y;

    public ScalarVector(double _x, double _y)
    {
      this.x = _x;
      this.y = _y;
    }

    public override double X
    {
      get
      {
        return this.x;
      }
    }

    public override double Y
    {
      get
      {
        return this.y;
      }
    }

    public override double V
    {
      get
      {
        return Math.Sqrt(this.x * this.x + this.y * this.y);
      }
    }

    public override double Theta
    {
      get
      {
        // Atan2 of y and x gives the angle over the full circle, within ±π, for every quadrant.
        return Math.Atan2(this.y, this.x);
      }
    }
  }
}
