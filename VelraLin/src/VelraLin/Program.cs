using System;
using System.IO;
using ValbeLia.IxtadorCore.Logging;
using ValbeLia.IxtadorCore.Util;
using NLog;

namespace VelraLin
{
    /// <summary>
    /// The start of VelraLin.exe. The reporting core's TemplateUtil runs it hidden as
    /// VelraLin -Source="template" -UserFolder="user folder" -LockedFolder="locked folder", waits for
    /// it and reads the thumbnail file it writes into the user folder when it exits with 1.
    /// </summary>
    public static class Program
    {
        private const string SourceMoniker = "Source";
        private const string UserFolderMoniker = "UserFolder";
        private const string LockedFolderMoniker = "LockedFolder";
        private const int ThumbnailWritten = 1;
        private const int NoThumbnail = 0;
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The thumbnail is drawn with WPF visuals, which need a single-threaded apartment.
        /// </summary>
        [STAThread]
        public static int Main()
        {
            LogService.ConfigureLogging(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Suite", "Logs"), "VelraLinLog.txt");
            try
            {
                if (CommandLineUtil.FindOption(SourceMoniker, out string source) && !string.IsNullOrEmpty(source)
                    && CommandLineUtil.FindOption(UserFolderMoniker, out string userFolder) && !string.IsNullOrEmpty(userFolder)
                    && CommandLineUtil.FindOption(LockedFolderMoniker, out string lockedFolder) && !string.IsNullOrEmpty(lockedFolder))
                {
                    return new TemplateThumbnailGenerator().GenerateThumbnail(userFolder, lockedFolder, source) ? ThumbnailWritten : NoThumbnail;
                }

                Logger.Warn("Missing or invalid command line parameters, cannot continue");
                Logger.Info("Usage: VelraLin -Source=<TemplatePath> -UserFolder=<UserTemplatePath> -LockedFolder=<LockedTemplatePath>");
            }
            catch (Exception ex)
            {
                // An unreadable template throws; any failure means no thumbnail.
                Logger.Error(ex);
            }

            return NoThumbnail;
        }
    }
}
