using System.ComponentModel;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;

namespace ValbeLia.SyriTra.Views
{
    /// <summary>
    /// Audiometry symbols component view model
    /// </summary>
    public class AudiometrySymbolsComponentViewModel : ReportComponentViewModel
    {
        private AudiometryLegendViewModel audiometryLegendViewModel;

        /// <summary>
        /// Audiometry legend configuration holder
        /// </summary>
        private readonly PrincipalHolder<AudiometryLegendConfiguration> configurationHolder;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="configuration">Audiometry legend configuration</param>
        /// <param name="dataProvider">Data provider</param>
        public AudiometrySymbolsComponentViewModel(AudiometryLegendConfiguration configuration, IDataProvider dataProvider)
        {
            // Changing the symbol set rebuilds the legend view model.
            configurationHolder = new PrincipalHolder<AudiometryLegendConfiguration>(configuration);
            configurationHolder.Add(p => p.SymbolSet, OnSymbolSetChanged);

            designMode = dataProvider.IsDesignTime;

            AudiometryLegendViewModel = CreateAudiometryLegendViewModel();

            // Any legend option change also rebuilds the legend, reusing the symbol set handler.
            configuration.AudiometryLegendOptions.PropertyChanged += OnSymbolSetChanged;
        }

        /// <summary>
        /// Audiometry legend data binding.
        /// </summary>
        public AudiometryLegendViewModel AudiometryLegendViewModel
        {
            get { return audiometryLegendViewModel; }
            set { SetProperty(ref audiometryLegendViewModel, value, nameof(AudiometryLegendViewModel)); }
        }

        /// <summary>
        /// Creates the audiometry legend view model.
        /// </summary>
        /// <returns>Audiometry legend view model with updated data.</returns>
        private AudiometryLegendViewModel CreateAudiometryLegendViewModel()
        {
            return new AudiometryLegendViewModel(configurationHolder.Principal, configurationHolder.Principal.SymbolSet);
        }

        private void OnSymbolSetChanged(object sender, PropertyChangedEventArgs e)
        {
            AudiometryLegendViewModel = CreateAudiometryLegendViewModel();
        }

        /// <inheritdoc />
        public override void Dispose()
        {
            base.Dispose();

            // The symbol set handler is removed before the configuration is disposed, so disposal
            // cannot trigger a rebuild.
            configurationHolder.Remove(p => p.SymbolSet, OnSymbolSetChanged);

            if (configurationHolder.Principal != null)
            {
                configurationHolder.Principal.AudiometryLegendOptions.PropertyChanged -= OnSymbolSetChanged;
            }

            // The configuration is disposed only outside design time and only when the holder
            // still has one.
            if (configurationHolder.Principal != null && !designMode)
            {
                // Reset property in suite session configuration that shouldn't with next graphics view focus shift.
                configurationHolder.Principal.Dispose();
            }

            configurationHolder.Dispose();

            // The legend is disposed last, after its configuration.
            AudiometryLegendViewModel.Dispose();
        }
    }
}
