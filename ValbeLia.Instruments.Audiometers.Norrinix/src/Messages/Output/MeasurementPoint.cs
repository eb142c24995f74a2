/*
 * Pairs one pressure value with the compliance volume measured at it, as a plain settable holder.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output
{
    /// <summary>
    /// Measurment value pair.  Pressure/Compliance
    /// </summary>
    public class MeasurementPoint
    {
        public Pressure Pressure { get; set; }
        public Volume Compliance { get; set; }
    }
}
