/*
 * Wraps a whole-number pressure tagged with the DaPa unit and formats it as the number followed by
 * the resource unit text.
 */
using ValbeLia.IxtadorCore.Properties;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Integer pressure in daPa.
    /// </summary>
    public class Pressure : UnitizedValue<int>
    {
        public Pressure(int value)
            : base(value, Framework.Unit.DaPa)
        {
        }

        public string Format()
        {
            return StringUtil.Join(DoubleUtil.Format(Value, "0"), Resources.DaPa);
        }
    }
}
