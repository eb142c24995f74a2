/*
 * Builds the state for a combined diagnostic tympanometry screen: one chart and a right-ear and
 * left-ear detail panel, all made from the same graph configuration and data provider. The
 * constructor wires holders on the configuration and its two display options so that their changes
 * raise property notifications here, then loads the session once through UpdateData. UpdateData
 * picks each ear's test, either a standard test or one taken from a wide-band record, by the
 * configured probe tone. It decides whether the ears may be drawn together, aligns their
 * admittance and baseline statuses, and pushes the result to the chart and both detail panels.
 * Dispose detaches the handlers and releases the holders and the property factory.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using ModelEar = ValbeLia.IxtadorCore.Domain.Model.Ear;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Tympanometry.Diagnostic
{
    /// <summary>
    /// Acts as a view model: it notifies bindings through NotifyPropertyChanged and must be
    /// disposed so its holder subscriptions on the shared configuration are released.
    /// </summary>
    public class DiagnosticTympanometryCombinedViewModel : NotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// The three child view models are created once in the constructor and never replaced;
        /// UpdateData refills them in place.
        /// </summary>
        private readonly Property<TympanometryChartViewModel> tympanometryChartViewModelProperty;
        private readonly Property<TympanometryDetailViewModel> rightTympanometryDetailViewModelProperty;
        private readonly Property<TympanometryDetailViewModel> leftTympanometryDetailViewModelProperty;

        /// <summary>
        /// IsCombined follows whether the configured layout is ModelEar.Both; it is set in the
        /// constructor and again by OnPrincipalsPropertiesChanged.
        /// </summary>
        private readonly Property<bool> isCombinedProperty;
        private readonly Property<bool> isWideBandProperty;

        /// <summary>
        /// Every property created by this factory reports changes through OnPropertyChangedEvent.
        /// </summary>
        private readonly PropertyFactory<DiagnosticTympanometryCombinedViewModel> propertyFactory;
        private readonly PrincipalHolder<TympanometryGraphConfiguration> configurationHolder;
        private readonly List<PrincipalHolder<Option>> optionHolders;
        /// <summary>
        /// Each option holder watches one Option from the configuration's graph options so
        /// DisplayGraph and DisplayTympDetail can be re-raised when IsSelected changes.
        /// </summary>
        private readonly PrincipalHolder<Option> displayGraphHolder;
        private readonly PrincipalHolder<Option> displayDetailHolder;

        /// <summary>
        /// Property-name strings are resolved once from expressions, so a rename of the property
        /// carries through to the notifications.
        /// </summary>
        public static string TympanometryChartViewModelPropertyName = GetPropertyName(p => p.TympanometryChartViewModel);
        public static string RightTympanometryDetailViewModelPropertyName = GetPropertyName(p => p.RightTympanometryDetailViewModel);
        public static string LeftTympanometryDetailViewModelPropertyName = GetPropertyName(p => p.LeftTympanometryDetailViewModel);


        public static readonly string IsCombinedPropertyName = GetPropertyName(x => x.IsCombined);


        public static readonly string IsWideBandPropertyName = GetPropertyName(x => x.IsWideBand);

        /// <summary>
        /// Setup order matters: configurationHolder must exist before the option holders read its
        /// Principal, and isWideBandProperty must be created before UpdateData, because
        /// GetDiagnosticTympanometryTestForEar reads IsWideBand.
        /// </summary>
        public DiagnosticTympanometryCombinedViewModel(TympanometryGraphConfiguration configuration, IDataProvider dataProvider)
        {
            configurationHolder = new PrincipalHolder<TympanometryGraphConfiguration>(configuration);
            // A layout change re-raises the Ear property of each child view model, so bindings
            // that show which ear is displayed refresh.
            configurationHolder.Add(p => p.Layout, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryChartViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.RightTympanometryDetailViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.LeftTympanometryDetailViewModel.Ear));
            });
            // Also listen to every property change on the configuration;
            // OnPrincipalsPropertiesChanged filters for Layout and updates IsCombined.
            configurationHolder.PrincipalsPropertiesChanged += OnPrincipalsPropertiesChanged;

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

            // Keeps both option holders together so Dispose can release them as a group.
            optionHolders = new List<PrincipalHolder<Option>>() { displayGraphHolder, displayDetailHolder };

            propertyFactory = new PropertyFactory<DiagnosticTympanometryCombinedViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(TympanometryChartViewModelPropertyName, out tympanometryChartViewModelProperty, new TympanometryChartViewModel(configuration));
            propertyFactory.CreateProperty(RightTympanometryDetailViewModelPropertyName, out rightTympanometryDetailViewModelProperty, new TympanometryDetailViewModel(configuration, dataProvider, false, ModelEar.Right));
            propertyFactory.CreateProperty(LeftTympanometryDetailViewModelPropertyName, out leftTympanometryDetailViewModelProperty, new TympanometryDetailViewModel(configuration, dataProvider, false, ModelEar.Left));

            // Starts true only when the layout is ModelEar.Both, e.g. a Right layout gives false.
            propertyFactory.CreateProperty<bool>(IsCombinedPropertyName, out isCombinedProperty, Equals(configurationHolder.Principal.Layout, ModelEar.Both));
            propertyFactory.CreateProperty<bool>(IsWideBandPropertyName, out isWideBandProperty, configuration.IsWideBand);

            // Loads the data once; later session changes are not picked up by this view model.
            UpdateData(dataProvider.Session);
        }

        public TympanometryChartViewModel TympanometryChartViewModel => tympanometryChartViewModelProperty.Value;

        public TympanometryDetailViewModel RightTympanometryDetailViewModel => rightTympanometryDetailViewModelProperty.Value;

        public TympanometryDetailViewModel LeftTympanometryDetailViewModel => leftTympanometryDetailViewModelProperty.Value;

        /// <summary>
        /// Reads the option directly from the configuration, so the value is always current;
        /// displayGraphHolder only supplies the change notification.
        /// </summary>
        public bool DisplayGraph
        {
            get { return configurationHolder.Principal.TympanometryGraphOptions.TympanometryGraph.IsSelected; }
        }

        public bool DisplayTympDetail
        {
            get { return configurationHolder.Principal.TympanometryGraphOptions.TympInformation.IsSelected; }
        }

        public bool IsCombined
        {
            get { return isCombinedProperty.Value; }
            set { isCombinedProperty.Value = value; }
        }

        public bool IsWideBand
        {
            get { return isWideBandProperty.Value; }
            set { isWideBandProperty.Value = value; }
        }

        /// <summary>
        /// Turns an expression such as x =&gt; x.IsCombined into its property name via TypeUtil;
        /// nested paths such as x.TympanometryChartViewModel.Ear are also passed through it.
        /// </summary>
        private static string GetPropertyName(System.Linq.Expressions.Expression<Func<DiagnosticTympanometryCombinedViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }

        /// <summary>
        /// Fills the chart and both detail panels from the session, using the configured probe tone
        /// and the wide-band flag to choose which tests to read.
        /// </summary>
        private void UpdateData(ValbeLia.IxtadorCore.Domain.ModelEntities.Session session)
        {
            DiagnosticTympanometry rightDiagnosticTympanometryTest = GetDiagnosticTympanometryTestForEar(session, ModelEar.Right);
            DiagnosticTympanometry leftDiagnosticTympanometryTest = GetDiagnosticTympanometryTestForEar(session, ModelEar.Left);

            List<IDiagnosticTympanometry<DiagnosticLine>> testsToDisplay = new List<IDiagnosticTympanometry<DiagnosticLine>>();
            // A test that exists but is empty is treated like no test, so the list holds zero, one
            // or two entries, right ear first.
            if (rightDiagnosticTympanometryTest != null && !rightDiagnosticTympanometryTest.IsEmpty)
            {
                testsToDisplay.Add(rightDiagnosticTympanometryTest);
            }

            if (leftDiagnosticTympanometryTest != null && !leftDiagnosticTympanometryTest.IsEmpty)
            {
                testsToDisplay.Add(leftDiagnosticTympanometryTest);
            }

            // When both ears are present but their statuses cannot be shown together, the chart is
            // cleared and both panels are reset with no test and one line.
            if (ShouldNotCombineData(rightDiagnosticTympanometryTest, leftDiagnosticTympanometryTest))
            {
                tympanometryChartViewModelProperty.Value.UpdateData(new List<IDiagnosticTympanometry<DiagnosticLine>>(), false);
                rightTympanometryDetailViewModelProperty.Value.UpdateData(null, 1, true, false, true);
                leftTympanometryDetailViewModelProperty.Value.UpdateData(null, 1, true, false, true);
                return;
            }

            /// displayPeaks
            if (IsWideBand)
            {
                // The peak indicator follows the left ear's wide-band record if there is one,
                // otherwise the right ear's, otherwise it is off.
                WideBandTympanometry left = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, ModelEar.Left));
                WideBandTympanometry right = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, ModelEar.Right));
                if (left != null)
                {
                    tympanometryChartViewModelProperty.Value.DisplayWideBandPeakIndicator = left.DisplayPeaks;
                }
                else if (right != null)
                {
                    tympanometryChartViewModelProperty.Value.DisplayWideBandPeakIndicator = right.DisplayPeaks;
                }
                else
                {
                    tympanometryChartViewModelProperty.Value.DisplayWideBandPeakIndicator = false;
                }
            }

            // Marks this update as coming from loaded data rather than a user choice on the
            // wide-band view.
            tympanometryChartViewModelProperty.Value.IsFromWideBandUserSelect = false;

            // With two tests this returns clones with matching statuses; with fewer it returns the
            // same list unchanged.
            List<IDiagnosticTympanometry<DiagnosticLine>> synchronizedTests = SynchronizeTests(testsToDisplay);

            /// BaselineStatus
            if (synchronizedTests != null && synchronizedTests.Count > 0)
            {
                // After synchronizing, both entries share a baseline status, so the first one is
                // enough for the chart.
                tympanometryChartViewModelProperty.Value.BaselineStatus = synchronizedTests[0].BaselineStatus;
            }

            tympanometryChartViewModelProperty.Value.UpdateData(synchronizedTests, false);

            /// 填充数据
            IDiagnosticTympanometry<DiagnosticLine> rightDiagnosticTympanometry = synchronizedTests
                ?.FirstOrDefault(x => Equals(x.Ear, ModelEar.Right));
            // Each ear is looked up by its Ear value, so a missing ear yields null even when the
            // other ear is present.
            IDiagnosticTympanometry<DiagnosticLine> leftDiagnosticTympanometry = synchronizedTests
                ?.FirstOrDefault(x => Equals(x.Ear, ModelEar.Left));


            // Default of one line is used for the detail panel of an ear that has no test.
            int rightDataLineCount = 1;
            int leftDataLineCount = 1;

            if (rightDiagnosticTympanometry != null)
            {
                rightDataLineCount = rightDiagnosticTympanometry.Lines.Count();
            }

            if (leftDiagnosticTympanometry != null)
            {
                leftDataLineCount = leftDiagnosticTympanometry.Lines.Count();
            }

            // Because the right side is handled first, the volume label copied here is the one the
            // left panel held before its own update further down.
            if (rightDiagnosticTympanometry == null)
            {
                rightTympanometryDetailViewModelProperty.Value.UpdateData(null, rightDataLineCount, true, false, true);
                if (leftDiagnosticTympanometry != null)
                {
                    rightTympanometryDetailViewModelProperty.Value.VolumeLabel = leftTympanometryDetailViewModelProperty.Value.VolumeLabel;
                }
            }
            else
            {
                rightTympanometryDetailViewModelProperty.Value.ProbeToneString = rightDiagnosticTympanometry.ProbeTone.ToString();
                rightDataLineCount = rightDiagnosticTympanometry.Lines.Count();

                // One or two lines are passed through as is; zero or three and more are passed as
                // 3, e.g. 5 lines gives 3 and 0 lines gives 3.
                if (rightDataLineCount > 0 && rightDataLineCount < 3)
                {
                    rightTympanometryDetailViewModelProperty.Value.UpdateData(rightDiagnosticTympanometry, rightDataLineCount, true, false, true);
                }
                else
                {
                    rightTympanometryDetailViewModelProperty.Value.UpdateData(rightDiagnosticTympanometry, 3, true, false, true);
                }
            }

            // Unlike the right side, the label copied here comes from the right panel after its
            // update in this same pass.
            if (leftDiagnosticTympanometry == null)
            {
                leftTympanometryDetailViewModelProperty.Value.UpdateData(null, leftDataLineCount, true, false, true);
                if (rightDiagnosticTympanometry != null)
                {
                    leftTympanometryDetailViewModelProperty.Value.VolumeLabel = rightTympanometryDetailViewModelProperty.Value.VolumeLabel;
                }
            }
            else
            {
                leftTympanometryDetailViewModelProperty.Value.ProbeToneString = leftDiagnosticTympanometry.ProbeTone.ToString();
                leftDataLineCount = leftDiagnosticTympanometry.Lines.Count();

                if (leftDataLineCount > 0 && leftDataLineCount < 3)
                {
                    leftTympanometryDetailViewModelProperty.Value.UpdateData(leftDiagnosticTympanometry, leftDataLineCount, true, false, true);
                }
                else
                {
                    leftTympanometryDetailViewModelProperty.Value.UpdateData(leftDiagnosticTympanometry, 3, true, false, true);
                }
            }
        }

        /// <summary>
        /// Returns false when either ear is missing, so a single ear is always shown. Otherwise it
        /// returns true when the device is not a TympStar Pro or Pro2 and the admittance or
        /// baseline statuses of the two ears differ.
        /// </summary>
        public static bool ShouldNotCombineData(
   DiagnosticTympanometry rightDiagnosticTympanometryTest,
   DiagnosticTympanometry leftDiagnosticTympanometryTest)
        {
            if (rightDiagnosticTympanometryTest == null || leftDiagnosticTympanometryTest == null)
            {
                return false;
            }

            // The device type is read from the right-ear test only.
            bool isTympStarPro = Equals(rightDiagnosticTympanometryTest.OriginatingDevice, TympanometerTypes.TympStarPro) ||
                                 Equals(rightDiagnosticTympanometryTest.OriginatingDevice, TympanometerTypes.TympStarPro2);

            bool isAdmittanceProperDiff = Equals(rightDiagnosticTympanometryTest.AdmittanceStatus, leftDiagnosticTympanometryTest.AdmittanceStatus);
            bool isBaseLineDiff = Equals(rightDiagnosticTympanometryTest.BaselineStatus, leftDiagnosticTympanometryTest.BaselineStatus);

            // Example: a non-Pro device with admittance Y on one ear and G on the other gives
            // true; the same pair from a TympStar Pro gives false, so only Pro devices reach the
            // status alignment in SynchronizeTests.
            return !isTympStarPro && (!isAdmittanceProperDiff || !isBaseLineDiff);
        }

        /// <summary>
        /// Returns null when no matching test exists, which UpdateData treats the same as an empty
        /// test.
        /// </summary>
        private DiagnosticTympanometry GetDiagnosticTympanometryTestForEar(ValbeLia.IxtadorCore.Domain.ModelEntities.Session session, ModelEar ear)
        {
            if (!IsWideBand)
            {
                // Without wide-band, the test must match both the ear and the configured probe
                // tone.
                return session.FindTest<DiagnosticTympanometry>(t =>
                        Equals(t.Ear, ear) &&
                        Equals(t.ProbeTone, configurationHolder.Principal.ProbeTone));
            }

            // With wide-band, the ear's wide-band record is found first and its standard test for
            // the configured tone is returned.
            WideBandTympanometry wideBandTympanometry = session.FindTest<WideBandTympanometry>(t => Equals(t.Ear, ear));
            if (wideBandTympanometry == null)
            {
                return null;
            }

            ProbeTone selectedProbeTone = configurationHolder.Principal.ProbeTone;
            if (Equals(selectedProbeTone, ProbeTone.Hz678))
            {
                return wideBandTympanometry.StandardTympanometry678;
            }

            if (Equals(selectedProbeTone, ProbeTone.Hz800))
            {
                return wideBandTympanometry.StandardTympanometry800;
            }

            if (Equals(selectedProbeTone, ProbeTone.Hz1000))
            {
                return wideBandTympanometry.StandardTympanometry1000;
            }

            // Any tone other than 678, 800 or 1000 Hz falls back to the 226 Hz standard test.
            return wideBandTympanometry.StandardTympanometry226;
        }

        /// <summary>
        /// Aligns the statuses of two tests on copies, leaving the session's own tests unchanged.
        /// </summary>
        private static List<IDiagnosticTympanometry<DiagnosticLine>> SynchronizeTests(List<IDiagnosticTympanometry<DiagnosticLine>> tests)
        {
            // Covers zero or one test; UpdateData never builds more than two.
            if (tests.Count != 2)
            {
                return tests;
            }

            // The first and second entries are cloned and wrapped; the output keeps the same order
            // as the input.
            var leftTest = new DiagnosticTympanometry((DiagnosticTympanometry)tests[0].Clone());
            var rightTest = new DiagnosticTympanometry((DiagnosticTympanometry)tests[1].Clone());
            var synchronizedTests = new List<IDiagnosticTympanometry<DiagnosticLine>>();

            if (!Equals(leftTest.AdmittanceStatus, rightTest.AdmittanceStatus))
            {
                // When admittance differs, the shared value is chosen by priority Y, then B, then
                // G, then Bg: one Y and one G become Y on both. If neither side holds any of
                // these, both keep their own values.
                if (Equals(leftTest.AdmittanceStatus, AdmittanceStatus.Y) || Equals(rightTest.AdmittanceStatus, AdmittanceStatus.Y))
                {
                    leftTest.AdmittanceStatus = rightTest.AdmittanceStatus = AdmittanceStatus.Y;
                }
                else if (Equals(leftTest.AdmittanceStatus, AdmittanceStatus.B) || Equals(rightTest.AdmittanceStatus, AdmittanceStatus.B))
                {
                    leftTest.AdmittanceStatus = rightTest.AdmittanceStatus = AdmittanceStatus.B;
                }
                else if (Equals(leftTest.AdmittanceStatus, AdmittanceStatus.G) || Equals(rightTest.AdmittanceStatus, AdmittanceStatus.G))
                {
                    leftTest.AdmittanceStatus = rightTest.AdmittanceStatus = AdmittanceStatus.G;
                }
                else if (Equals(leftTest.AdmittanceStatus, AdmittanceStatus.Bg) || Equals(rightTest.AdmittanceStatus, AdmittanceStatus.Bg))
                {
                    leftTest.AdmittanceStatus = rightTest.AdmittanceStatus = AdmittanceStatus.Bg;
                }
            }
            // Differing baseline statuses are both set to On.
            if (!Equals(leftTest.BaselineStatus, rightTest.BaselineStatus))
            {
                leftTest.BaselineStatus = rightTest.BaselineStatus = OnOff.On;
            }
            synchronizedTests.Add(leftTest);
            synchronizedTests.Add(rightTest);

            return synchronizedTests;
        }

        /// <summary>
        /// Reacts only to a Layout change raised by a TympanometryGraphConfiguration sender; any
        /// other property or sender is ignored.
        /// </summary>
        public void OnPrincipalsPropertiesChanged(object sender, PropertyChangedEventArgs e)
        {
            TympanometryGraphConfiguration c = sender as TympanometryGraphConfiguration;
            if (c == null || !Equals(e.PropertyName, "Layout"))
            {
                return;
            }
            // For example, switching the layout to ModelEar.Both sets IsCombined to true and
            // notifies its bindings.
            isCombinedProperty.Value = Equals(c.Layout, ModelEar.Both);
        }

        /// <summary>
        /// Unsubscribes from the configuration before disposing its holder, then releases the two
        /// option holders the same way.
        /// </summary>
        public void Dispose()
        {
            configurationHolder?.Remove(p => p.Layout, (c, d) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.TympanometryChartViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.RightTympanometryDetailViewModel.Ear));
                RaisePropertyChangedEvent(GetPropertyName(x => x.LeftTympanometryDetailViewModel.Ear));
            });
            if (configurationHolder != null)
            {
                configurationHolder.PrincipalsPropertiesChanged -= OnPrincipalsPropertiesChanged;
            }
            configurationHolder?.Dispose();

            displayGraphHolder?.Remove(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayGraph));
            });
            displayGraphHolder?.Dispose();

            displayDetailHolder?.Remove(p => p.IsSelected, (sender, args) =>
            {
                RaisePropertyChangedEvent(GetPropertyName(x => x.DisplayTympDetail));
            });
            displayDetailHolder?.Dispose();

            // The list holds the same two holders disposed above; clearing it drops the
            // references.
            optionHolders?.ForEach(o => { o?.Dispose(); });
            optionHolders?.Clear();

            // Disposed last, after every handler that could raise a property change through it has
            // been detached.
            propertyFactory?.Dispose();
        }
    }
}
