namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    /// <summary>
    /// Interface around the IReflexCurve schema type.
    /// </summary>
	public interface IReflexCrv
	{
        /// <summary>
        /// Get a list of points on the reflex curve.
        /// </summary>
        IReflexPoint[] ReflexPoints { get; }

        /// <summary>
        /// Get the compliance units for the curve.
        /// </summary>
        IComplUnit ComplUnit { get; }

        /// <summary>
        /// Gets or sets whether the curve has data. Unlike the other members this one has a setter,
        /// so every implementation must accept assignment from callers.
        /// </summary>
        bool CurveHasData { get; set; }
	}

    /// <summary>
    /// Interface that represents a reflex point on the curve.
    /// </summary>
    public interface IReflexPoint
    {
        /// <summary>
        /// Time since the start of the reflex stimulus.
        /// </summary>
        short Time { get; }

        /// <summary>
        /// A positional, non named compliance value.
        /// </summary>
        IComplVal Compliance { get; }
    }
}
