/*
 * Presents two tympanometry settings for editing: whether normative curves are displayed, and
 * which tympanogram view is the default. The static constructor fixes the property names and
 * builds one string-to-DefaultViews mapper that all instances share. Each instance then builds
 * both properties through a factory wired to OnPropertyChangedEvent and seeds them from the shared
 * configuration. DefaultView carries the display string, and DefaultViewMapped gives the matching
 * enum that TympanometryConfigurationViewModel.SaveChanges reads.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using DefaultViews = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.DefaultViews;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Tympanometry
{
    public class GeneralTympanometryViewModel : ViewModel
    {
        #region Constructors

        static GeneralTympanometryViewModel()
        {
            // Taken from the DisplayNormativeCurves property expression, so the string always
            // matches that property's actual name.
            DisplayNormativeCurvesPropertyName =
                TypeUtil.GetPropertyName<GeneralTympanometryViewModel>(x => x.DisplayNormativeCurves);

            DefaultViewPropertyName = "DefaultView";

            // Pairs each display phrase with a view: the combined-tympanograms phrase maps to
            // DefaultViews.Merged and the dual phrase to DefaultViews.Dual.
            DefaultViewValueChoices =
                new Mapper<string, DefaultViews>(new List<Tuple<string, DefaultViews>>
                {
                    new Tuple<string, DefaultViews>(Resources.DualTympanogramsPhrase, DefaultViews.Dual),
                    new Tuple<string, DefaultViews>(Resources.CombinedTympanogramsPhrase, DefaultViews.Merged)
                })
                {
                    // The mapper lives in a static field and is shared by every instance, so
                    // CanDispose is cleared on it.
                    CanDispose = false
                };
        }

        public GeneralTympanometryViewModel()
        {
            Name = Resources.TympanometryPhrase;

            // Read once here, and both starting values are taken from its
            // TympanometryConfiguration; the bool and enum values are copied into the properties
            // at construction.
            var configuration = Configuration.Instance;

            propertyFactory = new ViewModelPropertyFactory<GeneralTympanometryViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(DisplayNormativeCurvesPropertyName, Resources.DisplayNormativeCurvesConfiguration,
                Resources.DisplayNormativeCurvesToolTip, out displayNormativeCurvesProperty,
                configuration.TympanometryConfiguration.DisplayNormativeCurves);

            // Unlike the boolean property, this one takes the choices mapper, so the bound value
            // is a display string that can be translated back to a DefaultViews value.
            propertyFactory.CreateProperty(DefaultViewPropertyName,
                Resources.DefaultViewPhrase, Resources.DefaultTympanogramViewToolTip, out defaultViewProperty,
                DefaultViewValueChoices,
                configuration.TympanometryConfiguration.DefaultView);
        }

        #endregion

        #region Property Definitions

        public static readonly string DisplayNormativeCurvesPropertyName;
        private readonly ViewModelProperty<bool> displayNormativeCurvesProperty;

        #endregion

        #region Properties

        public IViewModelProperty<bool> DisplayNormativeCurves
        {
            get { return displayNormativeCurvesProperty; }
        }

        #endregion

        #region Property Definitions

        public static readonly string DefaultViewPropertyName;
        public static readonly Mapper<string, ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.DefaultViews> DefaultViewValueChoices;
        private readonly MappedViewModelProperty<string, DefaultViews> defaultViewProperty;

        #endregion

        #region Properties

        public IViewModelProperty<string> DefaultView
        {
            get { return defaultViewProperty; }
        }

        /// <summary>
        /// Enum form of the current selection, read when the settings are written back to the
        /// configuration.
        /// </summary>
        public ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.DefaultViews DefaultViewMapped
        {
            get { return defaultViewProperty.MappedValue;  }
        }

        #endregion

        #region Methods

        public override void Dispose()
        {
            base.Dispose();

            // Released after the base class, since the factory created both properties this
            // instance exposes.
            propertyFactory.Dispose();
        }

        #endregion

        #region Fields

        private ViewModelPropertyFactory<GeneralTympanometryViewModel> propertyFactory;

        #endregion
    }
}
