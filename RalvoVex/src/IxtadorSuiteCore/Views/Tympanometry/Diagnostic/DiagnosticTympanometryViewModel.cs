/*
 * Presents one ear's diagnostic tympanometry result through a chart view model and a detail view
 * model, both built from the same graph configuration. The constructor wraps the configuration and
 * its two display options in holders that turn their changes into property-change notifications,
 * creates the observable properties, then calls UpdateData once with the provider's session.
 * UpdateData picks the test for the configured ear and probe tone, either directly or from a
 * wide-band test's per-tone results, and pushes it into both child view models. Dispose releases
 * the property factory and the holders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;

using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;

using ValbeLia.IxtadorSuiteCore.Configuration;

using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic
{
    public class DiagnosticTympanometryViewModel : NotifyPropertyChanged, IDisposable
    {
        public static string TympanometryChartViewModelPropertyName = GetPropertyName(p => p.TympanometryChartViewModel);
        public static string TympanometryDetailViewModelPropertyName = GetPropertyName(p => p.TympanometryDetailViewModel);

        private readonly Property<TympanometryChartViewModel> tympanometryChartViewModelProperty;
        private readonly Property<TympanometryDetailViewModel> tympanometryDetailViewModelProperty;
        private readonly Property<bool> isCombinedProperty;
        private readonly Property<bool> isWideBandProperty;
        private readonly Property<Visibility> legendVisibilityProperty;

        readonly PropertyFactory<DiagnosticTympanometryViewModel> propertyFactory;

        private readonly PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;
        private readonly PrincipalHolder<DiagnosticTympanometry> diagnosticTympanometryHolder;

        private readonly List<PrincipalHolder<Option>> optionHolders;
        private readonly PrincipalHolder<Option> displayGraphHolder;
        private readonly PrincipalHolder<Option> displayDetailHolder;

        public static readonly string IsCombinedPropertyName = GetPropertyName(x => x.IsCombined);
        public static readonly string IsWideBandPropertyName = GetPropertyName(x => x.IsWideBand);
        private static readonly string LegendVisibilityPropertyName = GetPropertyName(x => x.LegendVisibility);

        public DiagnosticTympanometryViewModel(TympanometryGraphConfiguration configuration, IDataProvider dataProvider)
        {
            configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            // A Layout change raises change notifications for the Ear paths of both child view
            // models, so bindings through them re-read.
            configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryChartViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryDetailViewModel.Ear));
            });

            // This subscription keeps IsCombined in step with Layout after construction, while the
            // initial value is set at the IsCombined property below.
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

            // DisplayGraph and DisplayTympDetail read the configuration directly and store
            // nothing, so these holders supply their change notifications by watching IsSelected
            // on the two options.
            displayGraphHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.TympanometryGraph);
            displayGraphHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayGraph));
            });

            displayDetailHolder = new PrincipalHolder<Option>(configurationHolder.Principal.TympanometryGraphOptions.TympInformation);
            displayDetailHolder.Add(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
            });

            // The two option holders are gathered here so that Dispose can dispose them together.
            optionHolders = new List<PrincipalHolder<Option>>() { displayGraphHolder, displayDetailHolder };

            propertyFactory = new PropertyFactory<DiagnosticTympanometryViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TympanometryChartViewModelPropertyName, out tympanometryChartViewModelProperty, new TympanometryChartViewModel(configuration));
            propertyFactory.CreateProperty(TympanometryDetailViewModelPropertyName, out tympanometryDetailViewModelProperty,
                new TympanometryDetailViewModel(configuration, dataProvider, false, configurationHolder.Principal.Layout));

            // IsCombined starts true only when the configured layout is Ear.Both.
            propertyFactory.CreateProperty(IsCombinedPropertyName, out isCombinedProperty, Equals(configurationHolder.Principal.Layout, Ear.Both));
            propertyFactory.CreateProperty(IsWideBandPropertyName, out isWideBandProperty, configuration.IsWideBand);

            // The legend starts hidden, and UpdateData may then make it visible.
            propertyFactory.CreateProperty(LegendVisibilityPropertyName, out legendVisibilityProperty, Visibility.Hidden);

            // UpdateData is private and called only here, so the children reflect the session as
            // it is at construction.
            UpdateData(dataProvider.Session);
        }

        /// <summary>
        /// Set only for the Left and Right layouts. For Ear.Both it keeps its previous value, which
        /// is null on a new instance.
        /// </summary>
        public Brush EarBrush { get; set; }

        public TympanometryChartViewModel TympanometryChartViewModel
        {
            get { return tympanometryChartViewModelProperty.Value; }
        }

        public TympanometryDetailViewModel TympanometryDetailViewModel
        {
            get { return tympanometryDetailViewModelProperty.Value; }
        }

        /// <summary>
        /// Reads the configuration's TympanometryGraph option live rather than from a stored
        /// property.
        /// </summary>
        public bool DisplayGraph
        {
            get
            {
                return configurationHolder.Principal.TympanometryGraphOptions.TympanometryGraph.IsSelected;
            }
        }

        public bool DisplayTympDetail
        {
            get
            {
                return configurationHolder.Principal.TympanometryGraphOptions.TympInformation.IsSelected;
            }
        }

        public bool IsCombined
        {
            get
            {
                return isCombinedProperty.Value;
            }

            set
            {
                isCombinedProperty.Value = value;
            }
        }

        public bool IsWideBand
        {
            get
            {
                return isWideBandProperty.Value;
            }

            set
            {
                isWideBandProperty.Value = value;
            }
        }

        public Visibility LegendVisibility
        {
            get
            {
                return legendVisibilityProperty.Value;
            }
        }

        /// <summary>
        /// Lets the static name fields and notifications name members of this class through a typed
        /// lambda.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<DiagnosticTympanometryViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        private void UpdateData(Session session)
        {
            // Left and Right use different brush resource keys, and a resource that is not a Brush
            // yields null through the as cast.
            if (Equals(configurationHolder.Principal.Layout, Ear.Left))
            {
                EarBrush = Application.Current.FindResource("LeftEarChartLineBrush") as Brush;
            }
            else if (Equals(configurationHolder.Principal.Layout, Ear.Right))
            {
                EarBrush = Application.Current.FindResource("RightEarBrush") as Brush;
            }
            DiagnosticTympanometry test = FindDiagnosticTympanometryTest(session);

            List<IDiagnosticTympanometry<DiagnosticLine>> tympTests = new List<IDiagnosticTympanometry<DiagnosticLine>>();
            // A test that exists but is empty is kept out of the chart's list, yet it still goes
            // to the detail view model below.
            if (test != null && !test.IsEmpty)
            {
                tympTests.Add(test);
            }

            tympanometryChartViewModelProperty.Value.IsReportDesignMode = true;
            // With a test, the chart takes its baseline status, and the legend shows only when the
            // admittance status is Bg. Without one, the normative curve follows the NormativeCurve
            // option and the legend stays hidden.
            if (test != null)
            {
                tympanometryChartViewModelProperty.Value.BaselineStatus = test.BaselineStatus;
                legendVisibilityProperty.Value = (test == null || !Equals(test.AdmittanceStatus, AdmittanceStatus.Bg)) ? Visibility.Hidden : Visibility.Visible;
            }
            else
            {
                bool enabled = configurationHolder.Principal.TympanometryGraphOptions.NormativeCurve.IsSelected;
                tympanometryChartViewModelProperty.Value.NormativeEnabled = enabled;
                legendVisibilityProperty.Value = Visibility.Hidden;
            }

            // The peak indicator is touched only in wide-band mode, and it is true only when a
            // wide-band test for this ear exists and has DisplayPeaks set.
            if (IsWideBand)
            {
                WideBandTympanometry wideBandTympanometry = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
                tympanometryChartViewModelProperty.Value.DisplayWideBandPeakIndicator = wideBandTympanometry != null && wideBandTympanometry.DisplayPeaks;
            }

            tympanometryChartViewModelProperty.Value.IsFromWideBandUserSelect = false;
            tympanometryChartViewModelProperty.Value.UpdateData(tympTests, false);
            // The probe tone string becomes null when no test was found.
            tympanometryDetailViewModelProperty.Value.ProbeToneString = test?.ProbeTone.ToString();
            // A test with one or two lines passes its own line count. Anything else passes a fixed
            // count: 1 when there is no test, 3 otherwise. For example, 2 lines give 2, while 5
            // lines, 0 lines or null Lines give 3. A null test fails this check because the lifted
            // comparison null > 0 is false.
            if (test?.Lines?.Count() > 0 && test?.Lines?.Count() < 3)
            {
                tympanometryDetailViewModelProperty.Value.UpdateData(test, test.Lines.Count(), true, false, true);
            }
            else
            {
                if (test == null)
                    tympanometryDetailViewModelProperty.Value.UpdateData(null, 1, true, false, true);
                else
                    tympanometryDetailViewModelProperty.Value.UpdateData(test, 3, true, false, true);
            }
        }

        /// <summary>
        /// Outside wide-band mode, the session is searched for a diagnostic test that matches both
        /// the configured ear and probe tone. In wide-band mode, the ear's wide-band test is found
        /// first and its standard result for the probe tone is returned.
        /// </summary>
        private DiagnosticTympanometry FindDiagnosticTympanometryTest(Session session)
        {
            if (!IsWideBand)
            {
                return session.FindTest<DiagnosticTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout) && Equals(t.ProbeTone, configurationHolder.Principal.ProbeTone));
            }

            WideBandTympanometry tympanometry = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, configurationHolder.Principal.Layout));
            // With no wide-band test for this ear there is nothing to choose from, so null is
            // returned.
            if (tympanometry == null)
            {
                return null;
            }

            ProbeTone probeTone = configurationHolder.Principal.ProbeTone;
            if (Equals(probeTone, ProbeTone.Hz226))
            {
                return tympanometry.StandardTympanometry226;
            }

            if (Equals(probeTone, ProbeTone.Hz678))
            {
                return tympanometry.StandardTympanometry678;
            }

            if (Equals(probeTone, ProbeTone.Hz800))
            {
                return tympanometry.StandardTympanometry800;
            }

            if (Equals(probeTone, ProbeTone.Hz1000))
            {
                return tympanometry.StandardTympanometry1000;
            }

            // Any probe tone other than 226, 678, 800 or 1000 Hz falls back to the 226 Hz result.
            return tympanometry.StandardTympanometry226;
        }

        /// <summary>
        /// Acts only when the sender is a TympanometryGraphConfiguration and the changed property
        /// is named Layout. Other senders and properties are ignored.
        /// </summary>
        public void OnPrincipalsPropertiesChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            TympanometryGraphConfiguration configuration = sender as TympanometryGraphConfiguration;
            if (configuration == null || !Equals(e.PropertyName, "Layout"))
            {
                return;
            }

            // Recomputed with the same rule as the constructor, so IsCombined is true exactly when
            // Layout is Ear.Both.
            isCombinedProperty.Value = Equals(configuration.Layout, Ear.Both);
        }

        public void Dispose()
        {
            // Disposes the factory that owns the observable properties created in the constructor.
            if (propertyFactory != null)
            {
                propertyFactory.Dispose();
            }

            if (configurationHolder != null)
            {
                configurationHolder.Remove(p => p.Layout, (c, d) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryChartViewModel.Ear));
                    RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryDetailViewModel.Ear));
                });
                // The handler attached in the constructor is detached before the holder is
                // disposed.
                configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
                configurationHolder.Dispose();
            }

            if (displayGraphHolder != null)
            {
                displayGraphHolder.Remove(p => p.IsSelected, (sender, args) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayGraph));
                });
            }

            if (displayDetailHolder != null)
            {
                displayDetailHolder.Remove(p => p.IsSelected, (sender, args) =>
                {
                    RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
                });
            }

            // This disposes displayGraphHolder and displayDetailHolder, since the list holds those
            // same two instances.
            optionHolders.ForEach(o => o.Dispose());
            optionHolders.Clear();
        }
    }
}
