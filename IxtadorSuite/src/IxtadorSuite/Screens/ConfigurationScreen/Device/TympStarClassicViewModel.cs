/*
 * Lets the user pick the tympanometer serial number stored in the shared tympanometry
 * configuration. The constructor wraps the current serial number and its list of choices in a
 * factory-built property, which reports changes through OnPropertyChangedEvent. SaveChanges then
 * replaces the configuration in Configuration.Instance with a copy that carries the chosen value,
 * and disposes the old one.
 */
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class TympStarClassicViewModel : ViewModel
    {
        #region Statics

        public static readonly string TympstarSerialNumberPropertyName =
            TypeUtil.GetPropertyName<TympStarClassicViewModel>(x => x.TympstarSerialNumber);

        #endregion

        #region Fields

        private readonly ViewModelProperty<ShortText> tympstarSerialNumberProperty;

        private ViewModelPropertyFactory<TympStarClassicViewModel> propertyFactory;

        #endregion


        public TympStarClassicViewModel()
        {
            Name = Resources.TympanometryPhrase;

            // This holds a shared reference.
            var config = Configuration.Instance;
            propertyFactory = new ViewModelPropertyFactory<TympStarClassicViewModel>(OnPropertyChangedEvent);
            // Passing the readonly field as out is allowed here only because this is the
            // constructor.
            propertyFactory.CreateProperty(TympstarSerialNumberPropertyName, Resources.TympstarSerialNumberPhrase,
                Resources.TympstarSerialNumberToolTip, out tympstarSerialNumberProperty,
                config.TympanometryConfiguration.TympanometerSerialNumbers,
                config.TympanometryConfiguration.TympanometerSerialNumber);
        }

        public IViewModelProperty<ShortText> TympstarSerialNumber { get { return tympstarSerialNumberProperty; } }

        public void SaveChanges()
        {
            var config = Configuration.Instance;
            
            // Clean up previously shared reference.
            var previousTympanometerConfiguration = config.TympanometryConfiguration;
            // Built from the current configuration, with only the serial number set on top.
            var tympanometerConfiguration =
                new TympanometryConfiguration(config.TympanometryConfiguration)
                {
                    TympanometerSerialNumber = TympstarSerialNumber.Value,
                };
            config.TympanometryConfiguration = tympanometerConfiguration;
            // Disposed last, after the copy has been made from it and the new one installed.
            previousTympanometerConfiguration.Dispose();
        }

        public override void Dispose()
        {
            base.Dispose();
            // The factory is released after the base class has done its own disposal.
            propertyFactory.Dispose();
        }
    }
}
