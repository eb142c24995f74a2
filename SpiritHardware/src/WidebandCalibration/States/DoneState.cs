namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    /// <summary>
    /// Final calibration state.
    /// </summary>
    internal class DoneState : IState
    {
        /// <summary>
        /// Always false.
        /// </summary>
        public bool IsAdult => false;

        /// <summary>
        /// Always 0.
        /// </summary>
        public int Tube => 0;

        /// <summary>
        /// Always false.
        /// </summary>
        public bool Prompt => false;
        
        /// <summary>
        /// Always null.
        /// </summary>
        public IState NextState()
        {
            // Null ends the sequence; callers test IsDone before asking for a next state.
            return null;
        }

        /// <summary>
        /// Always true.
        /// </summary>
        public bool IsDone => true;
    }
}
