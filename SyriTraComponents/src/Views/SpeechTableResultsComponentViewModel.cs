namespace ValbeLia.SyriTra.Views
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCore.Interfaces;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

    using ValbeLia.IxtadorCoreReporting.Views;

    /// <summary>
    /// Speech Table Results Component View Model
    /// </summary>
    /// <seealso cref="ReportComponentViewModel" />
    public class SpeechTableResultsComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechTableResultsComponentViewModel"/> class.
        /// </summary>
        /// <param name="componentConfiguration">The component component configuration.</param>
        /// <param name="configuration">The configuration.</param>
        /// <param name="dataProvider">The data provider.</param>
        public SpeechTableResultsComponentViewModel(IReportComponentConfiguration componentConfiguration, ISpeechTableResultsConfiguration configuration, IDataProvider dataProvider) :
            base(componentConfiguration)
        {
            // Both constructors do the same work; this one also passes componentConfiguration to
            // the base class.
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            // designMode is set before the inner view model is built, matching the order in the
            // other constructor.
            this.designMode = dataProvider.IsDesignTime;
            // configuration is not checked here and is passed on as given.
            this.SpeechComponentMeasureEarViewModel = new SpeechComponentMeasureEarViewModel(configuration, dataProvider);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechTableResultsComponentViewModel" /> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="dataProvider">The data provider.</param>
        public SpeechTableResultsComponentViewModel(ISpeechTableResultsConfiguration configuration, IDataProvider dataProvider) 
        {
            // Without componentConfiguration, the base class is built through its parameterless
            // constructor.
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            this.designMode = dataProvider.IsDesignTime;
            this.SpeechComponentMeasureEarViewModel = new SpeechComponentMeasureEarViewModel(configuration, dataProvider);
        }

        /// <summary>
        /// Gets the speech component measure ear view model.
        /// </summary>
        /// <value>
        /// The speech component measure ear view model.
        /// </value>
        public SpeechComponentMeasureEarViewModel SpeechComponentMeasureEarViewModel { get; }

        /// <summary>
        /// Ends the design mode.
        /// </summary>
        public override void EndDesignMode()
        {
            base.EndDesignMode();

            // Ending design mode is forwarded so that the inner view model leaves design mode
            // together with this component.
            this.SpeechComponentMeasureEarViewModel?.EndDesignMode();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // The inner view model is created by this component and is disposed with it, after the
            // base class.
            this.SpeechComponentMeasureEarViewModel.Dispose();
        }
    }
}
