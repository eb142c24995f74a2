namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Interface around a compliance curve: the points of a tympanogram and their unit.
    /// </summary>
	public interface IComplCrv
	{
        /// <summary>
        /// Get the points on the compliance curve.
        /// </summary>
        IComplPoint[] ComplPoint { get; }

        /// <summary>
        /// Get the compliance units for the curve.
        /// </summary>
        IComplUnit ComplUnit { get; }
	}

    /// <summary>
    /// Interface that represents a point on the compliance curve.
    /// </summary>
    public interface IComplPoint
    {
        /// <summary>
        /// Pressure of the point in daPa.
        /// </summary>
        short Pressure { get; }

        /// <summary>
        /// A positional, non named compliance value.
        /// </summary>
        IComplVal Compliance { get; }
    }
}
