/*
 * WPF entry point that sets up file logging, logs the version and raw arguments, reads the -Locked
 * and -User folder options, and hands both folders to TemplateToolUtil. The tool runs once during
 * startup. The finally block shuts the application down whether the run succeeds, the arguments
 * are missing, or an exception occurs. Exceptions are logged, not rethrown.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Windows;
using ValbeLia.IxtadorCore.Logging;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.BradaRen;
using NLog;

namespace ValbeLia.BradaRenApplication
{
    public partial class BradaRenApp : Application
    {
        /// <summary>
        /// Option names passed to CommandLineUtil.FindOption; they match the -Locked= and -User=
        /// forms shown in the usage text.
        /// </summary>
        private const string LockedFolderMoniker = "Locked";
        private const string UserFolderMoniker = "User";
        private readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private void ShowUsage()
        {
            Logger.Info("Usage: BradaRen -Locked=<LockedTemplatePath> -User=<UserTemplatePath>");
        }

        private void OnAppStartup(object sender, StartupEventArgs e)
        {
            // Logging is configured first so that the version line, the arguments and any failure
            // all reach the log file.
            ConfigureLogging();
            var version = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            Logger.Info("TemplateTool Version " + version.FileVersion);
            try
            {
                foreach (string arg in Environment.GetCommandLineArgs())
                {
                    Logger.Info(arg);
                }
                string lockedFolder;
                string userFolder;
                // Both options must be present and non-empty. Locked is checked first, and a
                // missing or empty value in either gives the same warning and usage message.
                if (CommandLineUtil.FindOption(LockedFolderMoniker, out lockedFolder) && !string.IsNullOrEmpty(lockedFolder))
                {
                    if (CommandLineUtil.FindOption(UserFolderMoniker, out userFolder) && !string.IsNullOrEmpty(userFolder))
                    {
                        var templateToolUtil = new TemplateToolUtil(userFolder, lockedFolder);
                        templateToolUtil.ProcessTemplates();
                    }
                    else
                    {
                        Logger.Warn("Missing or invalid command line parameters, cannot continue");
                        ShowUsage();
                    }
                }
                else
                {
                    Logger.Warn("Missing or invalid command line parameters, cannot continue");
                    ShowUsage();
                }



            }
            catch (Exception ex)
            {
                // Formatting the exception itself, not just its message, includes the type and
                // stack trace. Swallowing it here lets the finally block still run Shutdown.
                Logger.Error(string.Format("TemplateTool Failed: {0}", ex));
            }
            finally
            {
                Logger.Info("TemplateTool complete.");
                // Runs on every path, so the process exits as soon as startup work ends; this tool
                // never waits for user interaction.
                Shutdown();
            }
        }
        

        private void ConfigureLogging()
        {
            // CommonApplicationData is machine-wide (typically ProgramData on Windows), so every
            // user's runs log to the same folder.
            var appPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Suite", "Logs");
            LogService.ConfigureLogging(appPath, "BradaRenLog.txt");
        }

        /// <summary>
        /// WPF requires the UI thread to be single-threaded apartment.
        /// </summary>
        [System.STAThreadAttribute()]
        public static void Main(string[] args)
        {
            var app = new BradaRenApp();
            app.InitializeComponent();
            app.Run();
        }

        
    }
}
