/*
 * Wraps one NLog logger, named after this class, behind static methods that the audiogram
 * converters call to record unexpected enum or type values at Error level and plain notes at Info
 * or Warn level.
 */
using NLog;

namespace ValbeLia.IxtadorSuite.Noah.Source.AudiogramMetadata
{
    public class AudiogramMetadataLogger
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        public static void LogUnexpectedValue(string type, string value, string methodName)
        {
            var errorMessage = $"Unexpected {type} value {value} encountered in {methodName}";
            Logger.Error(errorMessage);
        }

        public static void Info(string message)
        {
            Logger.Info(message);
        }
        
        public static void Warn(string message)
        {
            Logger.Warn(message);
        }
    }
}
