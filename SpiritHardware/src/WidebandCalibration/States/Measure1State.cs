namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    /// <summary>
    /// First measurement state.
    /// </summary>
    internal class Measure1State : IState
    {
        /// <summary>
        /// Create an instance of <see cref="Measure1State"/>.
        /// </summary>
        /// <param name="tube">Tube number.</param>
        public Measure1State(int tube)
        {
            // The tube number is carried unchanged into Measure2State, so both measurements of one
            // tube share it.
            Tube = tube;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsAdult => false;

        /// <summary>
        /// Is always false.
        /// </summary>
        public bool IsDone => false;

        /// <summary>
        /// Is always false.
        /// </summary>
        public bool Prompt => false;

        /// <summary>
        /// Tube number.
        /// </summary>
        public int Tube { get; }

        /// <summary>
        /// Returns an instance of <see cref="Measure2State"/> with the same Tube number.
        /// </summary>
        public IState NextState()
        {
            // Every tube is measured twice, first with IsAdult false and then with IsAdult true.
            return new Measure2State(Tube);
        }
    }
}
