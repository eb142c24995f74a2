/*
 * Wraps a whole number of milliseconds; Seconds turns 1500 into 1.5.
 */
using ValbeLia.IxtadorCore.Util;
namespace ValbeLia.IxtadorCore.Framework
{
    public class Millisecond : ValueHolder<int>
    {
        public Millisecond(int value) : base(value) { }

        public double Seconds => Value / 1000d;
    }
}
