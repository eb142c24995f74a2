using ValbeLia.IxtadorCore.Framework;
using ValbeLia.AlviNo.AlviNoApplication.Domain.ModelEntities;
using ValbeLia.AlviNo.Properties;
using ValbeLia.AlviNoCore.Configuration.Suite;
using ValbeLia.AlviNoCore.Domain.ModelEntities;
using Configuration = ValbeLia.AlviNo.AlviNoApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.AlviNo.Screens.ConfigurationScreen.Tympanometry
{
    /// <summary>
    /// Groups the tympanometry settings pages and writes their values back to the shared
    /// configuration.
    /// </summary>
    public class TympanometryConfigurationViewModel : ViewModel
    {
        #region Constructors

        public TympanometryConfigurationViewModel()
        {
            Name = Resources.TympanometryPhrase;
        }

        #endregion

        #region Properties

        public GeneralTympanometryViewModel GeneralTypanometryViewModel
        {
            get { return generalTypanometryViewModel; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Creates a copied configuration with the edited values, swaps it in, and only then
        /// disposes the old instance.
        /// </summary>
        public void SaveChanges()
        {
            var config = Configuration.Instance;

            // Keeps the old instance so it can be disposed after the copy has been made from it.
            var tympConfiguration = config.TympanometryConfiguration;

            config.TympanometryConfiguration = new TympanometryConfiguration(config.TympanometryConfiguration)
            {
                DisplayNormativeCurves =
                    generalTypanometryViewModel.DisplayNormativeCurves.Value,
                DefaultView =
                    generalTypanometryViewModel.DefaultViewMapped
            };

            if (tympConfiguration != null) tympConfiguration.Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();

            // The child view model is created with this instance, so it is disposed together with
            // it.
            generalTypanometryViewModel.Dispose();
        }

        #endregion

        #region Fields

        private readonly GeneralTympanometryViewModel generalTypanometryViewModel = new GeneralTympanometryViewModel();

        #endregion
    }
}
