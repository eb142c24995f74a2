/*
 * Shows one multi-frequency tympanometry test in a chart view model and a detail view model. The
 * sub test type given to the constructor picks what is shown: the standard test, the resonance
 * test, or the first, second or third saved tympanogram. The constructor wraps the graph
 * configuration and its graph options in principal holders, whose change callbacks raise this view
 * model's property-changed events. It then builds both child view models, loads data from the data
 * provider's session, and subscribes so that a new Layout reloads the test whose ear equals that
 * Layout. IsDisplay follows whether the configuration's SubTestType equals this instance's, and
 * Dispose unhooks the handlers and disposes the holders and the property factory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.MultiHz
{
    public class MultiHzTympanometryViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Both names are computed once from property expressions. The constructor passes them to
        /// the property factory as the names of the two child view model properties.
        /// </summary>
        public static string TympanometryChartViewModelPropertyName =
            GetPropertyName(p => p.TympanometryChartViewModel);
        public static string TympanometryDetailViewModelPropertyName =
            GetPropertyName(p => p.TympanometryDetailViewModel);

        /// <summary>
        /// Unlike the static names above, these are filled in the constructor. They name the sub
        /// test type and IsDisplay properties for both the factory and RaisePropertyChangedEvent.
        /// </summary>
        private readonly string MultiHzSubTestTypePropertyName;
        private readonly string IsDisplayPropertyName;

        /// <summary>
        /// Kept so that a Layout change can read the session again rather than using the one seen
        /// at construction.
        /// </summary>
        private readonly IDataProvider dataProvider;
        private readonly Property<TympanometryChartViewModel> tympanometryChartViewModelProperty;
        private readonly Property<TympanometryDetailViewModel> tympanometryDetailViewModelProperty;
        private readonly PropertyFactory<MultiHzTympanometryViewModel> propertyFactory;
        /// <summary>
        /// Holds the graph configuration. Its per-property callbacks and its
        /// PrincipalsPropertiesChanged event are the channels through which configuration changes
        /// reach this view model.
        /// </summary>
        private readonly PrincipalHolder<MultiHzTympanometryGraphConfiguration> configurationHolder;
        private readonly PrincipalHolder<DiagnosticTympanometry> diagnosticTympanometryHolder;

        /// <summary>
        /// Dispose iterates this list, disposing each holder and then clearing it.
        /// </summary>
        private readonly List<PrincipalHolder<Option>> optionHolders;
        /// <summary>
        /// Not readonly because the property factory assigns them through out parameters in the
        /// constructor.
        /// </summary>
        private Property<MultiHzSubTestType> multiHzSubTestTypeProperty;
        private Property<bool> isDisplayProperty;

        public MultiHzTympanometryViewModel(
            MultiHzTympanometryGraphConfiguration configuration,
            IDataProvider dataProvider,
            MultiHzSubTestType subTestType)
        {
            MultiHzSubTestTypePropertyName = GetPropertyName((MultiHzTympanometryViewModel p) => p.SubTestType);
            IsDisplayPropertyName = GetPropertyName((MultiHzTympanometryViewModel p) => p.IsDisplay);

            this.dataProvider = dataProvider;
            configurationHolder = new PrincipalHolder<MultiHzTympanometryGraphConfiguration>(configuration);
            // On a Layout change, raises change events under the names the helper builds for each
            // child view model's Ear, so bindings on those nested paths refresh.
            configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryChartViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryDetailViewModel.Ear));
            });
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

            // Each graph option's IsSelected is wired to the Display property that reads it, so a
            // toggle in the options refreshes the matching binding.
            var optionHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.TympanometryGraph);
            optionHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(nameof(this.DisplayGraph));
            });
            var optionHolder2 = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.TympInformation);
            optionHolder2.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(nameof(this.DisplayTympDetail));
            });
            var optionHolder3 = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve);
            optionHolder3.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(nameof(this.DisplayNormCurve));
            });
            optionHolders = new List<PrincipalHolder<Option>>()
            {
                optionHolder,
                optionHolder2
            };
            // Every property created by this factory reports its changes through
            // OnPropertyChangedEvent.
            propertyFactory = new PropertyFactory<MultiHzTympanometryViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(MultiHzSubTestTypePropertyName, out multiHzSubTestTypeProperty, subTestType);
            // No initial value is passed, so IsDisplay stays at the default for bool, false, until
            // the configuration's Layout or SubTestType changes.
            propertyFactory.CreateProperty(IsDisplayPropertyName, out isDisplayProperty);

            propertyFactory.CreateProperty(TympanometryChartViewModelPropertyName, out tympanometryChartViewModelProperty,
                new TympanometryChartViewModel(configuration));

            // The detail view model gets the Layout that is current at this point.
            propertyFactory.CreateProperty(TympanometryDetailViewModelPropertyName, out tympanometryDetailViewModelProperty,
                new TympanometryDetailViewModel(configuration, dataProvider, false, configurationHolder.Principal.Layout));

            // Data is loaded here from the session's current contents, using the ear and sub test
            // type that are current at this point, and again for each new Layout.
            UpdateData(dataProvider.Session);
            // Subscribed after the chart and the detail panel, so they take a new Layout as their
            // ear before they are refilled for it.
            configurationHolder.Principal.PropertyChanged += OnLayoutChanged;
        }

        /// <summary>
        /// Setting this only stores the value and does not reload data. UpdateData reads the new
        /// type the next time the Layout changes.
        /// </summary>
        public MultiHzSubTestType SubTestType
        {
            get { return multiHzSubTestTypeProperty.Value; }
            set { multiHzSubTestTypeProperty.Value = value; }
        }

        public TympanometryChartViewModel TympanometryChartViewModel
        {
            get { return tympanometryChartViewModelProperty.Value; }
        }

        public TympanometryDetailViewModel TympanometryDetailViewModel
        {
            get { return tympanometryDetailViewModelProperty.Value; }
        }

        /// <summary>
        /// These three are read live from the configuration on every get. Their change
        /// notifications come from the option holders set up in the constructor.
        /// </summary>
        public bool DisplayGraph => configurationHolder.Principal.TympanometryGraphOptions.TympanometryGraph.IsSelected;

        public bool DisplayTympDetail => configurationHolder.Principal.TympanometryGraphOptions.TympInformation.IsSelected;

        public bool DisplayNormCurve => configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected;

        /// <summary>
        /// The setter raises IsDisplay explicitly after storing the value.
        /// </summary>
        public bool IsDisplay
        {
            get { return isDisplayProperty.Value; }
            set
            {
                isDisplayProperty.Value = value;
                RaisePropertyChangedEvent(IsDisplayPropertyName);
            }
        }

        /// <summary>
        /// Typed to this view model so the static initializers can pass lambdas over its
        /// properties. Value-typed properties are boxed by the conversion to Object.
        /// </summary>
        private static string GetPropertyName(Expression<Func<MultiHzTympanometryViewModel, Object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Pushes the tympanogram chosen by the current sub test type into the chart and then the
        /// detail view model. Whenever no matching data exists, both are cleared through their null
        /// overloads. For example, with two saved tympanograms, SavedTymp2 shows entry 1, while
        /// SavedTymp3 finds a count of 2, which is not greater than 2, so it clears.
        /// </summary>
        private void UpdateData(Session session)
        {
            var tympanometry = FindMultiHzTympanometryTest(session);
            if (tympanometry == null)
            {
                // The cast picks the chart's UpdateData overload that takes a diagnostic
                // tympanometry, since a bare null could match more than one overload.
                tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                return;
            }
            var standardTympanometry = tympanometry.StandardTympanometry;
            var resonanceTympanometry = tympanometry.ResonanceTympanometry;
            var savedTympanometries = tympanometry.SavedTympanometries;
            // Standard edits the session's test object in place: it sets a positive-tail baseline
            // and gives it a 226 Hz probe tone when none is set. The chart's baseline is set even
            // when the standard test is null.
            if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.Standard))
            {
                if (standardTympanometry != null)
                {
                    standardTympanometry.BaselineConfiguration = BaselineConfiguration.PositiveTail;
                    if (standardTympanometry.ProbeTone == null)
                    {
                        standardTympanometry.ProbeTone = ProbeTone.Hz226;
                    }
                }
                tympanometryChartViewModelProperty.Value.BaselineConfiguration = BaselineConfiguration.PositiveTail;
                tympanometryChartViewModelProperty.Value.UpdateData(standardTympanometry, true);
                // The probe tone text is set before UpdateData and becomes null when the test or
                // its multi-frequency tone is missing.
                tympanometryDetailViewModelProperty.Value.ProbeToneString = standardTympanometry?.MultiHzProbeTone?.ToString();
                tympanometryDetailViewModelProperty.Value.UpdateData(standardTympanometry, 1, false, false, true);
                return;
            }
            // Unlike Standard, this branch does not set a baseline, so the chart keeps whatever
            // baseline it last had.
            if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.Resonance))
            {
                tympanometryChartViewModelProperty.Value.UpdateData(resonanceTympanometry, true);
                tympanometryDetailViewModelProperty.Value.ProbeToneString = resonanceTympanometry?.MultiHzProbeTone?.ToString();
                tympanometryDetailViewModelProperty.Value.UpdateData(resonanceTympanometry, 1, false, false, true);
                return;
            }
            // The three saved branches differ only in the index they read (0, 1 or 2) and the
            // count they require (more than 0, 1 or 2). A null list and a list that is too short
            // both clear the views.
            if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.SavedTymp1))
            {
                if (savedTympanometries == null)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                    tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                    return;
                }
                if (savedTympanometries.Count > 0)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData(savedTympanometries[0], true);
                    tympanometryDetailViewModelProperty.Value.ProbeToneString = savedTympanometries[0]?.MultiHzProbeTone?.ToString();
                    tympanometryDetailViewModelProperty.Value.UpdateData(savedTympanometries[0], 1, false, false, true);
                    return;
                }
                tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                return;
            }
            if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.SavedTymp2))
            {
                if (savedTympanometries == null)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                    tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                    return;
                }
                if (savedTympanometries.Count > 1)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData(savedTympanometries[1], true);
                    tympanometryDetailViewModelProperty.Value.ProbeToneString = savedTympanometries[1]?.MultiHzProbeTone?.ToString();
                    tympanometryDetailViewModelProperty.Value.UpdateData(savedTympanometries[1], 1, false, false, true);
                    return;
                }
                tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                return;
            }
            if (Equals(multiHzSubTestTypeProperty.Value, MultiHzSubTestType.SavedTymp3))
            {
                if (savedTympanometries == null)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                    tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                    return;
                }
                if (savedTympanometries.Count > 2)
                {
                    tympanometryChartViewModelProperty.Value.UpdateData(savedTympanometries[2], true);
                    tympanometryDetailViewModelProperty.Value.ProbeToneString = savedTympanometries[2]?.MultiHzProbeTone?.ToString();
                    tympanometryDetailViewModelProperty.Value.UpdateData(savedTympanometries[2], 1, false, false, true);
                    return;
                }
                tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
                tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
                return;
            }
            // Reached for any sub test type none of the branches above handle, and clears both
            // views.
            tympanometryChartViewModelProperty.Value.UpdateData((IDiagnosticTympanometry<DiagnosticLine>)null, true);
            tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, false, false, true);
        }

        /// <summary>
        /// The configuration's Layout doubles as the ear filter: the test found is the one whose
        /// Ear equals the current Layout, or null when the session holds none.
        /// </summary>
        private MultiHzTympanometry FindMultiHzTympanometryTest(Session session)
        {
            return session.FindTest<MultiHzTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
        }

        /// <summary>
        /// Only the layout property name triggers a reload, and every other configuration change is
        /// ignored here. The reload always reads the provider's current session.
        /// </summary>
        private void OnLayoutChanged(object sender, PropertyChangedEventArgs e)
        {
            if (Equals(e.PropertyName, MultiHzTympanometryGraphConfiguration.TympanometryGraphLayoutPropertyName))
                UpdateData(dataProvider.Session);
        }

        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            var config = sender as MultiHzTympanometryGraphConfiguration;
            // Returns early unless the sender is a graph configuration and the change is to Layout
            // or SubTestType.
            if (config == null || (!Equals(e.PropertyName, nameof(config.Layout)) && !Equals(e.PropertyName, nameof(config.SubTestType))))
                return;
            // IsDisplay is true only when the configuration's sub test type matches this view
            // model's type. It is recomputed when Layout or SubTestType changes.
            IsDisplay = Equals(config.SubTestType, SubTestType);
            // This raises IsDisplay a second time, after the setter has already raised it.
            RaisePropertyChangedEvent(IsDisplayPropertyName);
        }

        public void Dispose()
        {
            // The factory is disposed first, then both configuration handlers are removed before
            // the holder itself is disposed. That keeps the configuration from calling back into a
            // disposed view model.
            propertyFactory?.Dispose();
            if (configurationHolder != null)
            {
                configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
                configurationHolder.Principal.PropertyChanged -= OnLayoutChanged;
                configurationHolder.Dispose();
            }
            optionHolders.ForEach(o =>
            {
                o.Dispose();
            });
            optionHolders.Clear();
        }

    }
}
