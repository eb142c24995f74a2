/*
 * Drives one ear's wideband absorbance panel. It takes the ear from the graph configuration's
 * Layout and keeps a pressure selector plus legend labels and visibilities. It passes that ear's
 * wideband tympanometry test from the current session to a chart view model and a detail view
 * model. UpdateData is the common refresh path, reached from the constructor, from a Layout change
 * and from a session change. A session change first rebuilds the pressure choices and selection. A
 * change of the main office's selected test can raise UpdateOtherEarTestYAxis when the session has
 * no wideband test for the other ear.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Windows;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Source.Views.Tympanometry.WideBand;
using ValbeLia.IxtadorSuiteCore.Views.WideBand;
using ValbeLia.IxtadorSuiteCore.Properties;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand
{
    public class WideBandAbsorbanceEarViewModel : ViewModel
    {
        /// <summary>
        /// Each name string is taken from a property expression, so the names given to
        /// propertyFactory and RaisePropertyChangedEvent always match the property identifiers.
        /// </summary>
        public static readonly string EarPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.Ear);
        /// <summary>
        /// Holds the ear this panel shows, first set from the configuration's Layout and replaced
        /// whenever Layout changes.
        /// </summary>
        public readonly Property<Ear> earProperty;
        public static readonly string ViewControlsEnabledPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.ViewControlsEnabled);
        private readonly Property<bool> viewControlsEnabledProperty;       
        public static readonly string PressurePropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.Pressure);
        /// <summary>
        /// Created with pressureSelector as its value, so Pressure and pressureSelector are the
        /// same selector object in the shown code.
        /// </summary>
        private readonly Property<EnabledItemSelector<string>> pressureProperty;
        /// <summary>
        /// Raised by MainOfficeOnPropertyChanged when a wideband test is selected but the session
        /// has no wideband test for the other ear.
        /// </summary>
        public event Action UpdateOtherEarTestYAxis;
        public event Action UpdateCurrentEarWithOtherEarYAxis;
        public static readonly string PressureLegendLabelPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.PressureLegendLabel);
        private readonly Property<string> pressureLegendLabelProperty;
        public static readonly string PeakLegendVisibilityPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.PeakLegendVisibility);
        private Property<Visibility> peakLegendVisibilityProperty;
        public static readonly string AmbientLegendVisibilityPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.AmbientLegendVisibility);
        private Property<Visibility> ambientLegendVisibilityProperty;
        public static readonly string NormLegendVisibilityPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.NormLegendVisibility);
        private Property<Visibility> normLegendVisibilityProperty;
        public static readonly string NormLegendLabelPropertyName = TypeUtil.GetPropertyName<WideBandAbsorbanceEarViewModel>(x => x.NormLegendLabel);
        private Property<string> normLegendLabelProperty;
        /// <summary>
        /// Pressure strings in invariant-culture form, with "None" always at index 0;
        /// OnDataProviderChanged resets to that index and appends pressures.
        /// </summary>
        private readonly EnabledItemSelector<string> pressureSelector;
        private WideBandAbsorbanceChartViewModel absChartViewModel;
        private readonly WideBandDetailViewModel earDetailViewModel;
        private readonly PrincipalHolder<WideBandGraphConfiguration> graphConfigurationHolder;
        private readonly IDataProvider dataProvider;
        private PropertyFactory<WideBandAbsorbanceEarViewModel> propertyFactory;

        public WideBandAbsorbanceEarViewModel(WideBandGraphConfiguration wideBandGraphConfiguration, IDataProvider dataProvider)
        {
            this.graphConfigurationHolder = new PrincipalHolder<WideBandGraphConfiguration>(wideBandGraphConfiguration);
            // On a Layout change the ear is switched and UpdateData runs, so the chart, detail and
            // legends move to the test for the new ear.
            this.graphConfigurationHolder.Add(p => p.Layout, (a, c) =>
            {
                this.Ear = this.graphConfigurationHolder.Principal.Layout;
                this.RaisePropertyChangedEvent(EarPropertyName);
                UpdateData();
            });

            var pressureItems = new List<string>();
            // Index 0 is the "no pressure" choice that OnDataProviderChanged falls back to before
            // reading the session.
            pressureItems.Add("None");
            this.pressureSelector = new EnabledItemSelector<string>(pressureItems, null);
            this.pressureSelector.SelectItem(pressureItems[0]);
            this.pressureSelector.PropertyChanged += OnPressureSelectorChanged;

            // The properties are created after the selector exists because pressureProperty is
            // initialised with it.
            this.propertyFactory = new PropertyFactory<WideBandAbsorbanceEarViewModel>(this.OnPropertyChangedEvent);

            this.propertyFactory.CreateProperty(EarPropertyName, out earProperty, graphConfigurationHolder.Principal.Layout);
            this.propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out viewControlsEnabledProperty, false);
            this.propertyFactory.CreateProperty(PressurePropertyName, out pressureProperty, this.pressureSelector);
            this.propertyFactory.CreateProperty(PressureLegendLabelPropertyName, out pressureLegendLabelProperty, string.Empty);
            this.propertyFactory.CreateProperty(PeakLegendVisibilityPropertyName, out peakLegendVisibilityProperty, Visibility.Collapsed);
            this.propertyFactory.CreateProperty(AmbientLegendVisibilityPropertyName, out ambientLegendVisibilityProperty, Visibility.Collapsed);
            this.propertyFactory.CreateProperty(NormLegendVisibilityPropertyName, out normLegendVisibilityProperty, Visibility.Collapsed);
            this.propertyFactory.CreateProperty(NormLegendLabelPropertyName, out normLegendLabelProperty, Resources.NormPhrase);

            // Both child view models are built before the first UpdateData call, which feeds them.
            // The detail view model receives the ear as it stands at construction.
            this.absChartViewModel = new WideBandAbsorbanceChartViewModel(wideBandGraphConfiguration){FontSize = 9};
            this.earDetailViewModel = new WideBandDetailViewModel(wideBandGraphConfiguration, dataProvider, Ear){FontSize = 9};

            // Must be assigned before the UpdateData call below, which reads SessionHolder.
            this.dataProvider = dataProvider;
            // These subscriptions are removed again in Dispose.
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged+= MainOfficeOnPropertyChanged;

            this.MyPropertyChanged += OnMyPropertyChanged;

            UpdateData();
        }

        /// <summary>
        /// Set to true only while OnDataProviderChanged or MainOfficeOnPropertyChanged is running.
        /// </summary>
        private bool inProviderChanged;

        private void OnMyPropertyChanged(string propertyName)
        {
            if (!this.inProviderChanged)
            {
                return;
            }
        }
        private void OnPressureSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (!this.inProviderChanged)
            {
                return;
            }
        }
       
        public Ear Ear
        {
            get
            {
                return this.earProperty.Value;
            }
            set
            {
                this.earProperty.Value = value;
            }
        }

        public bool ViewControlsEnabled
        {
            get
            {
                return this.viewControlsEnabledProperty.Value;
            }
        }

        public EnabledItemSelector<string> Pressure
        {
            get
            {
                return this.pressureProperty.Value;
            }
        }

        /// <summary>
        /// The setter stores the raw pressure string, but the getter returns it wrapped in the
        /// resource format. For example, a stored "-100" is read back formatted, while an empty
        /// store reads as empty.
        /// </summary>
        public string PressureLegendLabel
        {
            get
            {
                if (!Equals(this.pressureLegendLabelProperty.Value, string.Empty))
                {
                    return string.Format(Resources.AbsorbancePressureLegendLabel, this.pressureLegendLabelProperty.Value);
                }

                return string.Empty;
            }
            set
            {
                this.pressureLegendLabelProperty.Value = value;
            }
        }

        public WideBandAbsorbanceChartViewModel GraphViewModel
        {
            get
            {
                return this.absChartViewModel;
            }
        }

        public WideBandDetailViewModel EarDetailViewModel
        {
            get
            {
                return this.earDetailViewModel;
            }
        }

        public Visibility PeakLegendVisibility
        {
            get
            {
                return this.peakLegendVisibilityProperty.Value;
            }
            set
            {
                this.peakLegendVisibilityProperty.Value = value;
            }
        }

        public Visibility AmbientLegendVisibility
        {
            get
            {
                return this.ambientLegendVisibilityProperty.Value;
            }
            set
            {
                this.ambientLegendVisibilityProperty.Value = value;
            }
        }

        public Visibility NormLegendVisibility
        {
            get
            {
                return this.normLegendVisibilityProperty.Value;
            }
            set
            {
                this.normLegendVisibilityProperty.Value = value;
            }
        }

        public string NormLegendLabel
        {
            get
            {
                return this.normLegendLabelProperty.Value;
            }
            set
            {
                this.normLegendLabelProperty.Value = value;
            }
        }



        /// <summary>
        /// Refills the pressure selector from the session and then refreshes everything for this
        /// ear.
        /// </summary>
        private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            this.inProviderChanged = true;

            // Selection and label are reset first. If there is no session, no test for this ear or
            // no absorbance data, the panel is left on "None" with an empty label.
            this.pressureProperty.Value.SelectItem(this.pressureSelector.SelectableItems[0].ToString());
            this.pressureLegendLabelProperty.Value = string.Empty;
           
            Session session = this.dataProvider.SessionHolder.Principal;

            if (session != null)
            {
                var currentWbTest = session.FindTest<WideBandTympanometry>(x => Equals(x.Ear, this.Ear));
                if (currentWbTest?.WBAbsData != null)
                {
                    // Items are only ever added, never removed here, so pressures from an earlier
                    // session stay in the list. ContainsItem prevents duplicates.
                    foreach (var pressure in currentWbTest.PressureList)
                    {
                        // Invariant culture keeps the text independent of the locale, so -150.5
                        // becomes "-150.5" and not "-150,5", and it matches the string selected
                        // below.
                        var pressureString = Convert.ToString(pressure, CultureInfo.InvariantCulture);
                        if (!pressureSelector.ContainsItem(pressureString))
                        {
                            pressureSelector.AddItem(pressureString);
                        }
                    }

                    // Formatted the same way as the list items so that SelectItem can find the
                    // measured pressure among them.
                    var selectedPressure = Convert.ToString(currentWbTest.WBAbsData.Pressure, CultureInfo.InvariantCulture);
                    this.pressureProperty.Value.SelectItem(selectedPressure);
                    this.pressureLegendLabelProperty.Value = selectedPressure;
                }
            }

            // Runs after the selection is settled so the chart and legends reflect the new
            // session.
            UpdateData();

            this.inProviderChanged = false;
        }

        /// <summary>
        /// Reacts only to a change of the currently selected test.
        /// </summary>
        private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (Equals(propertyChangedEventArgs.PropertyName, MainOffice.CurrentSelectedTestPropertyName))
            {
                this.inProviderChanged = true;
                var currentTest = MainOffice.Instance.CurrentSelectedTest as WideBandTympanometry;

                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.WideBand) && currentTest != null)
                {
                    // With the null-conditional, a missing session also compares equal to null.
                    // For example, a right-ear panel with a wideband test selected and no left-ear
                    // test in the session raises the event.
                    if (this.dataProvider.SessionHolder.Principal?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, this.Ear.GetOtherEar())) == null)
                    {
                        UpdateOtherEarTestYAxis?.Invoke();
                    }
                }
                this.inProviderChanged = false;
            }
        }

        /// <summary>
        /// Re-entry guard. UpdateData sets observable properties, so any nested call made while it
        /// runs returns at once.
        /// </summary>
        private bool inUpdateData = false;

        /// <summary>
        /// Looks up this ear's and the other ear's tests, sets the norm label, device and legends
        /// from this ear's data, then pushes the test to both child view models.
        /// </summary>
        private void UpdateData()
        {
            if (this.inUpdateData)
            {
                return;
            }
            this.inUpdateData = true;

            var session = this.dataProvider.SessionHolder.Principal;
            var theWbTest = session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, this.Ear));

            var otherWbTest = session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, this.Ear.GetOtherEar()));

            if (theWbTest != null)
            {
                // Takes this test's norms when it has any, otherwise the other ear's, otherwise
                // none. For example, an empty right-ear list with two left-ear norms uses the
                // left-ear norms.
                var normDatas = (theWbTest.NormDatas != null && theWbTest.NormDatas?.Count > 0) ?
                    theWbTest.NormDatas :
                    (otherWbTest?.NormDatas != null && otherWbTest?.NormDatas.Count > 0) ? otherWbTest?.NormDatas : null;

                // Null when the test has no absorbance data. The label changes only on the first
                // norm whose Id equals this value, otherwise it keeps its previous text.
                var normDataId = theWbTest.WBAbsData?.WbNormId;
                if (normDatas != null)
                {
                    foreach (var wbNorm in normDatas)
                    {
                        if (Equals(wbNorm.Id, normDataId))
                        {
                            this.normLegendLabelProperty.Value = string.Format(Resources.NormLegendLabelPhrase, wbNorm.Title);
                            break;
                        }
                    }
                }

                this.absChartViewModel.OriginalDevice = theWbTest.OriginatingDevice;

                // Parsed as (flag ?? false) ? Visible : Collapsed, so missing absorbance data
                // collapses the legend.
                this.PeakLegendVisibility = theWbTest.WBAbsData?.Peak ?? false ? Visibility.Visible : Visibility.Collapsed;
                this.AmbientLegendVisibility = theWbTest.WBAbsData?.Ambient ?? false ? Visibility.Visible : Visibility.Collapsed;
                this.NormLegendVisibility = theWbTest.WBAbsData?.ShowNorm ?? false ? Visibility.Visible : Visibility.Collapsed;
            }
            else
            {
                // With no test for this ear, all legends are hidden and the norm label goes back
                // to its default phrase.
                this.PeakLegendVisibility = Visibility.Collapsed;
                this.AmbientLegendVisibility = Visibility.Collapsed;
                this.NormLegendVisibility = Visibility.Collapsed;
                this.NormLegendLabel = Resources.NormPhrase;
            }

            // Both child view models receive the same test for this ear, or null when there is
            // none.
            this.absChartViewModel.UpdateData(session?.FindTest<WideBandTympanometry>(x => Equals(x.Ear, this.Ear)));
            this.earDetailViewModel.UpdateData(theWbTest);

            this.inUpdateData = false;
        }


        /// <summary>
        /// Detaches the handlers attached in the constructor, then disposes the configuration
        /// holder, both child view models and the property factory.
        /// </summary>
        public override void Dispose()
        {
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
            this.MyPropertyChanged -= OnMyPropertyChanged;
            this.graphConfigurationHolder.Remove(p => p.Layout, (a, c) =>
            {
                this.RaisePropertyChangedEvent(EarPropertyName);
                UpdateData();
            });
            this.graphConfigurationHolder.Dispose();

            this.absChartViewModel?.Dispose();
            this.earDetailViewModel?.Dispose();
            this.propertyFactory.Dispose();
        }
    }
}
