/*
 * Presents QuickSIN results for one ear as a report component. It listens to the configuration's
 * PropertyChanged directly and, on a Layout change, recomputes Ear and announces EarHeader. The
 * ear table view model is created once in the constructor and kept for the component's lifetime.
 */
using System.ComponentModel;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.SpeechViews;

namespace ValbeLia.SyriTra.Views
{
    public class QuickSinComponentViewModel : ReportComponentViewModel
    {
        private readonly bool designMode;
        readonly QuickSinConfiguration configuration;

        public QuickSinComponentViewModel(
            QuickSinConfiguration configuration,
            IDataProvider dataProvider)
        {
            dataProvider.VerifyMandatoryArgument("dataProvider");
            this.configuration = configuration.VerifyMandatoryArgument("configuration");
            this.configuration.PropertyChanged += this.OnConfigurationPropertyChanged;

            this.designMode = dataProvider.IsDesignTime;
            this.QuickSinEarTableViewModel = new QuickSinEarViewModel(
                configuration,
                dataProvider);
            this.Ear = configuration.Layout.ToEar();
        }

        public QuickSinEarViewModel QuickSinEarTableViewModel { get; }

        /// <summary>
        /// For example, a layout whose LinguaFranca is "Left" gives "Left (" followed by the
        /// SnrPhrase resource and ")".
        /// </summary>
        public string EarHeader => this.configuration.Layout.LinguaFranca + " (" + Resources.SnrPhrase + ")";

        public Ear Ear { get; private set; }

        public override void Dispose()
        {
            base.Dispose();

            this.configuration.PropertyChanged -= this.OnConfigurationPropertyChanged;
            this.QuickSinEarTableViewModel.Dispose();
            // At design time the configuration is left undisposed.
            if (!designMode)
            {
                this.configuration.Dispose();
            }
        }

        private void OnConfigurationPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Comparing against nameof keeps the string in step with the property name, and every
            // other configuration change is ignored.
            if (nameof(QuickSinConfiguration.Layout).Equals(e.PropertyName))
            {
                this.Ear = configuration.Layout.ToEar();
                this.RaisePropertyChangedEvent(nameof(EarHeader));
            }
        }
    }
}
