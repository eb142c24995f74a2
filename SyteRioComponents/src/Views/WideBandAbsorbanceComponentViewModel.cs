/*
 * Builds the report component for the wideband absorbance graph around a
 * WideBandGraphConfiguration and a single WideBandAbsorbanceViewModel fixed to the Absorbance
 * subtest. The child's IsDisplay follows whether the configured SubTestType is Absorbance, and
 * ReportSubTitle shows the absorbance phrase only while the child is displayed. A direct
 * PropertyChanged subscription on the configuration routes SubTestType changes into the
 * SubTestType setter, which stores the value, recomputes IsDisplay and raises notifications.
 * Holder registrations re-raise Layout, SubTestType and WideBandTympReference.IsSelected changes
 * as Ear, SubTestType and DisplayReference. Dispose unsubscribes first, then disposes the child
 * view models, the configuration (outside design mode), the holders and the factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.WideBand;
using ValbeLia.SyteRio.Properties;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Framework;


namespace ValbeLia.SyteRio.Views
{
    public class WideBandAbsorbanceComponentViewModel : ReportComponentViewModel
    {
        private readonly PrincipalHolder<WideBandGraphConfiguration> configurationHolder;
        private readonly PropertyFactory<WideBandAbsorbanceComponentViewModel> propertyFactory;
        private readonly PrincipalHolder<Option> displayReferenceHolder;
        private readonly PrincipalHolder<Option> displayNormcurveHolder;

        /// <summary>
        /// This is an instance field, unlike the static names in other components, so each instance
        /// computes the name once during construction.
        /// </summary>
        private readonly string WideBandAbsorbanceViewModelPropertyName = GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.WideBandAbsorbanceViewModel);
        private readonly Property<WideBandAbsorbanceViewModel> widebandAbsorbanceViewModelProperty;

        private readonly string SubTestTypePropertyName = GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.SubTestType);
        /// <summary>
        /// Mirrors the configuration's SubTestType; it starts from that value and is updated
        /// through the SubTestType setter.
        /// </summary>
        private Property<WideBandSubTestType> subTestTypeProperty;
        private readonly IDataProvider dataProvider;
        private List<WideBandAbsorbanceViewModel> widebandAbsorbanceViewModelList;

        public WideBandAbsorbanceComponentViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider)
        {
            ArgumentUtil.VerifyMandatoryArgument(configuration, nameof(configuration));
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, nameof(dataProvider));

            designMode = dataProvider.IsDesignTime;
            this.dataProvider = dataProvider;

            configurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(configuration);
            configurationHolder.Principal = configuration;
            // A direct event subscription that keeps this view model referenced by the
            // configuration until Dispose removes it, which Dispose does first.
            configurationHolder.Principal.PropertyChanged += ConfigurationOnPropertyChanged;

            configurationHolder.Add(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.Ear)));
            configurationHolder.Add(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.SubTestType)));

            displayReferenceHolder = new PrincipalHolder<Option>(configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference);
            displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel x) => x.DisplayReference)));

            widebandAbsorbanceViewModelList = new List<WideBandAbsorbanceViewModel>();

            propertyFactory = new PropertyFactory<WideBandAbsorbanceComponentViewModel>(OnPropertyChangedEvent);
            // Starting from the configured value keeps the property in step with the configuration
            // from the outset.
            propertyFactory.CreateProperty(SubTestTypePropertyName, out this.subTestTypeProperty, configurationHolder.Principal.SubTestType);
            propertyFactory.CreateProperty(WideBandAbsorbanceViewModelPropertyName, out this.widebandAbsorbanceViewModelProperty, CreateWideBandAbsorbanceViewModel(configuration, dataProvider));

            // For example, a configured SubTestType of Absorbance gives IsDisplay true, while any
            // other subtest gives false, which also makes ReportSubTitle empty.
            if (this.widebandAbsorbanceViewModelProperty.Value != null)
            {
                widebandAbsorbanceViewModelProperty.Value.SubTestType = WideBandSubTestType.Absorbance;
                this.widebandAbsorbanceViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType
                    .Equals(WideBandSubTestType.Absorbance);
            }
        }
        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void OnResizeEnded(System.Windows.Size newSize)
        {
            base.OnResizeEnded(newSize);
        }
        public WideBandSubTestType SubTestType
        {
            get
            {
                return this.subTestTypeProperty.Value;
            }
            // Order matters here: IsDisplay is recomputed by DisplayTemplate before ReportSubTitle
            // is raised, so listeners reading ReportSubTitle see the updated value.
            set
            {
                this.subTestTypeProperty.Value = value;
                // ReSharper disable once ExplicitCallerInfoArgument
                RaisePropertyChangedEvent("SubTestType");
                DisplayTemplate();
                // ReSharper disable once ExplicitCallerInfoArgument
                RaisePropertyChangedEvent("ReportSubTitle");
            }
        }

        public string ReportSubTitle
        {
            get
            {
                // ReportSubTitle depends only on the child's IsDisplay, which DisplayTemplate
                // keeps in line with the configured subtest.
                if (!WideBandAbsorbanceViewModel.IsDisplay)
                {
                    return string.Empty;
                }
                return Resources.AbsorbancePhrase;
            }
        }
  
        public WideBandAbsorbanceViewModel WideBandAbsorbanceViewModel
        {
            get
            {
                return this.widebandAbsorbanceViewModelProperty.Value;
            }
        }

        public string Ear
        {
            get
            {
                return configurationHolder.Principal.Layout.LinguaFranca;
            }
        }

        public bool DisplayReference
        {
            get
            {
                return configurationHolder.Principal.WideBandGraphOptions.WideBandTympReference.IsSelected;
            }
        }
        /// <summary>
        /// Reacts only when the sender is a WideBandGraphConfiguration and the changed property is
        /// SubTestType. It copies the sender's value into the holder's configuration, which is the
        /// same object when the event comes from that configuration, and then runs the setter.
        /// </summary>
        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var config = sender as WideBandGraphConfiguration;
            
            if (null != config && propertyChangedEventArgs.PropertyName.Equals("SubTestType"))
            {
                configurationHolder.Principal.SubTestType = config.SubTestType;
                SubTestType = config.SubTestType;
            }

        }
        /// <summary>
        /// IsDisplay follows the configuration's SubTestType, not the value stored in
        /// subTestTypeProperty; the two match when the setter is reached through
        /// ConfigurationOnPropertyChanged.
        /// </summary>
        private void DisplayTemplate()
        {
            WideBandAbsorbanceViewModel.IsDisplay = configurationHolder.Principal.SubTestType
                .Equals(WideBandSubTestType.Absorbance);
        }
        #region Helper

        private static string GetPropertyName(
            Expression<Func<WideBandAbsorbanceComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// The child is always created for the Absorbance subtest, whatever the configuration
        /// currently selects, and it is recorded in the list for Dispose.
        /// </summary>
        private WideBandAbsorbanceViewModel CreateWideBandAbsorbanceViewModel(WideBandGraphConfiguration configuration, IDataProvider dataProvider)
        {
            var vm = new WideBandAbsorbanceViewModel(configuration, dataProvider, WideBandSubTestType.Absorbance);
            widebandAbsorbanceViewModelList.Add(vm);
            return vm;
        }
        #endregion
        #region Dispose

        /// <summary>
        /// The PropertyChanged subscription is removed while the configuration is still undisposed.
        /// Handler removal and child disposal follow, and the configuration is disposed, at run
        /// time only, before its holder.
        /// </summary>
        public override void Dispose()
        {
            this.configurationHolder.Principal.PropertyChanged -= ConfigurationOnPropertyChanged;
            configurationHolder?.Remove(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.Ear)));
            configurationHolder?.Remove(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel p) => p.SubTestType)));
            displayReferenceHolder?.Remove(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName((WideBandAbsorbanceComponentViewModel x) => x.DisplayReference)));

            foreach (var vm in widebandAbsorbanceViewModelList)
            {
                vm?.Dispose();
            }
            widebandAbsorbanceViewModelList.Clear();
            if (!designMode)
            {
                configurationHolder?.Principal?.Dispose();
            }
            configurationHolder?.Dispose();
            displayReferenceHolder?.Dispose();

            // Disposes the child view model held by the property before the factory that created
            // that property is disposed.
            widebandAbsorbanceViewModelProperty.Value?.Dispose();
            propertyFactory.Dispose();
            base.Dispose();
        }

        #endregion
    }
}
