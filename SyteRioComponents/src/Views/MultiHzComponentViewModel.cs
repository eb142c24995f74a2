/*
 * Builds the report view model for a multi-frequency tympanometry component. From one graph
 * configuration and a data provider it creates five child tympanometry view models: standard,
 * resonance and three saved slots. It shows only the child whose sub-test type matches the
 * configuration. Changes arrive through the configuration's PropertyChanged events and the
 * PrincipalHolder watchers, which re-raise notifications for bound headers and, on a sub-test
 * change, rerun DisplayTemplate to reset each child's IsDisplay flag. Header text for the ear,
 * probe tone and admittance status comes from the first MultiHzTympanometry in the session whose
 * ear matches the configured layout, and Dispose reverses the constructor's subscriptions and
 * disposes what it created.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Views;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.SyteRio.Properties;

namespace ValbeLia.SyteRio.Views
{
    /// <summary>
    /// The members UserSavedTympanometry3, 4 and 5 map to sub-test types SavedTymp1, SavedTymp2 and
    /// SavedTymp3, and to saved tympanometry indexes 0, 1 and 2, in that order.
    /// </summary>
    public class MultiHzComponentViewModel : ReportComponentViewModel
    {
        /// <summary>
        /// Wraps the graph configuration; its Principal supplies Layout, SubTestType and graph
        /// options to the header properties and to DisplayTemplate.
        /// </summary>
        private readonly PrincipalHolder<MultiHzTympanometryGraphConfiguration> configurationHolder;
        /// <summary>
        /// Creates the backing Property objects below and routes their changes to
        /// OnPropertyChangedEvent; it is disposed near the end of Dispose, after the children it
        /// holds.
        /// </summary>
        private readonly PropertyFactory<MultiHzComponentViewModel> propertyFactory;
        private readonly Property<string> admittanceStatusHeaderProperty;
        /// <summary>
        /// These watch the reference and normative-curve options so that a change to IsSelected
        /// re-raises DisplayReference or DisplayNormativeCurve for bindings.
        /// </summary>
        private readonly PrincipalHolder<Option> displayReferenceHolder;
        private readonly PrincipalHolder<Option> displayNormcurveHolder;
        
        //Standard
        private readonly string StandardTympanometryViewModelPropertyName = GetPropertyName(p => p.StandardTympanometryViewModel);
        private readonly Property<MultiHzTympanometryViewModel> standardTympanometryViewModelProperty;

        //Resonance
        private readonly string ResonanceTympanometryViewModelPropertyName = GetPropertyName(p => p.ResonanceTympanometryViewModel);
        private readonly Property<MultiHzTympanometryViewModel> resonanceTympanometryViewModelProperty;

        //Saved Tympanometries
        private readonly string UserSavedTympanometry3ViewModelPropertyName = GetPropertyName(p => p.UserSavedTympanometry3ViewModel);
        private readonly Property<MultiHzTympanometryViewModel> userSavedTympanometry3ViewModelProperty;

        private readonly string UserSavedTympanometry4ViewModelPropertyName = GetPropertyName(p => p.UserSavedTympanometry4ViewModel);
        private readonly Property<MultiHzTympanometryViewModel> userSavedTympanometry4ViewModelProperty;

        private readonly string UserSavedTympanometry5ViewModelPropertyName = GetPropertyName(p => p.UserSavedTympanometry5ViewModel);
        private readonly Property<MultiHzTympanometryViewModel> userSavedTympanometry5ViewModelProperty;

        //SubTestType control
        private readonly string SubTestTypePropertyName = GetPropertyName(p => p.SubTestType);
        private Property<MultiHzSubTestType> subTestTypeProperty;

        private readonly IDataProvider dataProvider;
        /// <summary>
        /// Kept so that Dispose can detach the handlers from the same configuration instance they
        /// were attached to.
        /// </summary>
        private MultiHzTympanometryGraphConfiguration configuration;
        private static readonly string AdmittanceStatusHeaderPropertyName = GetPropertyName(p => p.AdmittanceStatusHeader);

        public MultiHzComponentViewModel(MultiHzTympanometryGraphConfiguration configuration, IDataProvider dataProvider, Size size)
        {
            ArgumentUtil.VerifyMandatoryArgument(configuration, "configuration");
            ArgumentUtil.VerifyMandatoryArgument(dataProvider, "dataProvider");
            // designMode belongs to the base class; Dispose reads it to decide whether the
            // configuration itself is disposed.
            designMode = dataProvider.IsDesignTime;

            this.dataProvider = dataProvider;
            this.configuration = configuration;

            configurationHolder = new PrincipalHolder<MultiHzTympanometryGraphConfiguration>(configuration);
            // Both handlers are detached again in Dispose; while attached, the configuration's
            // events hold a reference to this view model.
            this.configuration.PropertyChanged += ConfigurationOnPropertyChanged;
            this.configuration.TympanometryGraphOptions.NormativeCurve.PropertyChanged += NormativeCurveOnPropertyChanged;

            // A Layout change alters the ear text, so this watcher raises EarHeader rather than
            // Layout; the SubTestType watcher raises its own name.
            configurationHolder.Add(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)));
            configurationHolder.Add(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));

            displayReferenceHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.TympReference);
            displayReferenceHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));

            displayNormcurveHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve);
            displayNormcurveHolder.Add(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayNormativeCurve)));

            //Create Property Factory
            propertyFactory = new PropertyFactory<MultiHzComponentViewModel>(OnPropertyChangedEvent);

            //Create SubTestType Property
            propertyFactory.CreateProperty(SubTestTypePropertyName, out subTestTypeProperty, configurationHolder.Principal.SubTestType);

            //Create Standard Property
            propertyFactory.CreateProperty(StandardTympanometryViewModelPropertyName, out standardTympanometryViewModelProperty,
                CreateStandardTympanometryViewModel(configuration, dataProvider));
            if (standardTympanometryViewModelProperty != null)
            {
                standardTympanometryViewModelProperty.Value.SubTestType = MultiHzSubTestType.Standard;
                standardTympanometryViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Standard);
            }
            
            //Create Resonance Property
            propertyFactory.CreateProperty(ResonanceTympanometryViewModelPropertyName, out resonanceTympanometryViewModelProperty,
                CreateResonanceTympanometryViewModel(configuration, dataProvider));
            if (resonanceTympanometryViewModelProperty.Value != null)
            {
                resonanceTympanometryViewModelProperty.Value.SubTestType = MultiHzSubTestType.Resonance;
                resonanceTympanometryViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Resonance);
            }
            
            //Create UserSaved3 Property
            propertyFactory.CreateProperty(UserSavedTympanometry3ViewModelPropertyName, out userSavedTympanometry3ViewModelProperty,
                CreateUserSavedTympanometry3ViewModel(configuration, dataProvider));
            if (userSavedTympanometry3ViewModelProperty.Value != null)
            {
                userSavedTympanometry3ViewModelProperty.Value.SubTestType = MultiHzSubTestType.SavedTymp1;
                userSavedTympanometry3ViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp1);
            }
            
            //Create UserSaved4 Property
            propertyFactory.CreateProperty(UserSavedTympanometry4ViewModelPropertyName, out userSavedTympanometry4ViewModelProperty,
                CreateUserSavedTympanometry4ViewModel(configuration, dataProvider));
            if (userSavedTympanometry4ViewModelProperty.Value != null)
            {
                userSavedTympanometry4ViewModelProperty.Value.SubTestType = MultiHzSubTestType.SavedTymp2;
                userSavedTympanometry4ViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp2);
            }
            
            //Create UserSaved5 Property
            propertyFactory.CreateProperty(UserSavedTympanometry5ViewModelPropertyName, out userSavedTympanometry5ViewModelProperty,
                CreateUserSavedTympanometry5ViewModel(configuration, dataProvider));
            if (userSavedTympanometry5ViewModelProperty.Value != null)
            {
                userSavedTympanometry5ViewModelProperty.Value.SubTestType = MultiHzSubTestType.SavedTymp3;
                userSavedTympanometry5ViewModelProperty.Value.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp3);
            }

            //Create AdmittanceStatusHeader Property
            propertyFactory.CreateProperty(AdmittanceStatusHeaderPropertyName, out admittanceStatusHeaderProperty,
                GetAdmittanceStatusText(configuration, dataProvider));
        }

        #region Public Members

        /// <summary>
        /// The setter stores the value, notifies bindings and recomputes every child's IsDisplay.
        /// It raises ReportSubTitle last because that property reads the IsDisplay flags that
        /// DisplayTemplate has just set.
        /// </summary>
        public MultiHzSubTestType SubTestType
        {
            get => subTestTypeProperty.Value;
            set
            {
                subTestTypeProperty.Value = value;
                RaisePropertyChangedEvent(SubTestTypePropertyName);
                DisplayTemplate();
                RaisePropertyChangedEvent(GetPropertyName( p => p.ReportSubTitle));
            }
        }

        /// <summary>
        /// Checks the children in a fixed order and returns the phrase for the first one displayed.
        /// Any of the three saved slots gives the same saved phrase, and when no child is
        /// displayed, as with a Delta sub-test, the result is an empty string.
        /// </summary>
        public string ReportSubTitle
        {
            get
            {
                if(StandardTympanometryViewModel.IsDisplay)
                    return Resources.MultiHzStandardPhrase ;

                if (ResonanceTympanometryViewModel.IsDisplay)
                    return Resources.MultiHzResonancePhrase;

                if (UserSavedTympanometry3ViewModel.IsDisplay || UserSavedTympanometry4ViewModel.IsDisplay ||
                    UserSavedTympanometry5ViewModel.IsDisplay)
                    return Resources.MultiHzSavedTympPhrase;

                return string.Empty;
            }
        }

        public MultiHzTympanometryViewModel StandardTympanometryViewModel => standardTympanometryViewModelProperty.Value;
        public MultiHzTympanometryViewModel ResonanceTympanometryViewModel => resonanceTympanometryViewModelProperty.Value;
        public MultiHzTympanometryViewModel UserSavedTympanometry3ViewModel => userSavedTympanometry3ViewModelProperty.Value;
        public MultiHzTympanometryViewModel UserSavedTympanometry4ViewModel => userSavedTympanometry4ViewModelProperty.Value;
        public MultiHzTympanometryViewModel UserSavedTympanometry5ViewModel => userSavedTympanometry5ViewModelProperty.Value;

        /// <summary>
        /// Text of the configured ear layout; re-announced by the Layout watcher set up in the
        /// constructor.
        /// </summary>
        public string EarHeader => configurationHolder.Principal.Layout.LinguaFranca;

        public string ProbeToneHeader
        {
            get
            {
                // Collects the session's MultiHzTympanometry tests for the configured ear; with no
                // session or no matching test the header is empty.
                var session = dataProvider.Session?.FindTests<MultiHzTympanometry>(x => object.Equals(((Tympanometry)x).Ear, configurationHolder.Principal.Layout));

                if (session == null || !session.Any()) return string.Empty;

                // Only the first matching test is read. The null-conditional chain returns null
                // rather than throwing when a tympanometry or its probe tone is absent.
                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Standard))
                    return session.First()?.StandardTympanometry?.MultiHzProbeTone?.LinguaFranca;

                // A Delta sub-test yields an empty probe-tone header.
                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Delta))
                    return string.Empty;

                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Resonance))
                    return session.First()?.ResonanceTympanometry?.MultiHzProbeTone?.LinguaFranca;

                // Saved slots map to indexes 0, 1 and 2 through ElementAtOrDefault. For example,
                // SavedTymp3 with only two saved tympanometries gives ElementAtOrDefault(2) =
                // null, so the header is null rather than an error.
                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp1))
                    return session.First()?.SavedTympanometries?.ElementAtOrDefault(0)?.MultiHzProbeTone?.LinguaFranca;

                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp2))
                    return session.First()?.SavedTympanometries?.ElementAtOrDefault(1)?.MultiHzProbeTone?.LinguaFranca;

                if (configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp3))
                    return session.First()?.SavedTympanometries?.ElementAtOrDefault(2)?.MultiHzProbeTone?.LinguaFranca;

                return string.Empty;
            }
        }

        /// <summary>
        /// These are read live from the options; their change notifications come from
        /// displayReferenceHolder and displayNormcurveHolder.
        /// </summary>
        public bool DisplayReference => configurationHolder.Principal.TympanometryGraphOptions.TympReference.IsSelected;
        public bool DisplayNormativeCurve => configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected;
        /// <summary>
        /// Returns the value captured at construction; it is not recomputed when the sub-test type
        /// changes.
        /// </summary>
        public string AdmittanceStatusHeader => admittanceStatusHeaderProperty.Value;

        #endregion

        #region Public Methods

        public override void OnResizeEnded(Size newSize)
        {
            base.OnResizeEnded(newSize);
        }

        #endregion

        #region Local methods

        /// <summary>
        /// Reacts only to a SubTestType change raised by a MultiHzTympanometryGraphConfiguration;
        /// other property names and other senders are ignored.
        /// </summary>
        private void ConfigurationOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var config = sender as MultiHzTympanometryGraphConfiguration;

            if (config == null) return;

            if (propertyChangedEventArgs.PropertyName.Equals("SubTestType"))
            {
                // The principal is updated before the setter runs, so DisplayTemplate, which reads
                // the principal, sees the new sub-test type.
                configurationHolder.Principal.SubTestType = config.SubTestType;
                SubTestType = config.SubTestType;
            }
        }

        /// <summary>
        /// Keeps the principal's normative-curve flag equal to the sender's and pushes the flag to
        /// the standard child's chart. The resonance and saved children are not updated here.
        /// </summary>
        private void NormativeCurveOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            var option = sender as Option;

            if (option != null)
            {
                // The write happens only when the values differ, which avoids a redundant set when
                // the sender is that same option.
                if (configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected !=
                    option.IsSelected)
                    configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected = option.IsSelected;

                StandardTympanometryViewModel?.TympanometryChartViewModel.UpdateNormcurveDisplayConfig(option.IsSelected);
            }
        }

        /// <summary>
        /// Each child becomes visible only when its sub-test type equals the principal's, so at
        /// most one is visible and a Delta sub-test hides all five.
        /// </summary>
        private void DisplayTemplate()
        {
            StandardTympanometryViewModel.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Standard);
            ResonanceTympanometryViewModel.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.Resonance);
            UserSavedTympanometry3ViewModel.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp1);
            UserSavedTympanometry4ViewModel.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp2);
            UserSavedTympanometry5ViewModel.IsDisplay = configurationHolder.Principal.SubTestType.Equals(MultiHzSubTestType.SavedTymp3);
        }

        /// <summary>
        /// Static so the field initializers above can call it, which instance methods cannot do; it
        /// returns the member name used in change notifications.
        /// </summary>
        private static string GetPropertyName(Expression<Func<MultiHzComponentViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Picks the tympanometry for the configured sub-test from the first test matching the ear.
        /// It then maps that tympanometry's admittance status to Y, B, G or Bg and returns its
        /// text, or an empty string when nothing is found.
        /// </summary>
        private static string GetAdmittanceStatusText(MultiHzTympanometryGraphConfiguration configuration, IDataProvider dataProvider)
        {
            var tymps = dataProvider.Session?.FindTests<MultiHzTympanometry>(x => Equals(((Tympanometry)x).Ear, configuration.Layout));

            if (tymps == null || !tymps.Any()) return string.Empty;

            var subtest = configuration.SubTestType;
            MultiHzStandardTympanometry standardTympanometry = null;

            if (subtest.Equals(MultiHzSubTestType.Standard))
            {
                standardTympanometry = tymps.First().StandardTympanometry;
            }

            if (subtest.Equals(MultiHzSubTestType.Resonance))
            {
                standardTympanometry = tymps.First().ResonanceTympanometry;
            }

            // A saved slot is read only when the list is long enough. For example, SavedTymp2 with
            // one saved tympanometry fails Count > 1, leaving standardTympanometry null, so the
            // method returns an empty string.
            if (subtest.Equals(MultiHzSubTestType.SavedTymp1) && tymps.First().SavedTympanometries != null &&
                tymps.First().SavedTympanometries.Count > 0)
            {
                standardTympanometry = tymps.First().SavedTympanometries?[0];
            }

            if (subtest.Equals(MultiHzSubTestType.SavedTymp2) && tymps.First().SavedTympanometries != null &&
                tymps.First().SavedTympanometries.Count > 1)
            {
                standardTympanometry = tymps.First().SavedTympanometries?[1];
            }

            if (subtest.Equals(MultiHzSubTestType.SavedTymp3) && tymps.First().SavedTympanometries != null &&
                tymps.First().SavedTympanometries.Count > 2)
            {
                standardTympanometry = tymps.First().SavedTympanometries?[2];
            }

            // Without a tympanometry for the chosen sub-test there is no status text.
            if (standardTympanometry == null) return string.Empty;

            if (subtest.Equals(MultiHzSubTestType.Delta) && tymps.First().Delta == null) return string.Empty;
            
            // Y is the default and only B, G or Bg replace it. Any other value, including null,
            // produces Y's text; for example, val = G gives "G" and an unlisted value gives Y.
            var admittanceStatus = AdmittanceStatus.Y;
            var val = standardTympanometry.AdmittanceStatus;

            if (subtest.Equals(MultiHzSubTestType.Delta))
            {
                val = tymps.First().Delta.AdmittanceStatus;
            }

            if (!Equals(val, AdmittanceStatus.Y))
            {
                if (Equals(val, AdmittanceStatus.B))
                    admittanceStatus = AdmittanceStatus.B;
                else if (Equals(val, AdmittanceStatus.G))
                    admittanceStatus = AdmittanceStatus.G;
                else if (Equals(val, AdmittanceStatus.Bg))
                    admittanceStatus = AdmittanceStatus.Bg;
            }

            return admittanceStatus?.ToString() ?? string.Empty;
        }
        
        /// <summary>
        /// Each factory builds one child view model for a fixed sub-test type, sharing the
        /// component's configuration and data provider.
        /// </summary>
        private static MultiHzTympanometryViewModel CreateStandardTympanometryViewModel(MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider)
        {
            return new MultiHzTympanometryViewModel(configuration, dataProvider,MultiHzSubTestType.Standard);
        }
        
        private static MultiHzTympanometryViewModel CreateResonanceTympanometryViewModel(MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider)
        {
            return new MultiHzTympanometryViewModel(configuration, dataProvider, MultiHzSubTestType.Resonance);
        }

        /// <summary>
        /// The three saved-slot factories all delegate to CreateUserSavedTympanometryViewModel and
        /// differ only in the sub-test type they pass.
        /// </summary>
        private static MultiHzTympanometryViewModel CreateUserSavedTympanometry3ViewModel(MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider)
        {
            return CreateUserSavedTympanometryViewModel(configuration, dataProvider, MultiHzSubTestType.SavedTymp1);
        }

        private static MultiHzTympanometryViewModel CreateUserSavedTympanometry4ViewModel(MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider)
        {
            return CreateUserSavedTympanometryViewModel(configuration, dataProvider, MultiHzSubTestType.SavedTymp2);
        }

        private static MultiHzTympanometryViewModel CreateUserSavedTympanometry5ViewModel(MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider)
        {
            return CreateUserSavedTympanometryViewModel(configuration, dataProvider, MultiHzSubTestType.SavedTymp3);
        }
        
        private static MultiHzTympanometryViewModel CreateUserSavedTympanometryViewModel(MultiHzTympanometryGraphConfiguration configuration, IDataProvider dataProvider, MultiHzSubTestType subTestType)
        {
            return new MultiHzTympanometryViewModel(configuration, dataProvider, subTestType);
        }

        #endregion
        
        /// <summary>
        /// Tears down in roughly the reverse order of construction: event handlers first, then
        /// option watchers, children, the configuration, the property factory and finally the base.
        /// </summary>
        public override void Dispose()
        {
            configuration.PropertyChanged -= ConfigurationOnPropertyChanged;
            configuration.TympanometryGraphOptions.NormativeCurve.PropertyChanged -= NormativeCurveOnPropertyChanged;

            configurationHolder.Remove(p => p.Layout, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.EarHeader)));
            configurationHolder.Remove(p => p.SubTestType, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.SubTestType)));

            displayReferenceHolder.Remove(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayReference)));
            displayNormcurveHolder.Remove(p => p.IsSelected, (sender, args) => RaisePropertyChangedEvent(GetPropertyName(p => p.DisplayNormativeCurve)));
            displayReferenceHolder.Dispose();
            displayNormcurveHolder.Dispose();
            
            // A child may be null, so each is disposed through the null-conditional operator.
            standardTympanometryViewModelProperty.Value?.Dispose();
            resonanceTympanometryViewModelProperty.Value?.Dispose();
            userSavedTympanometry3ViewModelProperty.Value?.Dispose();
            userSavedTympanometry4ViewModelProperty.Value?.Dispose();
            userSavedTympanometry5ViewModelProperty.Value?.Dispose();

            // Outside design mode the configuration itself is disposed before its holder; in
            // design mode it is left intact.
            if (!designMode) configurationHolder?.Principal?.Dispose();
            configurationHolder?.Dispose();
            
            // The property factory is disposed after the children it holds have been disposed, and
            // the base class is disposed last.
            propertyFactory.Dispose();
            base.Dispose();
        }
    }
}
