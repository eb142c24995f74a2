using System.Windows;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCore.Services;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Services;
using NLog;

namespace ValbeLia.IxtadorCoreReporting
{
    /// <summary>
    /// Single shared factory; the private constructor means the only instance is the one exposed by
    /// Instance, so every caller sees the same providers and settings.
    /// </summary>
    public class ReportingFactory : IReportingFactory
    {
        #region Constructors

        /// <summary>
        /// Only the template manager and the image file dialog exist after construction; every
        /// other property stays null until Initialize runs.
        /// </summary>
        private ReportingFactory()
        {
            TemplateManager = new TemplateManager();
            FileNameDialogService = FileNameDialogBuilder.CreateOpenImageFileDialog();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Instance singleton of reporting factory.
        /// </summary>
        public static IReportingFactory Instance { get; } = new ReportingFactory();

        /// <summary>
        /// IDataProvider that returns a sample/testable information
        /// </summary>
        public IDataProvider DesignTimeDataProvider { get; private set; }

        /// <summary>
        /// IDataProvider that returns the preferred/actual information
        /// </summary>
        public IDataProvider DataProvider { get; private set; }

        /// <summary>
        /// The complete configuration for the reporting system
        /// </summary>
        public IReportConfiguration Configuration { get; set; }

        public IReportingConfiguration ReportingConfiguration { get; private set; }
    
        /// <summary>
        /// Default configuration for page templates
        /// </summary>
        public ITemplateConfigurationDefaults TemplateConfigurationDefaults { get; private set; }

        /// <summary>
        /// IFileNameDialogService used for Images.
        /// </summary>
        public IFileNameDialogService FileNameDialogService { get; }
       
        /// <summary>
        /// IDialogService that is used to save a dialog
        /// </summary>
        public ITemplateDialogService TemplateDialogService { get; private set; }
      
        /// <summary>
        /// Factory for reporting Objects
        /// </summary>
        public IObjectFactory ReportObjects { get; private set; }

        /// <summary>
        /// Template manager.
        /// </summary>
        public ITemplateManager TemplateManager { get; }

        #endregion

        #region Public Members
       
        /// <summary>
        /// Gets a visual version of the report component for dragging
        /// </summary>
        public FrameworkElement CreateComponentDragVisual(IReportComponentType componentType)
        {
            // DesignTimeDataProvider is null before Initialize, so dragging a component earlier
            // passes null to the component type.
            return componentType.CreateReportComponentVisual(DesignTimeDataProvider);
        }

        /// <summary>
        /// Initialize the report factory and load all the configuration files.
        /// This should only be done once and before anything else is done in the reporting factory
        /// </summary>
        public void Initialize(IReportingConfiguration reportingConfig, IDataProvider designTimeProvider, IDataProvider dataProvider, ITemplateConfigurationDefaults defaults, ITemplateDialogService dialogService, IObjectFactory reportObjects, IComponentFactory componentObjects)
        {
            DesignTimeDataProvider = designTimeProvider;
            DataProvider = dataProvider;
            // Configuration is taken from the actual data provider, so dataProvider must not be
            // null; it is read before the template manager is initialised and passed to it.
            Configuration = dataProvider.ReportConfiguration;
            ReportingConfiguration = reportingConfig;
            TemplateConfigurationDefaults = defaults;
            TemplateDialogService = dialogService;
            ReportObjects = reportObjects;

            // Runs last so the factory's own properties are already set when the template manager
            // starts; calling Initialize again replaces them and re-initialises the same manager.
            TemplateManager.Initialize(Configuration, reportingConfig, reportObjects, componentObjects);
        }

        #endregion
    }
}
