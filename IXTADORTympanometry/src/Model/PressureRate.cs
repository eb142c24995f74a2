/*
 * Pressure sweep rates, each with a moniker that includes the unit and a numeric Value in
 * daPa/sec; the default is 12.5 and Manual carries 0. GetMonikerWithoutUnit maps a moniker string
 * back to text without the unit.
 */
using System.Globalization;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    public sealed class PressureRate : Enumeration<PressureRate>
    {
        static PressureRate()
        {
            DefaultValue = _12Point5DaPaSec;
        }

        public static readonly PressureRate _12Point5DaPaSec = new PressureRate("12.5 daPa/sec", 12.5D);
        public static readonly PressureRate _50DaPaSec = new PressureRate("50 daPa/sec", 50.0);
        public static readonly PressureRate _200DaPaSec = new PressureRate("200 daPa/sec", 200.0);
        /// <summary>
        /// Value is 600 while the moniker names both 600 and 200.
        /// </summary>
        public static readonly PressureRate _600DaPaSec = new PressureRate("600/200 daPa/sec", 600.0);
        public static readonly PressureRate _400DaPaSec = new PressureRate("400 daPa/sec", 400.0);
        public static readonly PressureRate Manual = new PressureRate("Manual", 0.0);

        private PressureRate(string moniker, double value)
            : base(moniker)
        {
            Value = value;
        }

        /// <summary>
        /// Ignores the instance it is called on and matches only the argument. Numeric entries
        /// format Value with the invariant culture, so 12.5 gives "12.5" and 50.0 gives "50" in any
        /// locale; the 600 entry and Manual return fixed text, and any other string gives an empty
        /// string.
        /// </summary>
        public string GetMonikerWithoutUnit(string moniker)
        {
            if (Equals(moniker, _12Point5DaPaSec.Moniker))
                return _12Point5DaPaSec.Value.ToString(CultureInfo.InvariantCulture);
            else if (Equals(moniker, _50DaPaSec.Moniker))
                return _50DaPaSec.Value.ToString(CultureInfo.InvariantCulture);
            else if (Equals(moniker, _200DaPaSec.Moniker))
                return _200DaPaSec.Value.ToString(CultureInfo.InvariantCulture);
            else if (Equals(moniker, _600DaPaSec.Moniker))
                return "600/200";
            else if (Equals(moniker, _400DaPaSec.Moniker))
              return _400DaPaSec.Value.ToString(CultureInfo.InvariantCulture);          
            else if (Equals(moniker, Manual.Moniker))
                return "0.0";

            return string.Empty;
        }

        public double Value { get; private set; }
    }
}
