/*
 * Starts a WPF application that sets up file logging and logs its version and arguments. It then
 * runs the examiner, location and reliability migrations in that order while a tool window is
 * shown. An exception from any migration skips the rest and is logged, and a completion message is
 * written either way.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using ValbeLia.IxtadorCore.Logging;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using CaldeLin.Source;
using NLog;

// ReSharper disable once CheckNamespace
namespace CaldeLin
{
    public partial class CaldeLinApp
    {
        /// <summary>
        /// WPF needs an STA UI thread; Run raises Startup and blocks until shutdown.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            CaldeLinApp app = new CaldeLinApp();
            app.InitializeComponent();
            app.Run();
        }

        private void OnAppStartup(object sender, StartupEventArgs e)
        {
            // Configured before the first logger is requested, so later messages reach the tool's
            // log file.
            ConfigureLogging();
            Logger logger = LogManager.GetCurrentClassLogger();
            FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            logger.Info($"CaldeLin Version {versionInfo.FileVersion}");
            try
            {
                // Unlike args, this includes the executable path as its first element.
                foreach (string argument in Environment.GetCommandLineArgs())
                {
                    logger.Info(argument);
                }

                MigrationToolWindow migrationToolWindow = new MigrationToolWindow {WindowStyle = WindowStyle.ToolWindow};
                migrationToolWindow.Show();
                MigrateExaminers.Migrate();
                MigrateLocations.Migrate();
                MigrateReliabilities.Migrate();
                // Holds the window for 2500 ms after the last migration before closing it.
                Thread.Sleep(2500);
                migrationToolWindow.Close();
            }
            catch (Exception ex)
            {
                logger.Error($"CaldeLin Failed: {ex}");
            }
            finally
            {
                logger.Info("CaldeLin complete.");
            }
        }

        private void ConfigureLogging()
        {
            // On a standard Windows install this is ProgramData\ValbeLia\IXTADOR Suite\Logs.
            string logPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "ValbeLia", "IXTADOR Suite", "Logs");
            const string toolPath = @"CaldeLinLog.txt";
            LogService.ConfigureLogging(logPath, toolPath);
        }
    }
}
