/*
 * Lets the user edit the immittance (admittance status) and baseline tympanometry settings, each
 * shown as a string choice mapped to a domain value. The static constructor builds the property
 * names and two shared mappers: one from AdmittanceStatus.AdmittanceStatusList, and one pairing On
 * and Off with their LinguaFranca text. The instance constructor seeds both properties from the
 * current TympanometryConfiguration through a factory that reports changes via
 * OnPropertyChangedEvent. AdmittanceStatus and BaselineStatus expose the string side for binding,
 * while Admittance and Baseline expose the mapped domain values.
 */
using System;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using Configuration = ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration;
using OnOff = ValbeLia.IxtadorCore.Domain.Model.OnOff;

namespace ValbeLia.IxtadorSuite.Screens.ConfigurationScreen.Tympanometry
{
    public class TympStarProViewModel : ViewModel
    {
        #region Constructors

        static TympStarProViewModel()
        {
            AdmittanceStatusPropertyName =
                TypeUtil.GetPropertyName<TympStarProViewModel>(x => x.AdmittanceStatus);

            BaselineStatusPropertyName =
                TypeUtil.GetPropertyName<TympStarProViewModel>(x => x.BaselineStatus);

            // Built directly from the predefined status list rather than from hand-written pairs,
            // so its choices follow that list.
            AdmittanceStatusValueChoices =
                new Mapper<string, IxtadorTympanometry.Domain.Model.AdmittanceStatus>(IxtadorTympanometry.Domain.Model.AdmittanceStatus.AdmittanceStatusList)
                {
                    CanDispose = false
                };

            // Uses each value's LinguaFranca text as its label, so selecting OnOff.On.LinguaFranca
            // maps back to OnOff.On.
            BaselineStatusValueChoices =
                new Mapper<string, OnOff>(new[]
                {
                    new Tuple<string, OnOff>(OnOff.On.LinguaFranca, OnOff.On),
                    new Tuple<string, OnOff>(OnOff.Off.LinguaFranca, OnOff.Off)
                })
                {
                    CanDispose = false
                };
        }

        public TympStarProViewModel()
        {
            Name = Resources.TympanometryPhrase;

            var configuration = Configuration.Instance;

            // Held only in this local variable; the properties it creates are kept in the instance
            // fields through the out parameters.
            var propertyFactory = new ViewModelPropertyFactory<TympStarProViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(AdmittanceStatusPropertyName,
                Resources.ImmittancePhrase, Resources.ImmittanceToolTip, out admittanceStatusProperty,
                AdmittanceStatusValueChoices,
                configuration.TympanometryConfiguration.AdmittanceStatus);

            propertyFactory.CreateProperty(BaselineStatusPropertyName,
                Resources.BaselinePhrase, Resources.BaselineToolTip, out baselineStatusProperty,
                BaselineStatusValueChoices, configuration.TympanometryConfiguration.BaselineStatus);
        }

        #endregion

        #region Property Definitions

        public static readonly string AdmittanceStatusPropertyName;
        /// <summary>
        /// Static, so one mapper backs the admittance property of every TympStarProViewModel.
        /// </summary>
        private static readonly Mapper<string, IxtadorTympanometry.Domain.Model.AdmittanceStatus> AdmittanceStatusValueChoices;
        private readonly MappedViewModelProperty<string, IxtadorTympanometry.Domain.Model.AdmittanceStatus> admittanceStatusProperty;

        public static readonly string BaselineStatusPropertyName;
        private static readonly Mapper<string, OnOff> BaselineStatusValueChoices;
        private readonly MappedViewModelProperty<string, OnOff> baselineStatusProperty;

        #endregion

        #region Properties

        public IViewModelProperty<string> AdmittanceStatus
        {
            get { return admittanceStatusProperty; }
        }

        public IViewModelProperty<string> BaselineStatus
        {
            get { return baselineStatusProperty; }
        }

        /// <summary>
        /// Current immittance choice, translated from the selected string into its AdmittanceStatus
        /// value.
        /// </summary>
        public IxtadorTympanometry.Domain.Model.AdmittanceStatus Admittance
        {
            get { return admittanceStatusProperty.MappedValue; }
        }

        public OnOff Baseline
        {
            get { return baselineStatusProperty.MappedValue; }
        }

        #endregion
    }
}
