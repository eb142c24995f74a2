/*
 * Loads a reporting plugin through MEF from the application directory and initializes it with
 * suite template settings, static design-time data and Noah patient and session data. The
 * constructor stores the bridge and then runs the load, which fills the imported
 * IReportManagerPlugin field through a composition container. Load errors are logged rather than
 * thrown, so ReportManager can be null afterwards.
 */
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuite.Noah.Source;
using ValbeLia.IxtadorSuite.Reports;
using ValbeLia.IxtadorSuite.Util;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using NLog;
using System;

namespace ValbeLia.IxtadorSuite.Noah
{
    using Session = IxtadorCore.Domain.ModelEntities.Session;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorCore.Reporting.Configurations;
    using ValbeLia.IxtadorCore.Util;

    public class NoahReportBuilder
    {
        private readonly NoahBridge noahBridge;

        /// <summary>
        /// Set by SatisfyImportsOnce in LoadReportPlugin; stays null when composition fails or
        /// finds no matching export.
        /// </summary>
        [Import( typeof(IReportManagerPlugin) )]
        private IReportManagerPlugin reportManager;

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NoahReportBuilder(NoahBridge noahBridge)
        {
            // The bridge must be assigned before LoadReportPlugin runs, because the load reads the
            // current patient and selected session from it.
            this.noahBridge = noahBridge.VerifyMandatoryArgument("noahBridge");

            this.LoadReportPlugin();
        }

        public IReportManagerPlugin ReportManager
        {
            get { return this.reportManager; }
        }

        private void LoadReportPlugin()
        {
            try
            {
                var catalog = new DirectoryCatalog(AppDomain.CurrentDomain.BaseDirectory, "IXTADORReporting.dll");
                var container = new CompositionContainer(catalog);
                container.SatisfyImportsOnce(this);
            }
            catch(Exception exception)
            {
                Logger.Error("Load report plugin failed: " + exception.Message);
            }
            finally
            {
                Logger.Info(this.reportManager == null ? "Unable to load report plugin." : "Report plugin loaded.");
                
                // Providers are built in finally so this setup runs even when composition throws;
                // the null-conditional Initialize call below skips it when no plugin was imported.
                var templateSettings = SuiteReportSettings.Instance.TemplateSettings;

                var staticData = new SuiteReportDesignTimeDataProvider( IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance );

                Patient patient = this.noahBridge.GetCurrentPatient();

                // Null when no session of the patient has the bridge's selected session id; it is
                // passed on to the data provider as is.
                Session session = patient.Sessions.FirstOrDefault( s => s.EntityId == this.noahBridge.SelectedSession );

                var dynamicData = new NoahReportDataProvider( patient, session )
                {
                    AudiometrySetup = new AudiometryReportSetup()
                };

                this.reportManager?.Initialize( new ReportingConfiguration(), templateSettings, new SuiteTemplateConfiguration(), staticData, dynamicData );
            }
        }
    }
}
