/*
 * Hosts the tympanometry configuration screen around a GeneralTympanometryViewModel created with
 * each instance. SaveChanges writes that child's two edited settings into a fresh
 * TympanometryConfiguration, and Dispose releases the base class and then the child.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Tympanometry
{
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

        public void SaveChanges()
        {
            var config = Configuration.Instance;

            // Kept so the replaced configuration object can be disposed once the new one has been
            // built from it.
            var tympConfiguration = config.TympanometryConfiguration;

            // Copies the current configuration and overrides only the two settings this screen
            // edits. The old object is disposed afterwards, not before, because the copy
            // constructor reads from it.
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

            generalTypanometryViewModel.Dispose();
        }

        #endregion

        #region Fields

        private readonly GeneralTympanometryViewModel generalTypanometryViewModel = new GeneralTympanometryViewModel();

        #endregion
    }
}
