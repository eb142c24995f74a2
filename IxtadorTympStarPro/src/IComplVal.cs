namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Interface around the ComplVal schema type.
    /// </summary>
	public interface IComplVal
	{
        /// <summary>
        /// Get the primary value.
        /// </summary>
        short Arg1 { get; }
        
        /// <summary>
        /// Get the second value.
        /// </summary>
        short Arg2 { get; }
	}
}
