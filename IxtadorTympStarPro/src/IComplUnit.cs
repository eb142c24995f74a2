namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Interface around ComplUnit and derived types.
    /// </summary>
	public interface IComplUnit
	{
        /// <summary>
        /// Get the arg unit value
        /// </summary>
        short ArgUnit1 { get; }

        /// <summary>
        /// Get the second arg unit
        /// </summary>
        short ArgUnit2 { get; }

        /// <summary>
        /// Get the divisor value.
        /// </summary>
        float Divisor { get; }
	}
}
