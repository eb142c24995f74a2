/*
 * Backs up the user and locked template folders into a timestamped folder, then runs a report
 * manager that reconciles all templates, while a small tool window stays on screen.
 * ProcessTemplates drives the run on the calling thread: it shows the window, runs BackupTemplates
 * and then ReconcileTemplates, and closes the window. If the backup throws, reconciliation never
 * starts and the exception goes to the caller. Both backup subfolders are created under the user
 * folder.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.BrisaLor;
using ValbeLia.IxtadorSuite.BradaRenApplication;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using NLog;

namespace ValbeLia.BradaRen
{
    public class TemplateToolUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Assigned only in ReconcileTemplates and kept on the instance after reconciliation
        /// finishes.
        /// </summary>
        private IReportManagerPlugin reportManager;
        private readonly string userFolder;
        private readonly string lockedFolder;

        public TemplateToolUtil(string userFolder, string lockedFolder)
        {
            this.userFolder = userFolder;
            this.lockedFolder = lockedFolder;
        }

        public void ProcessTemplates()
        {
            var window = new TemplateToolWindow
            {
                WindowStyle = WindowStyle.ToolWindow
            };

            
            // DateTime ticks are 100-nanosecond units, so the 25,000,000-tick threshold below
            // equals 2.5 seconds.
            var startTime = DateTime.Now.Ticks;
            
            window.Show();

            // The order matters: templates are copied before reconciliation can change them, so
            // the backup holds the pre-reconcile state.
            BackupTemplates();
            ReconcileTemplates();

            var endTime = DateTime.Now.Ticks;
            // if it took less than 2.5s for anything to happen just wait to avoid an ugly blip
            if (endTime - startTime < 25000000)
            {
                // The pause is a fixed 1.5 s on this thread, not the gap up to 2.5 s; a run of 0.4
                // s keeps the window up for about 1.9 s in total.
                Thread.Sleep(1500);
            }
            window.Close();
        }

        private void ReconcileTemplates()
        {
            // One default configuration object is shared by both providers, so a change made
            // through either provider's Config is seen by the other.
            var configuration = new IxtadorSuiteCore.Domain.ModelEntities.ConfigurationCore();


            var designTimeDataProvider = new TemplateToolDesignTimeDataProvider(configuration);
            var reportDataProvider = new TemplateToolReportDataProvider(configuration);
            // This writes into the shared configuration's ReportConfiguration. The provider's
            // TemplateToolReportSetup copied LogoPath in its constructor, so it keeps the value
            // from before this line.
            reportDataProvider.Config.ReportConfiguration.LogoPath =  Path.Combine(ConfigurationUtil.LogoFilePath, "logo.png");
            var textConfig = new TemplateToolTextConfiguration();

            var reportingConfig = new TemplateToolReportingConfiguration
            {
                TemplateRepositoryDirectoryPath = userFolder,
                LockedTemplateRepositoryPath = lockedFolder
            };

            reportManager = new ReportManager();

            // Initialize must run before TemplateManager is used, because the manager gets its
            // repository paths and data providers from this call.
            reportManager.Initialize(reportingConfig, new TemplateSettings(), textConfig, designTimeDataProvider, reportDataProvider);
            reportManager.TemplateManager.ReconcileAllTemplates();
        }

        private void BackupTemplates()
        {
            // The pattern has no colons, which Windows does not allow in folder names, and it
            // sorts runs in time order by name.
            var currentTime = DateTime.Now.ToString("yyyy.MM.dd_HH.mm.ss");
            var userBackupDir = Path.Combine(this.userFolder, "Backup", currentTime, "UserDefined");
            // The locked backup also goes under the user folder, next to the user-defined backup
            // for the same timestamp.
            var lockedBackupDir = Path.Combine(this.userFolder, "Backup", currentTime, "Locked");
            try
            {
                // CreateDirectory also creates the missing Backup and timestamp parents, and does
                // nothing if the folder already exists.
                Directory.CreateDirectory(userBackupDir);
                Directory.CreateDirectory(lockedBackupDir);

            Logger.Info("Backing up user defined template files");
            // GetFiles lists only top-level files, so subfolders are not copied, including the
            // Backup folder itself.
            foreach (var filePath in Directory.GetFiles(this.userFolder))
            {
                // Overwrite is on, so a second run within the same second replaces the earlier
                // copies instead of failing.
                File.Copy(filePath, Path.Combine(userBackupDir, Path.GetFileName(filePath)), true);
            }

            Logger.Info("Backing up locked template files");
            foreach (var filePath in Directory.GetFiles(this.lockedFolder))
            {
                File.Copy(filePath, Path.Combine(lockedBackupDir, Path.GetFileName(filePath)), true);
            }
            }
            catch (Exception e)
            {
                // Only the message is logged here; the bare throw keeps the original stack trace
                // for the caller.
                Logger.Error(e.Message);
                throw;
            }
        }
    }
}
