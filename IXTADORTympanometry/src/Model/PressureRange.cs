/*
 * A closed set of two pressure sweep ranges, created only through the private constructor. The
 * default is chosen once, when the type is initialized.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// Pressure sweep range. Normal is the default.
    /// </summary>
    public sealed class PressureRange : Enumeration<PressureRange>
    {
        static PressureRange()
        {
            // Normal already exists at this point, because static field initializers run first.
            DefaultValue = Normal;
        }

        public static readonly PressureRange Normal = new PressureRange("Normal");
        public static readonly PressureRange Wide = new PressureRange("Wide");

        private PressureRange(string moniker)
            : base(moniker)
        {
        }
    }
}
