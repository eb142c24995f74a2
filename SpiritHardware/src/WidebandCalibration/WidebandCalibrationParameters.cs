namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration
{
    /// <summary>
    /// Parameters used for a wideband calibration.  Values are dependent on probe.
    /// </summary>
    public class WidebandCalibrationParameters
    {
        /// <summary>
        /// List of waveguide lengths in meters.  Should be in assending order by length.
        /// </summary>
        public double[] WaveGuideLengths { get; }

        /// <summary>
        /// The radius of the waveguides in meters.  Assumed all waveguides are the same size.
        /// </summary>
        public double WaveGuideRadius { get; }

        /// <summary>
        /// The sample frequency.
        /// </summary>
        public int SampleFrequency { get; }

        /// <summary>
        /// Number of waveguides.
        /// </summary>
        public int NumberOfTubes { get; }

        /// <summary>
        /// Block size.
        /// </summary>
        public int NumberOfBlocks { get; }

        /// <summary>
        /// Create an instance of <see cref="WidebandCalibrationParameters"/>.
        /// </summary>
        /// <param name="waveGuideLengths">List of waveguide lengths in meters.  Should be in assending order by 
        /// length.</param>
        /// <param name="waveGuideRadius">The radius of the waveguides in meters.  Assumed all waveguides are the 
        /// same size.</param>
        /// <param name="sampleFrequency">The sample frequency.</param>
        /// <param name="numberOfTubes">Number of waveguides.</param>
        /// <param name="numberOfBlocks">Block size.</param>
        public WidebandCalibrationParameters(double[] waveGuideLengths, double waveGuideRadius, int sampleFrequency, int numberOfTubes, int numberOfBlocks)
        {
            // The array is stored as given, so later changes made by the caller show through here.
            WaveGuideLengths = waveGuideLengths;
            WaveGuideRadius = waveGuideRadius;
            SampleFrequency = sampleFrequency;
            NumberOfTubes = numberOfTubes;
            NumberOfBlocks = numberOfBlocks;
        }

        /// <summary>
        /// Gets the standard Spirit parameters.
        /// </summary>
        /// <returns></returns>
        public static WidebandCalibrationParameters GetSpiritParameters()
        {
            // Four tubes of 12, 14.5, 17.5 and 20 mm, each 2 mm in radius, sampled at 22050 Hz in
            // blocks of 1024. The lengths are in ascending order and their count matches
            // NumberOfTubes.
            return new WidebandCalibrationParameters(
                new[] { 12.0 / 1000, 14.5 / 1000, 17.5 / 1000, 20.0 / 1000 },
                2.0 / 1000,
                22050,
                4,
                1024);
        }
    }
}
