using System;
using NLog;

namespace ValbeLia.IxtadorCore.Util
{
    public static class OsVersionUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Writes the name, version and word size of the operating system to the log.
        /// </summary>
        public static void LogOsNameAndVersion()
        {
            Logger.Info($"Operating system: {Environment.OSVersion.VersionString} ({(Environment.Is64BitOperatingSystem ? "64" : "32")}-bit)");
        }
    }
}
