namespace ValbeLia.SyriTra.Views
{
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Util;
    using ValbeLia.IxtadorCoreReporting.Views;
    using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

    using System.ComponentModel;

    /// <summary>
    /// The speech rollover component view model
    /// </summary>
    /// <seealso cref="ValbeLia.IxtadorCoreReporting.Views.ReportComponentViewModel" />
    public class SpeechRolloverComponentViewModel : ReportComponentViewModel
    {
        private readonly IDataProvider dataProvider;

        /// <summary>
        /// Initializes a new instance of the <see cref="SpeechRolloverComponentViewModel" /> class.
        /// </summary>
        /// <param name="dataProvider">The data provider.</param>
        public SpeechRolloverComponentViewModel(IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            // The handler keeps this instance reachable from the provider until Dispose removes
            // it.
            this.dataProvider.PropertyChanged += this.OnDataProviderPropertyChanged;

            // The table is built once; later session replacements are pushed through its
            // SessionHolder and do not rebuild it.
            this.SpeechRolloverTableViewModel = new SpeechRolloverTableViewModel(this.dataProvider.Session);
        }

        private void OnDataProviderPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of Session is forwarded; other provider property changes are ignored.
            if (e.PropertyName == nameof(this.dataProvider.Session))
            {
                this.SpeechRolloverTableViewModel.SessionHolder.Principal = this.dataProvider.Session;
            }
        }

        /// <summary>
        /// Gets or sets the speech rollover table view model.
        /// </summary>
        /// <value>
        /// The speech rollover table view model.
        /// </value>
        public SpeechRolloverTableViewModel SpeechRolloverTableViewModel { get; set; }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            this.SpeechRolloverTableViewModel.Dispose();

            // Unsubscribing stops later Session changes from reaching a table that has already
            // been disposed.
            this.dataProvider.PropertyChanged -= this.OnDataProviderPropertyChanged;
        }
    }
}
