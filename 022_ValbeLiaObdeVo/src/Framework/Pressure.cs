using ValbeLia.ObdeVo.Properties;
using ValbeLia.ObdeVo.Util;

namespace ValbeLia.ObdeVo.Framework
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
