namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    /// <summary>
    /// Prompt state.  This state happens between <see cref="Measure2State"/> and <see cref="Measure1State"/> if
    /// additional tubes needes to be measured.
    /// </summary>
    internal class PromptState : IState
    {
        /// <summary>
        /// Create an instance of <see cref="PromptState"/>.
        /// </summary>
        /// <param name="tube">Tube number.</param>
        public PromptState(int tube)
        {
            // The tube number has already been advanced here by Measure2State, so the prompt
            // refers to the tube about to be inserted.
            Tube = tube;
        }

        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsAdult => false;

        /// <summary>
        /// Tube number.
        /// </summary>
        public int Tube { get; }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool Prompt => true;

        /// <summary>
        /// Is always false.
        /// </summary>
        public bool IsDone => false;

        /// <summary>
        /// Returns an instance of <see cref="Measure1State"/> with the same Tube Number.
        /// </summary>
        public IState NextState()
        {
            // After the prompt, measuring starts again at the first measurement of the new tube.
            return new Measure1State(Tube);
        }
    }
}
