namespace ZALNERO.Spirit.SpiritHardware.WidebandCalibration.States
{
    /// <summary>
    /// One step of the wideband calibration: a prompt to insert a tube, a measurement of the tube in
    /// infant or adult size, or the end.
    /// </summary>
    internal interface IState
    {
        /// <summary>
        /// True for the measurement with the adult (large diameter) settings.
        /// </summary>
        bool IsAdult { get; }

        /// <summary>
        /// Tube number, from 0.
        /// </summary>
        int Tube { get; }

        /// <summary>
        /// True while the user is asked to insert the next tube.
        /// </summary>
        bool Prompt { get; }

        /// <summary>
        /// True once all tubes are measured.
        /// </summary>
        bool IsDone { get; }

        /// <summary>
        /// The step that follows this one.
        /// </summary>
        IState NextState();
    }
}
