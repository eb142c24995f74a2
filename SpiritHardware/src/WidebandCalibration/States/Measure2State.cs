namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    /// <summary>
    /// Second measurement state.
    /// </summary>
    internal class Measure2State : IState
    {
        /// <summary>
        /// Create an instance of <see cref="Measure2State"/>.
        /// </summary>
        /// <param name="tube">Tube number.</param>
        public Measure2State(int tube)
        {
            Tube = tube;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsAdult => true;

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
        /// If there are additional tubes returns <see cref="PromptState"/> with Tube one larger than the current
        /// tube number.  Otherwise returns <see cref="DoneState"/>.
        /// </summary>
        public IState NextState()
        {
            // Tube 3 is hard-coded as the last one, so the sequence covers four tubes only if it
            // starts at tube 0. It does not read NumberOfTubes.
            return Tube != 3 ? (IState)new PromptState(Tube + 1) : new DoneState();
        }
    }
}
