namespace ValbeLia.IxtadorCore.Framework
{
    /// <summary>
    /// Volume is always expressed in cubic centimetres.
    /// </summary>
    public class Volume : UnitizedValue<double>
    {
        /// <summary>
        /// Initializes a new <see cref="Volume" />.
        /// </summary>
        /// <param name="value">The value.</param>
        public Volume(double value)
            : base(value, Unit.CubicCentimeter)
        {
            
        }
    }
}
