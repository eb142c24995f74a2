namespace ValbeLia.SyriTra.Views
{
    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCoreReporting.Views;
    using ValbeLia.IxtadorSuiteCore.Configuration;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry;

    /// <summary>
    /// StengerComponentViewModel
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCoreReporting.Views.ReportComponentViewModel" />
    public class StengerComponentViewModel : ReportComponentViewModel
    {
        private readonly StengerConfiguration configuration;

        /// <summary>
        /// Initializes a new instance of the <see cref="StengerComponentViewModel" /> class.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        /// <param name="dataProvider">The data provider.</param>
        public StengerComponentViewModel(StengerConfiguration configuration, IDataProvider dataProvider)
        {
            // Only dataProvider's check result is discarded; configuration is kept from the return
            // value.
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            this.configuration = ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));

            // The flag is set before the Stenger view model is created, because that view model
            // receives the same value.
            this.designMode = dataProvider.IsDesignTime;

            // Any Source other than Speech, including an unset one, maps to the low-frequency
            // pure-tone test.
            var testType = Equals(configuration.Source, StengerSources.Speech)
                               ? TestType.Speech
                               : TestType.PureToneLowFrequency;

            this.StengerViewModel = new StengerViewModel(dataProvider, testType, this.designMode);
        }

        /// <summary>
        /// Gets the Stenger view model.
        /// </summary>
        /// <value>
        /// The Stenger view model.
        /// </value>
        public StengerViewModel StengerViewModel { get; }

        /// <summary>
        /// Gets the header.
        /// </summary>
        /// <value>
        /// The header.
        /// </value>
        public string Header => this.configuration.Header;

        /// <summary>
        /// Gets the source.
        /// </summary>
        /// <value>
        /// The source.
        /// </value>
        public StengerSources Source => this.configuration.Source;

        /// <summary>
        /// Determines whether this instance is changed.
        /// </summary>
        /// <returns></returns>
        public override bool IsChanged()
        {
            // The changed state comes from the configuration alone; changes in the Stenger view
            // model do not count.
            return this.configuration.IsChanged();
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            this.StengerViewModel.Dispose();

            // In design mode the configuration is not disposed here.
            if (!this.designMode)
            {
                this.configuration.Dispose();
            }
        }
    }
}
