/*
 * Abstract two-dimensional vector exposing Cartesian X and Y, length V and angle Theta.
 */
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public abstract class Vector
  {
    /// <summary>
    /// Subtracts the X and Y components and always returns a ScalarVector.
    /// </summary>
    public static Vector operator -(Vector c1, Vector c2)
    {
      return new ScalarVector(c1.X - c2.X, c1.Y - c2.Y);
    }

    public abstract double X { get; }

    public abstract double Y { get; }

    public abstract double V { get; }

    public abstract double Theta { get; }
  }
}
