// Stand-in for Ixtador.Spirit.DataStructuresPC.dll (not served): the plain data types shared by the
// instrument and PC code that the project uses.
namespace Ixtador.Spirit.DataStructures
{
    public struct XYPoint
    {
        public XYPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
