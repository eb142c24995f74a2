/*
 * Mirrors four display switches of an ambient table configuration into bindable boolean properties
 * and forwards every change to an inner AmbientNoiseViewModel built from the same configuration
 * and data provider. The constructor creates all properties through a PropertyFactory wired to
 * OnPropertyChangedEvent. It seeds the flags from each option's IsSelected and then subscribes to
 * each option's PropertyChanged. Change detection is delegated to the inner view model. Dispose
 * removes the four subscriptions before releasing the holder, the configuration (outside design
 * mode), the inner view model and the factory.
 */
#region using Directives

using System;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry;

#endregion

namespace ValbeLia.SyriTra.Views
{
    internal class AmbientComponentViewModel : ReportComponentViewModel
    {
        #region Properties

        /// <summary>
        /// Names come from expressions over this type and serve as keys for CreateProperty; the
        /// Func&lt;..., object&gt; signature lets the bool properties be passed as well.
        /// </summary>
        public static readonly string AmbientNoiseViewModelPropertyName = GetPropertyName(x => x.AmbientNoiseViewModel);
        public static readonly string ShowAverageNoiseLevelPropertyName = GetPropertyName( x => x.ShowAverageNoiseLevel);
        public static readonly string ShowLimitslPropertyName = GetPropertyName(x => x.ShowLimits);
        public static readonly string ShowMaxNoiseLevelPropertyName = GetPropertyName(x => x.ShowMaxNoiseLevel);
        public static readonly string ShowDistractionAlertPropertyName = GetPropertyName(x => x.ShowDistractionAlert);

        #endregion Properties

        #region Fields

        /// <summary>
        /// Holds the configuration whose AmbientTableOptions are read by the handlers and
        /// unsubscribed in Dispose.
        /// </summary>
        private PrincipalHolder<AmbientTableConfiguration> configurationHolder;
        private readonly IDataProvider dataProvider;

        /// <summary>
        /// Backing stores created by propertyFactory; the public properties only read and write
        /// their Value.
        /// </summary>
        private readonly Property<AmbientNoiseViewModel> ambientNoiseViewModelProperty;
        private readonly Property<bool> showAverageNoiseLevelProperty;
        private readonly Property<bool> showLimitslProperty;
        private readonly Property<bool> showMaxNoiseLevelProperty;
        private readonly Property<bool> showDistractionAlertProperty;

        private PropertyFactory<AmbientComponentViewModel> propertyFactory;
        
        #endregion Fields
        #region Constructors

        public AmbientComponentViewModel(AmbientTableConfiguration configuration, IDataProvider dataProvider)
        {
            // Validated before anything else, because IsDesignTime is read on the next line and
            // the provider is handed to the inner view model.
            this.dataProvider = ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));
            designMode = dataProvider.IsDesignTime;
            configurationHolder = new PrincipalHolder<AmbientTableConfiguration>(configuration);
            propertyFactory = new PropertyFactory<AmbientComponentViewModel>(OnPropertyChangedEvent);
            // The inner view model receives the same configuration; its change state is reset
            // right after creation, so IsChanged starts from the reset state.
            propertyFactory.CreateProperty(AmbientNoiseViewModelPropertyName, out ambientNoiseViewModelProperty, new AmbientNoiseViewModel(configuration, dataProvider));
            ambientNoiseViewModelProperty.Value?.ResetIsChanged();
            // Initial values use the same IsSelected source the handlers re-read later, so the
            // flags match the options from the start.
            propertyFactory.CreateProperty(ShowAverageNoiseLevelPropertyName, out showAverageNoiseLevelProperty, configuration.AmbientTableOptions.ShowAverageNoiseLevel.IsSelected);
            propertyFactory.CreateProperty(ShowLimitslPropertyName, out showLimitslProperty, configuration.AmbientTableOptions.ShowLimits.IsSelected);
            propertyFactory.CreateProperty(ShowMaxNoiseLevelPropertyName, out showMaxNoiseLevelProperty, configuration.AmbientTableOptions.ShowMaxNoiseLevel.IsSelected);
            propertyFactory.CreateProperty(ShowDistractionAlertPropertyName, out showDistractionAlertProperty, configuration.AmbientTableOptions.ShowDistractionAlert.IsSelected);

