using NLog;

namespace Ixtador.Oto.VideoCamera
{
    /// <summary>
    ///     Writes the camera library's log messages to NLog, at the level of their log type.
    /// </summary>
    public static class IxtadorCameraLogger
    {
        private static readonly Logger Logger = LogManager.GetLogger("Ixtador.Oto.VideoCamera");

        public static void Log(IxtadorCameraLogType type, string message)
        {
            switch (type)
            {
                case IxtadorCameraLogType.Debug:
                    Logger.Debug(message);
                    break;
                case IxtadorCameraLogType.Info:
                    Logger.Info(message);
                    break;
                case IxtadorCameraLogType.Warn:
                    Logger.Warn(message);
                    break;
                default:
                    Logger.Error(message);
                    break;
            }
        }
    }
}
