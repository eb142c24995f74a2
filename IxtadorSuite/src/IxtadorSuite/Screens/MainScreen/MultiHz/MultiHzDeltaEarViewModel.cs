/*
 * Keeps one ear's multi-frequency delta view in step with the session: an admittance-status
 * selector, two delta charts and a detail panel. Changes to the graph configuration's layout,
 * probe tone or gradient status, changes to the session holder, and user changes to the selector
 * all lead to UpdateData. UpdateData looks up the delta for this ear and for the other ear and
 * decides which way the admittance status flows. It then enables the controls according to the
 * originating device, refreshes the charts and the detail panel, and raises the y-axis events. Two
 * boolean flags stop the selector's own change notifications from looping back into UpdateData or
 * from writing to the test.
 */
using System;
using System.Collections.Generic;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Views.MultiHz;
using ValbeLia.IxtadorSuiteCore.Views.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using System.ComponentModel;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.SyriTra.Properties;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz
{
    public class MultiHzDeltaEarViewModel : ViewModel
    {
        #region Events
        /// <summary>
        /// Raised at the end of a refresh when this ear has a delta and the other ear has none.
        /// </summary>
        public event Action UpdateOtherEarTestYAxis;
        /// <summary>
        /// Raised when this ear has no delta but the other ear has one.
        /// </summary>
        public event Action UpdateCurrentEarWithOtherEarYAxis;
        #endregion

        #region Fields
        readonly Property<bool> isChecked;
        readonly Property<EnabledItemSelector<AdmittanceStatus>> immittanceStatusSelectorProperty;
        readonly Property<bool> viewControlsEnabledProperty;
        readonly MultiHzDeltaChartViewModel deltaChartViewModel;
        readonly MultiHzDeltaChartViewModel secondDeltaChartViewModel;
        readonly MultiHzDeltaDetailViewModel earDetailViewModel;

        readonly PrincipalHolder<MultiHzTympanometryGraphConfiguration> graphConfigurationHolder;
        readonly IDataProvider dataProvider;
        /// <summary>
        /// Set while session or MainOffice changes are being applied, so that selector
        /// notifications raised by those changes do not write the status back into the test.
        /// </summary>
        bool inProviderChanged;
        /// <summary>
        /// Guards against re-entry. SelectItem inside UpdateData raises the selector's
        /// PropertyChanged, whose handler calls UpdateData(true, true); this flag makes that nested
        /// call return at once.
        /// </summary>
        bool inUpdateData;
        #endregion
        #region Constructors
        public MultiHzDeltaEarViewModel(MultiHzTympanometryGraphConfiguration tympanometryGraphConfiguration, IDataProvider dataProvider)
        {
            graphConfigurationHolder = new PrincipalHolder<MultiHzTympanometryGraphConfiguration>(tympanometryGraphConfiguration);
            // A layout change means a different ear, so Ear is reassigned, announced, and all data
            // is reloaded for it.
            graphConfigurationHolder.Add(c => c.Layout, (a, c) =>
            {
                Ear = graphConfigurationHolder.Principal.Layout;
                RaisePropertyChangedEvent(EarPropertyName);
                UpdateData();
            });

            // Only the ProbeTone notification is raised here; the ProbeTone property itself is not
            // set from the configuration.
            graphConfigurationHolder.Add(c => c.ProbeTone, (a, c) =>
            {
                RaisePropertyChangedEvent(ProbeTonePropertyName);
                UpdateData();
            });

            graphConfigurationHolder.Add(p => p.GradientStatus, (a, c) =>
            {
                UpdateData();
            });

            // Ear is taken from the layout here; later layout changes reassign it and raise the
            // Ear notification.
            Ear = graphConfigurationHolder.Principal.Layout;
            // All three child view models share the same configuration object. The two charts
            // differ only in the extra false argument passed to the second one in UpdateData.
            earDetailViewModel = new MultiHzDeltaDetailViewModel(tympanometryGraphConfiguration, dataProvider) { FontSize = 9 };
            deltaChartViewModel = new MultiHzDeltaChartViewModel(tympanometryGraphConfiguration) { FontSize = 9 };
            secondDeltaChartViewModel = new MultiHzDeltaChartViewModel(tympanometryGraphConfiguration) { FontSize = 9 };
            var selector = new EnabledItemSelector<AdmittanceStatus>(new List<AdmittanceStatus>(AdmittanceStatus.MultiHzDeltaValues));
            // Y is selected before the handler below is attached, so this initial selection does
            // not trigger a write-back through UpdateData(true, true).
            selector.SelectItem(AdmittanceStatus.Y);
            selector.PropertyChanged += OnAdmittanceStatusSelectorChanged;
            PropertyFactory<MultiHzDeltaEarViewModel> propertyFactory = new PropertyFactory<MultiHzDeltaEarViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(IsCheckedPropertyName, out isChecked, true);
            propertyFactory.CreateProperty(ImmittanceSelectorPropertyName, out immittanceStatusSelectorProperty, selector);
            // Controls start disabled and are enabled only once UpdateData finds a delta from a
            // TympStarPro device.
            propertyFactory.CreateProperty(ViewControlsEnabledPropertyName, out viewControlsEnabledProperty, false);
            // Must be assigned before the UpdateData call at the end of the constructor, which
            // reads the session through it.
            this.dataProvider = dataProvider;
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged += OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged += MainOfficeOnPropertyChanged;
            MyPropertyChanged += OnMyPropertyChanged;
            UpdateData();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Ear and ProbeTone are plain auto-properties that raise no notification themselves; the
        /// configuration handlers raise it using the name constants below.
        /// </summary>
        public Ear Ear { get; set; }

        public MultiHzProbeTone ProbeTone { get; set; }

        public bool IsChecked
        {
            get { return isChecked.Value; }
            set { isChecked.Value = value; }
        }

        public static readonly string EarPropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaEarViewModel>(x => x.Ear);

        public static readonly string ProbeTonePropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaEarViewModel>(x => x.ProbeTone);

        public static readonly string IsCheckedPropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaEarViewModel>(x => x.IsChecked);

        public EnabledItemSelector<AdmittanceStatus> ImmittanceSelector
        {
            get { return immittanceStatusSelectorProperty.Value; }
        }

        public bool ViewControlsEnabled
        {
            get { return viewControlsEnabledProperty.Value; }
        }

        public static readonly string ImmittanceSelectorPropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaEarViewModel>(x => x.ImmittanceSelector);

        public static readonly string ViewControlsEnabledPropertyName =
            TypeUtil.GetPropertyName<MultiHzDeltaEarViewModel>(x => x.ViewControlsEnabled);

        public MultiHzDeltaChartViewModel GraphViewModel
        {
            get { return deltaChartViewModel; }
        }

        public MultiHzDeltaChartViewModel GraphViewModel2
        {
            get { return secondDeltaChartViewModel; }
        }

        public MultiHzDeltaDetailViewModel EarDetailViewModel
        {
            get { return earDetailViewModel; }
        }
        #endregion

        #region Private Members

        private void OnMyPropertyChanged(string propertyName)
        {
            if (inProviderChanged)
            {
                return;
            }
        }

        /// <summary>
        /// Handles a user choice. The selected status is written into this ear's delta (first
        /// argument true) before the charts are redrawn. The handler is skipped while a provider
        /// change is in progress, because OnDataProviderChanged calls UpdateData itself.
        /// </summary>
        private void OnAdmittanceStatusSelectorChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (inProviderChanged)
            {
                return;
            }

            UpdateData(true, true);
        }

        /// <summary>
        /// While the flag is set, the SelectItem calls below reach the selector handler but are
        /// ignored, so the session's stored status is shown without being overwritten. The fallback
        /// is Y when there is no session or no delta for this ear. UpdateData then runs with its
        /// default, non-forcing arguments.
        /// </summary>
        private void OnDataProviderChanged(object sender, PropertyChangedEventArgs e)
        {
            inProviderChanged = true;

            Session session = dataProvider.SessionHolder.Principal;
            if (session != null)
            {
                MultiHzDelta currentMultiHzDelta = session.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear))?.Delta;

                if (currentMultiHzDelta != null)
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(currentMultiHzDelta.AdmittanceStatus);
                }
                else
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
                }
            }
            else
            {
                immittanceStatusSelectorProperty.Value.SelectItem(AdmittanceStatus.Y);
            }

            UpdateData();

            inProviderChanged = false;
        }

        /// <summary>
        /// Reacts only to changes of the current selected test. ProbeTone is copied only when the
        /// current family is MultiHz and the selected test is a delta subtest; no notification or
        /// refresh follows.
        /// </summary>
        private void MainOfficeOnPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {

            if (Equals(propertyChangedEventArgs.PropertyName, MainOffice.CurrentSelectedTestPropertyName))
            {
                inProviderChanged = true;
                MultiHzDelta multiHzDelta = MainOffice.Instance.CurrentSelectedTest as MultiHzDelta;
                if (MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.MultiHz) && multiHzDelta != null && multiHzDelta.MultiHzSubTestType.Equals(MultiHzSubTestType.Delta))
                {
                    ProbeTone = multiHzDelta.MultiHzProbeTone;
                }
                inProviderChanged = false;
            }
        }

        /// <summary>
        /// Example: Ear is left, the left test has a delta and the right has none. The selector
        /// takes the left delta's status, or writes into that delta when forced. Controls are
        /// enabled only if the device is TympStarPro. Both charts get the left test, and
        /// UpdateOtherEarTestYAxis fires. With neither delta present, the selector falls to Y, the
        /// controls are disabled, and the charts receive null data with no event raised.
        /// </summary>
        private void UpdateData(bool forceAdmittanceStatusChanges = false, bool forceBaselineChanges = false)
        {
            if (inUpdateData)
            {
                return;
            }

            inUpdateData = true;

            Session session = dataProvider.SessionHolder.Principal;
            // Null when there is no session, no test for this ear, or the test has no delta.
            MultiHzDelta searchedMultiHzDelta = session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear))?.Delta;

            MultiHzDelta otherMultiHzDelta = session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, EarUtil.GetOtherEar(Ear)))?.Delta;

            if (searchedMultiHzDelta != null)
            {
                // The forced path assumes the selector has a selection, since it reads
                // SelectedItem.Value.
                if (forceAdmittanceStatusChanges)
                {
                    searchedMultiHzDelta.AdmittanceStatus = immittanceStatusSelectorProperty.Value.SelectedItem.Value;
                }
                else
                {
                    immittanceStatusSelectorProperty.Value.SelectItem(searchedMultiHzDelta.AdmittanceStatus);
                }
                viewControlsEnabledProperty.Value = Equals(searchedMultiHzDelta.OriginatingDevice, TympanometerTypes.TympStarPro);

                deltaChartViewModel.OriginalDevice = searchedMultiHzDelta.OriginatingDevice;
                secondDeltaChartViewModel.OriginalDevice = searchedMultiHzDelta.OriginatingDevice;
            }
            else
            {
                viewControlsEnabledProperty.Value = false;
                // With no delta of its own, this ear mirrors the other ear's status, so both sides
                // show the same choice; otherwise it falls back to Y.
                immittanceStatusSelectorProperty.Value?.SelectItem(otherMultiHzDelta != null ? otherMultiHzDelta.AdmittanceStatus : AdmittanceStatus.Y);
            }

            deltaChartViewModel.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
            // The test is looked up again for each consumer rather than reused from the search
            // above; the status passed in is null when there is no delta.
            deltaChartViewModel.UpdateData(session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear)), searchedMultiHzDelta?.AdmittanceStatus);
            secondDeltaChartViewModel.XAxisLabel = Resources.DeltaChartXAxisLabelPhrase;
            secondDeltaChartViewModel.UpdateData(session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear)), searchedMultiHzDelta?.AdmittanceStatus,false);

            if (searchedMultiHzDelta != null && otherMultiHzDelta == null)
            {
                UpdateOtherEarTestYAxis?.Invoke();
            }

            if (searchedMultiHzDelta == null && otherMultiHzDelta != null)
            {
                UpdateCurrentEarWithOtherEarYAxis?.Invoke();
            }

            // The detail panel is refreshed last, after any y-axis events have been raised.
            earDetailViewModel.UpdateData(session?.FindTest<MultiHzTympanometry>(x => Equals(x.Ear, Ear)));

            inUpdateData = false;
        }

        #endregion
        #region Dispose

        /// <summary>
        /// Detaches the session-holder, MainOffice and own-notification handlers that the
        /// constructor attached.
        /// </summary>
        public override void Dispose()
        {
            this.dataProvider.SessionHolder.PrincipalsPropertiesChanged -= OnDataProviderChanged;
            MainOffice.Instance.PropertyChanged -= MainOfficeOnPropertyChanged;
            MyPropertyChanged -= OnMyPropertyChanged;
        }

        #endregion
    }
}
