/*
 * Replaces the whole NLog setup with one file target, so any earlier targets and rules stop
 * applying once ConfigureLogging runs.
 */
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace ValbeLia.IxtadorCore.Logging
{
    /// <summary>
    /// Sets up NLog for a program: one log file in the given folder, kept in a few archives.
    /// </summary>
    public static class LogService
    {
        public const string DefaultLayout = "${longdate} ${pad:padding=-5:${level:uppercase=true}} ${logger} - ${message} ${exception:format=toString}";

        /// <summary>
        /// Uses the default layout and logs Info and above.
        /// </summary>
        public static void ConfigureLogging(string logFolder, string logFileName)
        {
            ConfigureLogging(logFolder, logFileName, DefaultLayout, LogLevel.Info);
        }

        public static void ConfigureLogging(string logFolder, string logFileName, string layout, LogLevel minimumLevel)
        {
            // When the file passes 10 × 1024 × 1024 = 10,485,760 bytes it is archived. At most
            // five archives are kept, and missing folders are created.
            var fileTarget = new FileTarget("file")
            {
                FileName = Path.Combine(logFolder, logFileName),
                Layout = layout,
                ArchiveAboveSize = 10 * 1024 * 1024,
                MaxArchiveFiles = 5,
                CreateDirs = true
            };

            var configuration = new LoggingConfiguration();
            configuration.AddTarget(fileTarget);
            // Everything from minimumLevel up to Fatal goes to the file.
            configuration.AddRule(minimumLevel, LogLevel.Fatal, fileTarget);
            LogManager.Configuration = configuration;
        }
    }
}
