/*
 * Holds a compliance reading as two raw shorts. The one-argument constructor sets the second to 0,
 * and the internal constructor leaves both at their default of 0.
 */
using System.Xml;

namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
  public class ComplVal : IComplVal
  {
    private short arg1;
    private short arg2;

    internal ComplVal()
    {
    }

    public ComplVal(short value)
    {
      this.arg1 = value;
      this.arg2 = (short) 0;
    }

    public ComplVal(short value, short value2)
    {
      this.arg1 = value;
      this.arg2 = value2;
    }

    public short Arg1
    {
      get
      {
        return this.arg1;
      }
    }

    public short Arg2
    {
      get
      {
        return this.arg2;
      }
    }
  }
}
