/*
 * Acts as the MEF-exported entry point that wires the reporting services together and routes
 * finished reports to viewing, printing or saving. Initialize must run first: it creates the view
 * and template services, gives the template service the view and print completion callbacks,
 * initializes the shared reporting factory and subscribes to the data provider. Rendering finishes
 * in the Complete callbacks, which dispose templates where required, act on the rendered file and
 * raise ReportCompleted with its location. Dispose removes the data provider subscription, so it
 * also needs Initialize to have run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Reports;
using ValbeLia.IxtadorCoreReporting.Services;
using ValbeLia.BrisaLor.Services;
using IReportingFactory = ValbeLia.IxtadorCoreReporting.Interfaces.IReportingFactory;

namespace ValbeLia.BrisaLor
{
    /// <summary>
    /// Main entry class for the Report Manager DLL
    /// </summary>
    [Export(typeof(IReportManagerPlugin))]
    public class ReportManager : IReportManagerPlugin, IDisposable
    {
        #region Public Events

        /// <summary>
        /// Raised with the rendered report's location by each of the three Complete callbacks, and
        /// nowhere else.
        /// </summary>
        public event Action<string> ReportCompleted;

        #endregion Public Events

        #region Private Fields

        private IDataProvider dataProvider;
        /// <summary>
        /// The property name that triggers pushing the provider's report configuration onward.
        /// </summary>
        private const string ReportConfiguration = "ReportConfiguration";

        private IViewService viewService;
        private ITemplateService templateService;
        private TemplateDialogService templateDialogService;

        private readonly PrintService printService = new PrintService();
        /// <summary>
        /// Templates queued by PrintReport for disposal; CompletePrintReport takes them out again.
        /// </summary>
        private readonly List<Template> templatesToDisposeAfterPrint = new List<Template>();

        #endregion Private Fields

        #region Public Methods

        public void Initialize(IReportingConfiguration reportingConfig, ITemplateSettings settings, ITemplateConfigurationDefaults defaults,
            IDataProvider designTimeProvider, IDataProvider dataProvider)
        {
            ViewService = new ViewService();

            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");

            templateDialogService = new TemplateDialogService(TemplateManager);

            TemplateService = new TemplateService(TemplateManager, templateDialogService, settings, ViewService)
            {
                OnCompleteView = CompleteViewReport,
                OnCompletePrint = CompletePrintReport
            };
            
            // Reading ReportingObjectFactory.Instance and ComponentFactory.Instance here builds
            // those singletons if needed, which scans the plug-in assemblies.
            ReportingFactory.Initialize(reportingConfig, designTimeProvider, dataProvider, defaults, templateDialogService, ReportingObjectFactory.Instance.ReportingObjects, ComponentFactory.Instance);
            

            this.dataProvider.PropertyChanged += OnDataProviderChanged;
        }

        public IViewService ViewService
        {
            get => viewService;
            private set => viewService = value;
        }

        public ITemplateService TemplateService
        {
            get => templateService;
            private set => templateService = value;
        }

        public ITemplateManager TemplateManager => ReportingFactory.TemplateManager;

        private IReportingFactory ReportingFactory => ValbeLia.IxtadorCoreReporting.ReportingFactory.Instance;


        public void PrintDefaultReport()
        {
            TemplateService.PrintDefaultTemplate();
        }

        /// <summary>
        /// When deleteTemplateAfterPrint is set, the template is disposed once it is rendered, and
        /// only if it is a Template.
        /// </summary>
        public void PrintReport(ITemplateInfo templateInfo, bool deleteTemplateAfterPrint = false)
        {
            var template = TemplateManager.GetTemplateFromInfo(templateInfo);
            // Only a Template can be queued; other ITemplate implementations are printed but never
            // disposed here.
            if(deleteTemplateAfterPrint && template is Template printedTemplate)
            {
                templatesToDisposeAfterPrint.Add(printedTemplate);
            }
            TemplateService.PrintTemplate(template);
        }

        public void SaveReport(ITemplateInfo templateInfo, string fileName)
        {
            // A null info returns without rendering, so no ReportCompleted follows.
            if (templateInfo == null)
            {
                return;
            }

            var templateToPrint = TemplateManager.GetTemplateFromInfo(templateInfo);

            // Rendering runs asynchronously, so the template is disposed when CompleteSaveReport
            // runs.
            CustomReportUtil.RenderCustomReportAsync(templateToPrint, ReportingFactory.Configuration, CompleteSaveReport, fileName);
        }


        /// <summary>
        /// The cast relies on Initialize having assigned a TemplateService.
        /// </summary>
        public void ManageTemplatesFromPrimaryView(Window owner)
        {
            ((TemplateService) TemplateService).ManageTemplatesFromPrimaryView(owner);
        }
        #endregion  Public Methods

        #region Callbacks
        /// <summary>
        /// Every saved Template is disposed, whether or not the caller asked, before listeners hear
        /// of the file.
        /// </summary>
        private void CompleteSaveReport(ITemplate template, string renderedReportLocation)
        {
            (template as Template)?.Dispose();
            ReportCompleted?.Invoke(renderedReportLocation);
        }

        private void CompleteViewReport(ITemplate template, string renderedReportLocation)
        {
            this.ViewService.View(renderedReportLocation);
            ReportCompleted?.Invoke(renderedReportLocation);
        }

        private void CompletePrintReport(ITemplate template, string renderedReportLocation)
        {
            // Remove returns true only for a template that PrintReport queued, so unflagged
            // templates survive printing and a queued one is disposed once.
            if (template is Template printedTemplate && templatesToDisposeAfterPrint.Remove(printedTemplate))
            {
                printedTemplate.Dispose();
            }
            this.printService.Print(renderedReportLocation);
            ReportCompleted?.Invoke(renderedReportLocation);
        }

        private void OnDataProviderChanged(object sender, System.ComponentModel.PropertyChangedEventArgs args)
        {
            // A notification with a null or empty property name doesn't match, so it doesn't
            // refresh the configuration.
            if(args.PropertyName == ReportConfiguration)
            {
                // The chained assignment sets TemplateManager.ReportConfiguration first, then
                // gives ReportingFactory.Configuration the same value.
                ReportingFactory.Configuration = TemplateManager.ReportConfiguration = dataProvider.ReportConfiguration;
            }
        }

        #endregion Callbacks

        public void Dispose()
        {
            dataProvider.PropertyChanged -= OnDataProviderChanged;
        }
    }
}
