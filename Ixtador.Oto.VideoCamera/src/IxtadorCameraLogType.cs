namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     Defines type of log to be processed by ixtador camera libraries
    /// </summary>
    public enum IxtadorCameraLogType
    {
        /// <summary>
        /// Values rise with severity, from Debug at 0 to Error at 3.
        /// </summary>
        Debug = 0,
        Info = 1,
        Warn = 2,
        Error = 3
    }
}