            // Each handler added here is removed in Dispose; without that, the option objects
            // would keep references to this instance through their events.
            configurationHolder.Principal.AmbientTableOptions.ShowAverageNoiseLevel.PropertyChanged += ShowAverageNoiseLevelChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowLimits.PropertyChanged += ShowLimitsChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowMaxNoiseLevel.PropertyChanged += ShowMaxNoiseLevelChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowDistractionAlert.PropertyChanged += ShowDistractionAlertChanged;
        }

        #endregion Constructors

        public AmbientNoiseViewModel AmbientNoiseViewModel
        {
            get => ambientNoiseViewModelProperty.Value;
            set => ambientNoiseViewModelProperty.Value = value;
        }

        public bool ShowAverageNoiseLevel
        {
            get => showAverageNoiseLevelProperty.Value;
            set => showAverageNoiseLevelProperty.Value = value;
        }

        public bool ShowLimits
        {
            get => showLimitslProperty.Value;
            set => showLimitslProperty.Value = value;
        }

        public bool ShowMaxNoiseLevel
        {
            get => showMaxNoiseLevelProperty.Value;
            set => showMaxNoiseLevelProperty.Value = value;
        }

        public bool ShowDistractionAlert
        {
            get => showDistractionAlertProperty.Value;
            set => showDistractionAlertProperty.Value = value;
        }

        #region Private Methods

        /// <summary>
        /// Sender and event data are ignored and IsSelected is re-read, so any PropertyChanged
        /// raised by the option resynchronizes both this flag and the inner view model; for
        /// example, deselecting the option sets both values to false.
        /// </summary>
        private void ShowAverageNoiseLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            showAverageNoiseLevelProperty.Value = configurationHolder.Principal.AmbientTableOptions.ShowAverageNoiseLevel.IsSelected;
            AmbientNoiseViewModel.ShowAverageNoiseLevel = showAverageNoiseLevelProperty.Value;
        }

        /// <summary>
        /// Same re-read-and-forward pattern as the average noise handler, for the limits option.
        /// </summary>
        private void ShowLimitsChanged(object sender, PropertyChangedEventArgs e)
        {
            showLimitslProperty.Value = configurationHolder.Principal.AmbientTableOptions.ShowLimits.IsSelected;
            AmbientNoiseViewModel.ShowLimits = showLimitslProperty.Value;
        }

        /// <summary>
        /// Same pattern for the maximum noise level option.
        /// </summary>
        private void ShowMaxNoiseLevelChanged(object sender, PropertyChangedEventArgs e)
        {
            showMaxNoiseLevelProperty.Value = configurationHolder.Principal.AmbientTableOptions.ShowMaxNoiseLevel.IsSelected;
            AmbientNoiseViewModel.ShowMaxNoiseLevel = showMaxNoiseLevelProperty.Value;
        }

        /// <summary>
        /// Same pattern for the distraction alert option.
        /// </summary>
        private void ShowDistractionAlertChanged(object sender, PropertyChangedEventArgs e)
        {
            showDistractionAlertProperty.Value = configurationHolder.Principal.AmbientTableOptions.ShowDistractionAlert.IsSelected;
            AmbientNoiseViewModel.ShowDistractionAlert = showDistractionAlertProperty.Value;
        }

        private static string GetPropertyName(Expression<Func<AmbientComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        #endregion Private Methods
        /// <summary>
        /// Only the inner view model's change state counts; the four show flags are not compared
        /// here.
        /// </summary>
        public override bool IsChanged()
        {
            return ambientNoiseViewModelProperty.Value.IsChanged();
        }

        #region IDisposable interface

        /// <summary>
        /// Unsubscribes first, so no handler runs against disposed objects; Principal is still read
        /// after the holder's own Dispose.
        /// </summary>
        public override void Dispose()
        {
            configurationHolder.Principal.AmbientTableOptions.ShowAverageNoiseLevel.PropertyChanged -= ShowAverageNoiseLevelChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowLimits.PropertyChanged -= ShowLimitsChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowMaxNoiseLevel.PropertyChanged -= ShowMaxNoiseLevelChanged;
            configurationHolder.Principal.AmbientTableOptions.ShowDistractionAlert.PropertyChanged -= ShowDistractionAlertChanged;
            configurationHolder.Dispose();

            // The configuration itself is disposed only outside design mode.
            if (!designMode)
            {
                configurationHolder.Principal?.Dispose();
            }

            // Inner view model and factory are released last, then the base class.
            ambientNoiseViewModelProperty.Value?.Dispose();
            propertyFactory.Dispose();

            base.Dispose();
        }


        #endregion
    }
}
