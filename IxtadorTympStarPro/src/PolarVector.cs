/*
 * Stores an angle theta and a length v, and derives Cartesian X and Y from them.
 */
using System;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class PolarVector : Vector
  {
    private double theta;
    private double v;

    public PolarVector(double theta, double v)
    {
      this.theta = theta;
      this.v = v;
    }

    public override double X
    {
      get
      {
        return this.v * Math.Cos(theta);
      }
    }

    public override double Y
    {
      get
      {
        return this.v * Math.Sin(theta);
      }
    }

    public override double V
    {
      get
      {
        // The stored length is returned as given, so it can be negative, as after a mode 0 or 1
        // subtraction against a larger reference.
        return this.v;
      }
    }

    public override double Theta
    {
      get
      {
        return this.theta;
      }
    }
  }
}
