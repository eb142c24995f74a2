/*
 * Lets the user edit the Ixtador61 device settings kept in the shared audiometry configuration:
 * where the bone conductor is placed, and the serial number. The constructor reads the current
 * values from Configuration.Instance. It wraps each value in a property built by a
 * ViewModelPropertyFactory, which reports changes through OnPropertyChangedEvent. Nothing is
 * written back until SaveChanges runs. SaveChanges builds a fresh AudiometryConfiguration from the
 * current one plus the edited values, puts it into the singleton and disposes the old one.
 */
using System;
using System.Linq.Expressions;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class Ixtador61ViewModel :ViewModel
    {
        #region Statics

        /// <summary>
        /// Maps display strings to bone placements. The first entry pairs a prompt phrase with
        /// null, so a configuration with no BoneConductor set still has a string to show.
        /// CanDispose is turned off on this single static instance, which every view model shares.
        /// </summary>
        private static readonly Mapper<string, BoneVibrator> BoneConductorValueChoices =
            new Mapper<string, BoneVibrator>(
                new[]
                {
                    new Tuple<string, BoneVibrator>(Resources.Ixtador61ValueChoicePhrase, null),
                    new Tuple<string, BoneVibrator>(BoneVibrator.Mastoid.ToString(), BoneVibrator.Mastoid),
                    new Tuple<string, BoneVibrator>(BoneVibrator.Forehead.ToString(), BoneVibrator.Forehead),
                }) { CanDispose = false };

        /// <summary>
        /// Names come from the property expressions, so renaming BoneConductor or
        /// Ixtador61SerialNumber keeps these keys in step.
        /// </summary>
        public static readonly string BoneConductorPropertyName = GetPropertyName(x => x.BoneConductor);
        public static readonly string Ixtador61SerialNumberPropertyName = GetPropertyName(x => x.Ixtador61SerialNumber);

        #endregion

        #region Fields

        private readonly MappedViewModelProperty<string, BoneVibrator> boneConductorProperty;
        private readonly ViewModelProperty<ShortText> ixtador61SerialNumberProperty;
        /// <summary>
        /// Created in the constructor with the change callback, and kept so that Dispose can
        /// release it.
        /// </summary>
        private ViewModelPropertyFactory<Ixtador61ViewModel> propertyFactory;

        #endregion


        public Ixtador61ViewModel()
        {
            Name = Resources.Ixtador61NamePhrase;

            // This holds onto a shared reference.
            var audiometrySettings = Configuration.Instance.AudiometryConfiguration;
            propertyFactory = new ViewModelPropertyFactory<Ixtador61ViewModel>(OnPropertyChangedEvent);
            // The out argument can assign the readonly field only because this runs inside the
            // constructor.
            propertyFactory.CreateProperty(BoneConductorPropertyName, Resources.BoneConductorPhrase,
                Resources.BoneConductorToolTip, out boneConductorProperty, BoneConductorValueChoices,
                audiometrySettings.BoneConductor);
            
            propertyFactory.CreateProperty(Ixtador61SerialNumberPropertyName, Resources.Ixtador61SerialNumberPhrase,
                Resources.Ixtador61SerialNumberToolTip, out ixtador61SerialNumberProperty,
                audiometrySettings.AudiometerSerialNumbers, audiometrySettings.AudiometerSerialNumber);
        }

        /// <summary>
        /// Exposes the display-string side of the mapping. SaveChanges reads MappedValue on the
        /// field to get the BoneVibrator itself.
        /// </summary>
        public IViewModelProperty<string> BoneConductor { get { return boneConductorProperty; } }

        public IViewModelProperty<ShortText> Ixtador61SerialNumber { get { return ixtador61SerialNumberProperty; } }

        #region Private Methods

        private static string GetPropertyName(Expression<Func<Ixtador61ViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        public void SaveChanges()
        {
            var config = Configuration.Instance;

            // Clean up previously shared reference.
            var previousAudiometerConfiguration = config.AudiometryConfiguration;
            // Built from the configuration that is current now, with only the two edited values
            // set on top.
            var audiometerConfiguration =
                new AudiometryConfiguration(config.AudiometryConfiguration)
                {
                    BoneConductor = boneConductorProperty.MappedValue,
                    AudiometerSerialNumber = Ixtador61SerialNumber.Value,
                };
            config.AudiometryConfiguration = audiometerConfiguration;
            // The old instance is disposed only after the new one has been built from it and
            // installed, so the copy above never reads a disposed object.
            previousAudiometerConfiguration.Dispose();
        }

        #endregion

        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
        }
    }
}
