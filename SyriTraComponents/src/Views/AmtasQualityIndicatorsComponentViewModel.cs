/*
 * Builds the report's list of AMTAS quality indicators as a sorted and filtered view, where each
 * shown row reads one formatted figure from an audiometry classification test. The constructor
 * takes the classification from the data provider's session, or uses a new empty one, and wraps it
 * and the configuration in holders before `SetQualityIndicators` runs. `SetQualityIndicators`
 * needs the classification to be in place first. It turns each configured option into a property
 * with a value provider and subscribes to the option's changes, so that any change re-sorts and
 * re-filters the view. `Dispose` undoes the subscriptions, disposes the properties, and disposes
 * the classification and configuration only in the cases it created or owns them.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;

namespace ValbeLia.SyriTra.Views
{
    public class AmtasQualityIndicatorsComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Default view over `indicatorPropertiesCollection`, exposed through
        /// `QualityIndicatorProperties`, sorted by position and limited to visible items.
        /// </summary>
        private ICollectionView qualityIndicatorProperties;
        private ObservableCollection<IViewModelConfigurationProperty> indicatorPropertiesCollection;
        
        /// <summary>
        /// Every value provider made in `GetValueProvider` reads from this holder's classification.
        /// </summary>
        protected readonly PrincipalHolder<AudiometryClassification> audClassificationHolder;

        private IDataProvider dataProvider;

        private PrincipalHolder<AmtasQualityIndicatorsConfiguration> configurationHolder { get; set; }

        public AmtasQualityIndicatorsComponentViewModel(AmtasQualityIndicatorsConfiguration configuration, IDataProvider dataProvider)
        {
            this.dataProvider = dataProvider;
            // True only when a provider exists and reports design time; `Dispose` checks it before
            // disposing the configuration.
            designMode = dataProvider != null && dataProvider.IsDesignTime;

            // Has to run before `SetQualityIndicators`, because `GetValueProvider` reads
            // `audClassificationHolder.Principal`.
            audClassificationHolder = new PrincipalHolder<AudiometryClassification>(GetAudiometryClassification(dataProvider));

            configurationHolder = new PrincipalHolder<AmtasQualityIndicatorsConfiguration>(configuration);

            SetQualityIndicators();
        }
        public ICollectionView QualityIndicatorProperties
        {
            get { return qualityIndicatorProperties; }
        }

        public Visibility GridLinesVisible
        {
            get { return System.Windows.Visibility.Hidden; }
        }
        /// <summary>
        /// Returns a new empty classification when there is no provider or no session, or when
        /// `FindTest` finds none, so callers never get null.
        /// </summary>
        private AudiometryClassification GetAudiometryClassification(IDataProvider dataProvider)
        {
            var classification = new AudiometryClassification();
            if (dataProvider == null || dataProvider.Session == null)
            {
                return classification;
            }
            return dataProvider.Session.FindTest<AudiometryClassification>(null) ?? classification;
        }

        private void SetQualityIndicators()
        {
            // One property per ordered option, in configuration order: the option's name picks its
            // value provider, and `IsSelected` supplies the initial selection.
            indicatorPropertiesCollection = new ObservableCollection<IViewModelConfigurationProperty>(configurationHolder.Principal.AmtasQualityIndicatorOptions.OrderedOptions.Select(option =>
            {
                // `Dispose` removes this handler again; without that, the options would keep this
                // view model reachable.
                option.PropertyChanged += OnOptionPropertyChanged;
                // Names that match no known indicator get a null provider.
                var valueProvider = GetValueProvider(option.Name);
                return new ViewModelConfigurationOrderedOptionProperty(option, valueProvider, option.IsSelected);
            }));
            
            qualityIndicatorProperties = CollectionViewSource.GetDefaultView(indicatorPropertiesCollection);
            // Ascending position: options at positions 2, 0 and 1 are shown in the order 0, 1, 2.
            qualityIndicatorProperties.SortDescriptions.Add(new SortDescription(OrderedOption.PositionPropertyName, ListSortDirection.Ascending));
            // Hides items that are not `ViewModelConfigurationOptionProperty` or whose `IsVisible`
            // is false.
            qualityIndicatorProperties.Filter = item => item is ViewModelConfigurationOptionProperty property && property.IsVisible;
        }
        /// <summary>
        /// Compares the option name with eight constants; each match returns a provider whose
        /// `ValueFunc` calls one string-formatting method on the classification held when the
        /// provider is created.
        /// </summary>
        private IPropertyValueProvider GetValueProvider(string propertyMoniker)
        {
            if (propertyMoniker == AmtasQualityIndicatorOptions.PredictedAvgAbsDiffPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetPredictedAverageAbsoluteDiffString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.TimesPerTrialPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetTimesPerTrialString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.FalseAlarmRatesPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetFalseAlarmRateString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.AvgAcTestRetestDiffsPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetAverageAcTestRetestDiffString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.FailRatesPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetQcFailRateString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.MaskerAlertsPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetMaskerAlertString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.AirBoneGapsPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetAirBoneGapString();
                    }
                };
            }

            else if (propertyMoniker == AmtasQualityIndicatorOptions.BoneAirGapsPropertyName)
            {
                return new PrincipalValueProvider<AudiometryClassification>(audClassificationHolder.Principal)
                {
                    ValueFunc = audClassification =>
                    {
                        return audClassification.GetBoneAirGapString();
                    }
                };
            }

            // Reached for any name that matches none of the constants above.
            return null;
        }

        public override void Dispose()
        {
            base.Dispose();

            // Both holders are disposed before the loops below, which still read their
            // `Principal`.
            configurationHolder.Dispose();
            audClassificationHolder.Dispose();

            // The null checks let disposal go on when the configuration or its options are
            // missing.
            if (configurationHolder.Principal?.AmtasQualityIndicatorOptions != null)
            {
                foreach (var amtasQualityIndicatorOption in configurationHolder.Principal.AmtasQualityIndicatorOptions.OrderedOptions)
                {
                    amtasQualityIndicatorOption.PropertyChanged -= OnOptionPropertyChanged;
                }
            }

            // The cast expects every item in the collection to implement `IDisposable`; any item
            // that does not throws `InvalidCastException`.
            foreach (var qualityIndicatorProperty in indicatorPropertiesCollection)
            {
                ((IDisposable)qualityIndicatorProperty).Dispose();
            }

            indicatorPropertiesCollection.Clear();

            // Clears the position sort that `SetQualityIndicators` added to the shared default
            // view.
            qualityIndicatorProperties.SortDescriptions?.Clear();

            // Matches the case where `GetAudiometryClassification` built its own classification
            // for lack of a provider or session; a test taken from the session is not disposed
            // here.
            if (dataProvider == null || dataProvider.Session == null)
            {
                audClassificationHolder.Principal.Dispose();
            }

            // Skipped in design mode, where the configuration is left undisposed.
            if (!designMode)
            {
                configurationHolder.Principal?.Dispose();
            }
        }

        /// <summary>
        /// Any property change on any option reapplies the sort and filter, so a change in position
        /// or visibility shows at once.
        /// </summary>
        private void OnOptionPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            qualityIndicatorProperties.Refresh();
        }
    }
}
