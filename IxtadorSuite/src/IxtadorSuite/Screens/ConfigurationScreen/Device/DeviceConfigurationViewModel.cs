/*
 * Edits the device connection settings on the configuration screen. These are three mapped
 * connection choices for audiometry, tympanometry and OAE, three on/off flags for Flex, Allegro
 * and video otoscope, and one child view model per device. The constructor seeds every value from
 * the saved general configuration, and nothing is written back until SaveChanges runs. SaveChanges
 * installs a fresh GeneralConfiguration carrying the edited values and asks every child to save.
 * It may then warn that a restart is needed, and it ends by disposing the configuration it
 * replaced.
 */
using System;
using System.Collections.Generic;

using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;

using Configuration_Suite = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using Ixtador.Wpf.Services;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Device
{
    public class DeviceConfigurationViewModel : ViewModel
    {
        #region Private Variables

        /// <summary>
        /// Static mappers between connection values and their choice types; built once in the
        /// static constructor and shared by every instance of this view model.
        /// </summary>
        private static readonly Mapper<string, AudiometryConnectionChoices> AudiometryConnectionValueChoices;

        private static readonly Mapper<string, TympanometryConnectionChoices> TympanometryConnectionValueChoices;

        private static readonly Mapper<string, OAEConnectionChoices> OAEConnectionValueChoices;

        /// <summary>
        /// The three connection names are the keys passed to propertyFactory.CreateProperty in the
        /// constructor.
        /// </summary>
        public static readonly string AudiometryConnectionPropertyName;

        public static readonly string TympanometryConnectionPropertyName;

        public static readonly string OAEConnectionPropertyName;

        public static readonly string Brinodor9ViewModelPropertyName;

        public static readonly string Ixtador61ViewModelPropertyName;

        public static readonly string TympStarClassicViewModelPropertyName;

        public static readonly string CortiViewModelPropertyName;

        public static readonly string VideoOtoscopeViewModelPropertyName;

        /// <summary>
        /// SaveChanges reads MappedValue from these properties to store the edits, and calls
        /// IsChanged on them to decide whether to show the restart warning.
        /// </summary>
        private readonly MappedViewModelProperty<string, AudiometryConnectionChoices> audiometryConnectionProperty;

        private readonly MappedViewModelProperty<string, TympanometryConnectionChoices> tympanometryConnectionProperty;

        private readonly MappedViewModelProperty<string, OAEConnectionChoices> oAEConnectionProperty;

        private readonly Brinodor9ViewModel brinodor9ViewModel;

        private readonly Ixtador61ViewModel ixtador61ViewModel;

        private readonly TympStarClassicViewModel tympStarClassicViewModel;

        private readonly CortiViewModel cortiViewModel;

        /// <summary>
        /// Not created here but taken from MainOffice.Instance; Dispose leaves it alone while
        /// disposing the other child view models.
        /// </summary>
        private readonly FlexViewModel flexViewModel;

        private readonly AllegroViewModel allegroViewModel;

        private readonly VideoOtoscopeViewModel videoOtoscopeViewModel;

        /// <summary>
        /// Built with OnPropertyChangedEvent, so changes to the three connection properties surface
        /// as change events of this view model; disposed in Dispose.
        /// </summary>
        private ViewModelPropertyFactory<DeviceConfigurationViewModel> propertyFactory;

        /// <summary>
        /// Local copies of the three device flags, bound to the screen; they reach the
        /// configuration only through SaveChanges.
        /// </summary>
        private bool flexConnectionSelected;

        private bool allegroConnectionSelected;

        private bool videoOtoscopeConnectionSelected;
        #endregion Private Variables
        #region Constructors

        static DeviceConfigurationViewModel()
        {
            AudiometryConnectionPropertyName = "AudiometryConnection";
            TympanometryConnectionPropertyName = "TympanometryConnection";
            OAEConnectionPropertyName = "OAEConnection";

            Brinodor9ViewModelPropertyName = "Brinodor9ViewModel";
            Ixtador61ViewModelPropertyName = "Ixtador61ViewModel";
            TympStarClassicViewModelPropertyName = "TympStarClassicViewModel";
            CortiViewModelPropertyName = "CortiViewModel";
            VideoOtoscopeViewModelPropertyName = "VideoOtoscopeViewModel";

            // Each mapper is built from its choice type's list of entries and has CanDispose set
            // false.
            AudiometryConnectionValueChoices = new Mapper<string, AudiometryConnectionChoices>(AudiometryConnectionChoices.AudiometryConnectionTupleList) { CanDispose = false };

            TympanometryConnectionValueChoices = new Mapper<string, TympanometryConnectionChoices>(TympanometryConnectionChoices.TympanometryConnectionList) { CanDispose = false };

            OAEConnectionValueChoices = new Mapper<string, OAEConnectionChoices>(OAEConnectionChoices.OaeConnectionList) { CanDispose = false };
        }


        public DeviceConfigurationViewModel()
        {
            Name = Resources.DevicesPhrase;

            // The screen starts from the last saved values, read once here.
            var config = IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance;

            flexConnectionSelected = config.GeneralConfiguration.FlexConnectionSelected;
            allegroConnectionSelected = config.GeneralConfiguration.AllegroConnectionSelected;
            videoOtoscopeConnectionSelected = config.GeneralConfiguration.VideoOtoscopeConnectionSelected;


            propertyFactory = new ViewModelPropertyFactory<DeviceConfigurationViewModel>(OnPropertyChangedEvent);

            // Each connection property starts at the saved value from GeneralConfiguration, and
            // its mapper translates between that value and a selectable choice.
            propertyFactory.CreateProperty(AudiometryConnectionPropertyName, Resources.AudiometryPhrase, Resources.DeviceConnectionToolTip, out audiometryConnectionProperty, AudiometryConnectionValueChoices, config.GeneralConfiguration.AudiometryConnection);

            propertyFactory.CreateProperty(TympanometryConnectionPropertyName, Resources.TympanometryPhrase, Resources.DeviceConnectionToolTip, out tympanometryConnectionProperty, TympanometryConnectionValueChoices, config.GeneralConfiguration.TympanometryConnection);

            propertyFactory.CreateProperty(OAEConnectionPropertyName, Resources.OAEPhrase, Resources.DeviceConnectionToolTip, out oAEConnectionProperty, OAEConnectionValueChoices, config.GeneralConfiguration.OAEConnection);

            brinodor9ViewModel = new Brinodor9ViewModel();

            ixtador61ViewModel = new Ixtador61ViewModel();

            tympStarClassicViewModel = new TympStarClassicViewModel();

            cortiViewModel = new CortiViewModel();

            // This is the instance held by MainOffice.Instance, not a new one, so its state is
            // shared with any other user of that instance.
            flexViewModel = MainOffice.Instance.FlexViewModel;

            allegroViewModel = new AllegroViewModel();

            // Copying the child's command bindings onto this view model lets commands such as the
            // Flex refresh be handled through this view model's bindings.
            CommandBindings.AddRange(flexViewModel.CommandBindings);

            videoOtoscopeViewModel = new VideoOtoscopeViewModel();

            CommandBindings.AddRange(videoOtoscopeViewModel.CommandBindings);
        }
        #endregion Constructors
        #region Public Properties

        public IViewModelProperty<string> AudiometryConnection => audiometryConnectionProperty;

        public IViewModelProperty<string> TympanometryConnection => tympanometryConnectionProperty;

        public IViewModelProperty<string> OAEConnection => oAEConnectionProperty;

        public bool FlexConnectionSelected
        {
            get => flexConnectionSelected;
            set
            {
                flexConnectionSelected = value;
                RaisePropertyChangedEvent("FlexConnectionSelected");
            }
        }

        public bool AllegroConnectionSelected
        {
            get => allegroConnectionSelected;
            set
            {
                allegroConnectionSelected = value;
                RaisePropertyChangedEvent("AllegroConnectionSelected");
            }
        }

        public bool VideoOtoscopeConnectionSelected
        {
            get => videoOtoscopeConnectionSelected;
            set
            {
                videoOtoscopeConnectionSelected = value;
                RaisePropertyChangedEvent("VideoOtoscopeConnectionSelected");
            }
        }

        public ViewModel Brinodor9ViewModel => brinodor9ViewModel;

        public ViewModel Ixtador61ViewModel => ixtador61ViewModel;

        public TympStarClassicViewModel TympStarClassicViewModel => tympStarClassicViewModel;

        public AllegroViewModel AllegroViewModel => allegroViewModel;

        public CortiViewModel CortiViewModel => cortiViewModel;

        public FlexViewModel FlexViewModel => flexViewModel;

        public VideoOtoscopeViewModel VideoOtoscopeViewModel => videoOtoscopeViewModel;

        #endregion Public Properties

        #region Public Methods

        public void SaveChanges(bool warnAboutDeviceChanges)
        {
            var config = Configuration_Suite.Instance;

            // The old configuration serves only as a source to copy from, and it is disposed as
            // the very last step of this method.
            var previousGeneralConfiguration = config.GeneralConfiguration;

            // The new configuration is built from the previous one, with the six device values
            // overridden by this screen's edits.
            config.GeneralConfiguration = new GeneralConfiguration(previousGeneralConfiguration)
            {
                AudiometryConnection = audiometryConnectionProperty.MappedValue,
                TympanometryConnection = tympanometryConnectionProperty.MappedValue,
                OAEConnection = oAEConnectionProperty.MappedValue,
                FlexConnectionSelected = FlexConnectionSelected,
                AllegroConnectionSelected = AllegroConnectionSelected,
                VideoOtoscopeConnectionSelected = VideoOtoscopeConnectionSelected
            };

            // Examiners, locations, reliabilities and physicians are each rebuilt item by item
            // into new sorted collections. Each item comes from its type's constructor taking the
            // old item, so the new configuration holds new item objects rather than the ones
            // belonging to the configuration disposed at the end.
            var examiners = new SortedObservableCollection<Examiner>();
            
            foreach (var examiner in previousGeneralConfiguration.Examiners)
            {
                var newExaminer = new Examiner(examiner);
                
                examiners.Add(newExaminer);
            }
            
            config.GeneralConfiguration.Examiners = examiners;

            var locations = new SortedObservableCollection<Location>();

            foreach (var location in previousGeneralConfiguration.Locations)
            {
                var newLocation = new Location(location);
                
                locations.Add(newLocation);
            }

            config.GeneralConfiguration.Locations = locations;

            var reliabilities = new SortedObservableCollection<Reliability>();

            foreach (var reliability in previousGeneralConfiguration.Reliabilities)
            {
                var newReliability = new Reliability(reliability);

                reliabilities.Add(newReliability);
            }

            config.GeneralConfiguration.Reliabilities = reliabilities;

            var physicians = new SortedObservableCollection<Physician>();

            foreach (var physician in previousGeneralConfiguration.Physicians)
            {
                var newPhysician = new Physician(physician);
                physicians.Add(newPhysician);
            }

            config.GeneralConfiguration.Physicians = physicians;

            // The children save only after the general configuration has been replaced, so any of
            // them that reads it sees the new one.
            brinodor9ViewModel.SaveChanges();

            ixtador61ViewModel.SaveChanges();

            tympStarClassicViewModel.SaveChanges();

            allegroViewModel.SaveChanges();

            cortiViewModel.SaveChanges();

            flexViewModel.SaveChanges();

            videoOtoscopeViewModel.SaveChanges();

            // The warning shows only when warnAboutDeviceChanges is true and at least one of the
            // three connection properties reports a change. For example, a changed OAE connection
            // with warnAboutDeviceChanges false saves silently. The Flex, Allegro and video
            // otoscope flags never trigger it.
            if ((audiometryConnectionProperty.IsChanged() || tympanometryConnectionProperty.IsChanged() || oAEConnectionProperty.IsChanged()) & warnAboutDeviceChanges)
            {
                MessageBoxUtil.ShowWarning(Resources.DeviceConnectionRestartPhrase, null, string.Empty);
            }

            ((IDisposable)previousGeneralConfiguration).Dispose();
        }

        /// <summary>
        /// Base first, then the property factory and the child view models built in the
        /// constructor; flexViewModel, obtained from MainOffice.Instance, is not disposed here.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            propertyFactory.Dispose();

            brinodor9ViewModel.Dispose();

            ixtador61ViewModel.Dispose();

            tympStarClassicViewModel.Dispose();

            allegroViewModel.Dispose();

            cortiViewModel.Dispose();

            videoOtoscopeViewModel.Dispose();
        }

        #endregion Public Methods
    }
}
