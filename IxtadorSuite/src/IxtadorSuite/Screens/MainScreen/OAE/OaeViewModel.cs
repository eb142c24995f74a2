/*
 * Keeps the OAE screen's two tabs, DP and TE, in step with the current session's tests and with
 * the main office's selected test, and turns events from the current OAE screener device into
 * dialogs and messages. The constructor builds the properties, the tab list and the event
 * subscriptions. SetCurrentOaeScreener moves the device handlers from one screener to another.
 * Selection flows both ways: a tab becoming selected pushes its test to MainOffice, and a
 * selected-test change in MainOffice is applied back to the tabs later on the dispatcher. The
 * sessionChanged flag stops the first direction while UpdateTestTabs rebuilds the tabs.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Threading;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorOAEScreener.Model;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using static ValbeLia.IxtadorOAEScreener.Protocol;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuite.Services;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Views.OAE;
using Ixtador.Wpf.Services;
using NLog;
using Telerik.Windows.Diagrams.Core;
using Application = System.Windows.Application;
using Test = ValbeLia.IxtadorCore.Domain.ModelEntities.Test;
using TestFamily = ValbeLia.IxtadorSuiteCore.Domain.ModelEntities.TestFamily;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen.OAE
{
    public class OaeViewModel : ViewModel
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public OaeViewModel(IConfiguration config)
        {
            // The checked config is the one both tab item view models receive.
            var actualConfig = config.VerifyMandatoryArgument("config");
            Name = Resources.OAEPhrase;
            IsEnabled = true;
            var mainOffice = MainOffice.Instance;

            AssignTestsService = new AssignOaeTestsService();
            DpViewModel = new OaeTabItemViewModel<DpTestViewModel>(actualConfig);
            TeViewModel = new OaeTabItemViewModel<TeTestViewModel>(actualConfig);
            var factory = new PropertyFactory<OaeViewModel>(OnPropertyChangedEvent);
            // The selected index starts at the DP index, which matches the DP tab being created
            // with IsSelected set.
            factory.CreateProperty(SelectedTabIndexPropertyName, out selectedTabIndexProperty, DpTabIndex);
            factory.CreateProperty(IoActivityPropertyName, out ioActivityProperty, false);
            // An IO event sets IoActivity to true at once. The reset to false is not set directly
            // but posted to the application dispatcher at idle priority.
            ioActivity = new EventHystereses(() => ioActivityProperty.Value = true, () => { Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, new Action(() => ioActivityProperty.Value = false)); }, 4000);
            // Each tab's position in this list must equal the index given to it, because DpTabData
            // and TeTabData read the list by DpTabIndex and TeTabIndex.
            tabs = new ObservableCollectionEx<OaeTabViewData>
                {
                    new OaeTabViewData(TestType.DP, DpTabIndex, null, typeof(DpTest)) {IsSelected = true},
                    new OaeTabViewData(TestType.TE, TeTabIndex, null, typeof(TeTest))
                };
            tabs.ItemPropertyChanged += TabDataOnItemPropertyChanged;
            DataProvider.OaeSessionData.OaeChangedEvent += OnSessionTestsChangedEvent;
            SetCurrentOaeScreener(MainOffice.Instance.OaeScreener);
            mainOffice.PropertyChanged += OnMainOfficePropertyChanged;

            // When the repository cannot save a new patient and a session already exists, the tabs
            // are filled now instead of waiting for the first session change event.
            if (!mainOffice.Repository.CanSaveNewPatient && mainOffice.Session != null)
            {
                OnSessionTestsChangedEvent(null, null);
            }
        }

        public AssignTestsService AssignTestsService { get; }

        public bool IoActivity => ioActivityProperty.Value;

        private readonly Property<bool> ioActivityProperty;
        public static readonly string IoActivityPropertyName = GetPropertyName(x => x.IoActivity);
        private readonly EventHystereses ioActivity;

        /// <summary>
        /// The setter stores the index and then sets IsSelected on both tabs. A tab that becomes
        /// selected can raise ItemPropertyChanged, which calls back into this setter with the same
        /// index.
        /// </summary>
        public int SelectedTabIndex
        {
            get => selectedTabIndexProperty.Value;
            set
            {
                selectedTabIndexProperty.Value = value;
                TeTabData.IsSelected = value == TeTabIndex;
                DpTabData.IsSelected = value == DpTabIndex;
            }
        }

        /// <summary>
        /// Returns null when no tab is marked selected.
        /// </summary>
        public TabViewData CurrentTabData => tabs.FirstOrDefault(x => x.IsSelected);

        public TestFamily TestFamily => TestFamily.OAE;

        public OaeTabItemViewModel<DpTestViewModel> DpViewModel { get; }

        /// <summary>
        /// Computed on each read, so the view only learns of a change when NotifiyTabsChanged
        /// raises it.
        /// </summary>
        public string DpTabToolTip => HasData(TestType.DP) ? Resources.HasDataPhrase : Resources.HasNoDataPhrase;

        public OaeTabViewData DpTabData => tabs[DpTabIndex];

        public OaeTabItemViewModel<TeTestViewModel> TeViewModel { get; }

        public OaeTabViewData TeTabData => tabs[TeTabIndex];

        public string TeTabToolTip => HasData(TestType.TE) ? Resources.HasDataPhrase : Resources.HasNoDataPhrase;

        /// <summary>
        /// The Equals check avoids detaching and reattaching the same screener. The old screener's
        /// handlers are removed before the new one's are added, so no handler is counted twice.
        /// Passing null only detaches.
        /// </summary>
        public void SetCurrentOaeScreener(IOAEScreener current)
        {
            if (!Equals(oaeScreener, current))
            {
                if (oaeScreener != null)
                {
                    oaeScreener.IoActivityEvent -= ioActivity.OnEvent;
                    oaeScreener.UserConfirmationRequest -= OnConfirmationRequest;
                    oaeScreener.RequestEnded -= OnRequestEnded;
                }
                oaeScreener = current;
                if (current != null)
                {
                    oaeScreener.IoActivityEvent += ioActivity.OnEvent;
                    oaeScreener.UserConfirmationRequest += OnConfirmationRequest;
                    oaeScreener.RequestEnded += OnRequestEnded;
                }
            }
        }

        /// <summary>
        /// Drives the IO indicator without a device event, passing the duration to the hysteresis.
        /// </summary>
        public void ShowIoEvent(int duration)
        {
            ioActivity.OnEvent(duration);
        }

        private readonly Property<int> selectedTabIndexProperty;
        private IOAEScreener oaeScreener;
        private readonly ObservableCollectionEx<OaeTabViewData> tabs;
        private const int DpTabIndex = 0;
        public static readonly string SelectedTabIndexPropertyName = GetPropertyName(x => x.SelectedTabIndex);

        private const int TeTabIndex = 1;
       
        /// <summary>
        /// Lets the public name fields take property names from lambdas instead of string literals.
        /// </summary>
        private static string GetPropertyName(Expression<Func<OaeViewModel, object>> propertyExpression)
        {
            return TypeUtil.GetPropertyName(propertyExpression);
        }
        
        /// <summary>
        /// A screener change rebinds the device handlers. A selected-test change only matters while
        /// OAE is the current family. The tab switch is skipped when the current tab already shows
        /// that test, and otherwise it is deferred to the dispatcher.
        /// </summary>
        private void OnMainOfficePropertyChanged(object source, PropertyChangedEventArgs e)
        {
            MainOffice main = MainOffice.Instance;
            if (e.PropertyName == MainOffice.OaeScreenerPropertyName)
            {
                SetCurrentOaeScreener(main.OaeScreener);
            }
            if (e.PropertyName == MainOffice.CurrentSelectedTestPropertyName && main.CurrentTestFamily.Equals(TestFamily.OAE))
            {
                if (CurrentTabData == null || !Equals(CurrentTabData.Test, main.CurrentSelectedTest))
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => SetSelectedTab(main.CurrentSelectedTest)));
                }
            }
        }
        
        /// <summary>
        /// Only a tab turning selected while OAE is the current family is acted on; deselection
        /// notifications fall through.
        /// </summary>
        private void TabDataOnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == TabViewData.IsSelectedPropertyName)
            {
                TabViewData tabViewData = sender as TabViewData;
                if (tabViewData != null && tabViewData.IsSelected && MainOffice.Instance.CurrentTestFamily.Equals(TestFamily.OAE))
                {
                    SelectedTabIndex = tabViewData.TabIndex;
                    // During a session update the tab is selected to show the session, not because
                    // of a user choice, so the test is not pushed back into MainOffice.
                    if (!sessionChanged)
                    {
                        MainOffice.Instance.SetCurrentTest(tabViewData.Test, TestFamily.OAE);
                    }
                }
            }
        }
        
        private void OnSessionTestsChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            sessionChanged = true;
            UpdateTestTabs();
            sessionChanged = false;
        }

        /// <summary>
        /// With no session or an empty one, both tabs and both view models are cleared and the DP
        /// tab is selected.
        /// </summary>
        private void UpdateTestTabs()
        {
            var mainOffice = MainOffice.Instance;
            if (mainOffice.Session == null || !mainOffice.Session.Tests.Any())
            {
                tabs.ForEach(t => t.Set(null));
                DpViewModel.SetSelectedTest(null, true);
                TeViewModel.SetSelectedTest(null, true);
                SelectedTabIndex = DpTabIndex;
            }
            else
            {
                // The cast gives null when the selected test is not an OAE screener test, and then
                // each tab falls back to its newest test.
                OAEScreenerTest currentTest = mainOffice.CurrentSelectedTest as OAEScreenerTest;
                // Sorting by creation date and reversing puts the newest first. For tests created
                // at times 1, 3 and 2 the order becomes 3, 2, 1, and FirstOrDefault picks the one
                // created at 3.
                var dps = mainOffice.Session.FindTests<DpTest>().OrderBy(x => x.CreationDate).Reverse();
                var tes = mainOffice.Session.FindTests<TeTest>().OrderBy(x => x.CreationDate).Reverse();
                // The selected test takes its own tab, and the other tab shows its newest test.
                // For example, with a TE test selected, the TE tab shows it and the DP tab shows
                // the newest DP test.
                var te = currentTest is TeTest ? currentTest : tes.FirstOrDefault();
                var dp = currentTest is DpTest ? currentTest : dps.FirstOrDefault();
                TeTabData.Set(te);
                DpTabData.Set(dp);
                TeViewModel.SetSelectedTest(te, true);
                DpViewModel.SetSelectedTest(dp, true);
                // The tab chosen for the selected test, or a fallback from GetTabData, becomes the
                // selected tab.
                SelectedTabIndex = GetTabData(currentTest).TabIndex;
            }
            // Both tooltips depend on the session, so both are re-announced after any rebuild.
            NotifiyTabsChanged();
        }

        /// <summary>
        /// Falls back in order. First the tab matching the test's type, then a selected tab that
        /// holds a test, then the first enabled tab, and last the DP tab, so the result is never
        /// null. For a null test with the TE tab selected and holding a test, the TE tab is
        /// returned.
        /// </summary>
        private OaeTabViewData GetTabData(Test test)
        {
            OaeTabViewData tab = test is DpTest ? DpTabData : test is TeTest ? TeTabData : null;
            tab = tab ?? tabs.FirstOrDefault(t => t.IsSelected && t.Test != null); 
            tab = tab ?? tabs.FirstOrDefault(t => t.IsEnabled);
            tab = tab ?? DpTabData;
            return tab;
        }

        /// <summary>
        /// The tooltip properties are computed, so their names are raised by hand. These strings
        /// must match the property names if the properties are renamed.
        /// </summary>
        private void NotifiyTabsChanged()
        {
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs("DpTabToolTip"));
            OnPropertyChangedEvent(this, new PropertyChangedEventArgs("TeTabToolTip"));
        }

        /// <summary>
        /// Returns false with no session, no test list or no OAE tests. Otherwise a test counts for
        /// a tab only when its Protocol string equals one of that tab's RawData values, so a test
        /// whose protocol is in neither list counts for neither tab.
        /// </summary>
        private bool HasData(TestType testType)
        {
            var session = MainOffice.Instance.Session;
            if (session?.Tests == null)
            {
                return false;
            }
            if (!session.Tests.OfType<OAEScreenerTest>().Any())
            {
                return false;
            }
            var oaeTests = session.FindTests<OAEScreenerTest>();
            if (Equals(testType, TestType.TE))
            {
                bool foundTE = false;
                foreach (OAEScreenerTest test in oaeTests)
                {
                    string protocol = test.Protocol;
                    if (Equals(protocol, TE64s.RawData) || Equals(protocol, TE32s.RawData) || Equals(protocol, TE15_40.RawData) || Equals(protocol, TE07_40.RawData) || Equals(protocol, TE07_40_Modified.RawData) || Equals(protocol, TE15_40_Modified.RawData))
                    {
                        foundTE = true;
                        break;
                    }
                }
                return foundTE;
            }
            // Any test type other than TE or DP gives false.
            if (Equals(testType, TestType.DP))
            {
                bool foundDP = false;
                foreach (OAEScreenerTest test in oaeTests)
                {
                    string protocol = test.Protocol;
                    if (Equals(protocol, DP4s.RawData) || Equals(protocol, DP2s.RawData) || Equals(protocol, DP20_50.RawData) || Equals(protocol, DP15_60.RawData) || Equals(protocol, DP16_80.RawData) || Equals(protocol, DP15_12.RawData) || Equals(protocol, DP15_60_Modified.RawData) || Equals(protocol, DP15_12_Modified.RawData) || Equals(protocol, DP16_80_Modified.RawData) || Equals(protocol, DP20_50_Modified.RawData))
                    {
                        foundDP = true;
                        break;
                    }
                }
                return foundDP;
            }
            return false;
        }

        /// <summary>
        /// Runs on the dispatcher after MainOffice changes its selected test. For a test that is
        /// not an OAE screener test, t is null. GetTabData then picks a fallback tab, that tab is
        /// cleared, and because null is not a TeTest, DpViewModel receives null.
        /// </summary>
        private void SetSelectedTab(Test test)
        {
            var t = test as OAEScreenerTest;
            var tabData = GetTabData(t);
            tabData.Set(t);
            if (t is TeTest)
            {
                TeViewModel.SetSelectedTest(t, false);
            }
            else
            {
                DpViewModel.SetSelectedTest(t, false);
            }
            SelectedTabIndex = tabData.TabIndex;
        }
        
        public bool IsTestFamily(TestFamily testFamily) => Equals(this.TestFamily, testFamily);
        
        private bool sessionChanged;

        /// <summary>
        /// Dispatches on the runtime type. Any args that are not a transfer request are cast to the
        /// clear-device type, and args of any other type become null, so that overload returns
        /// without acting.
        /// </summary>
        private void OnConfirmationRequest(object sender, UserConfirmationRequestEventArgs args)
        {
            if (args is TransferTestsConfirmationEventArgs)
            {
                OnConfirmationRequest(args as TransferTestsConfirmationEventArgs);
            }
            else
            {
                OnConfirmationRequest(args as ClearDeviceConfirmationRequestEventArgs);
            }
        }

        private void OnConfirmationRequest(TransferTestsConfirmationEventArgs args)
        {
            if (args == null)
            {
                return;
            }

            // Batch data is merged before the user is asked, so it is merged even if the transfer
            // is later cancelled.
            var transferredTests = args.TransferredTests.Cast<ITest>().ToList();

            if (transferredTests.Any())
            {
                CortiBatchDataManager.Instance.MergeBatchData(transferredTests);
            }

            if (transferredTests.Any())
            {
                string msg = string.Format(Resources.AskBeforeMarkTestsForDeletePhrase, transferredTests.Count);
                // The confirm action queues the device's continuation on the dispatcher instead of
                // running it inline. It then saves the batch data and opens the assignment dialog.
                Action confirmAction = () =>
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => { args.ContinueAction(); }));
                    CortiBatchDataManager.Instance.SaveBatchData(transferredTests);
                    AssignTestsService.ShowDialog();
                    // If the assignment was not saved, the action stops here: there is no patient
                    // refresh and no whisper.
                    if (!AssignTestsService.AssignmentSaved)
                    {
                        return; 
                    }
                    // A save to the current patient refreshes that patient. A newly selected
                    // patient instead becomes the current patient, session and test.
                    if (AssignTestsService.CurrentPatientSaved)
                    {
                        MainOffice.Instance.RefreshCurrentPatient(AssignTestsService.SessionGuid, AssignTestsService.TestToSet, TestFamily.OAE);
                    }
                    else if (AssignTestsService.SelectedNewPatient != null)
                    {
                        MainOffice.Instance.SetPatientAndSessionAndTest(AssignTestsService.SelectedNewPatient, AssignTestsService.SessionGuid,
                                                                        AssignTestsService.TestToSet.EntityId, TestFamily.OAE);
                    }
                    WhisperUtil.ShowWhisper(Resources.SaveBatchTestsPhrase, 2, 1.5);
                };

                // When AskBeforeDoing returns false, the device request is cancelled here as well.
                if (!MainOffice.Instance.AskBeforeDoing(confirmAction, Resources.TransferTestsTitle, msg, args.CancelAction))
                {
                    args.CancelAction();
                }
            }
            else
            {
                // With nothing transferred, a warning carries ContinueAction. When ShowWarning
                // returns false, ContinueAction is called directly instead.
                if (!MainOffice.Instance.ShowWarning(Resources.TransferTestsTitle, Resources.NoTestsFoundPhrase, args.ContinueAction))
                {
                    args.ContinueAction();
                }
            }
        }

        private void OnConfirmationRequest(ClearDeviceConfirmationRequestEventArgs args)
        {
            if (args == null)
            {
                return;
            }
            // A ClearDevice request is named as clearing. Any other request is named as
            // transferring patients.
            var operationName = args.Request == RequestType.ClearDevice ? Resources.ClearDevicePhrase : Resources.TransferPatientsPhrase;
            string msg = string.Format(Resources.AskBeforeEraseTestsPhrase, args.TestCount, operationName);
            MainOffice.Instance.AskBeforeDoing(args.ContinueAction, Resources.AskBeforeEraseTestsTitle, msg, args.CancelAction);
        }

        /// <summary>
        /// Maps the ended request's error code to user feedback. Errors are logged and shown,
        /// timeouts and IO failures become communication warnings, and successful clear or
        /// transfer-patients requests get a short whisper.
        /// </summary>
        private void OnRequestEnded(object sender, RequestEndedEventArgs args)
        {
            switch (args.ErrorCode)
            {
                case ErrorCode.DeviceNotSupported:
                    MessageBoxUtil.ShowError(Resources.DeviceNotSupportedErrorPhrase);
                    break;
                case ErrorCode.RecordVersionNotSupported:
                    // exc is null when the exception is another type. string.Format then writes
                    // the null version as empty text.
                    RecordNotSupportedException exc = args.Exception as RecordNotSupportedException;
                    var errMsg = string.Format(Resources.CortiTestRecordVersionNotSupportedPhrase, exc?.RecordVersion);
                    Logger.Error(errMsg);
                    MessageBoxUtil.ShowError(errMsg);
                    break;
                case ErrorCode.DeviceConnectionTimedOut:
                    MessageBoxUtil.ShowWarning(string.Format(Resources.CommunicationErrorFormat, Resources.OaeDeviceCommunicationWarningMessage));
                    break;
                case ErrorCode.Error:
                    Logger.Error($"Error occurred when request to {args.RequestType}: {args.Exception.Message}");
                    // An IOException is reported with the same communication warning as a timeout.
                    // Any other exception gets the generic device error.
                    if (args.Exception is System.IO.IOException)
                    {
                        MessageBoxUtil.ShowWarning(string.Format(Resources.CommunicationErrorFormat, Resources.OaeDeviceCommunicationWarningMessage));
                    }
                    else
                    {
                        MessageBoxUtil.ShowError(Resources.UnknownDeviceErrorPhrase);
                    }
                    break;
                case ErrorCode.None:
                    Logger.Info($"{args.RequestType} request is completed.");
                    // Only clear-device and transfer-patients completions show a whisper; other
                    // completed requests are only logged.
                    if (ObjectUtil.EqualsOneOf(args.RequestType, RequestType.ClearDevice, RequestType.TransferPatients))
                    {
                        var requestActionName = args.RequestType.Equals(RequestType.TransferPatients) ? Resources.TransferPatients : Resources.ClearDevice;
                        WhisperUtil.ShowWhisper(string.Format(Resources.RequestCompletedPhrase, requestActionName), 2.5d, 2d);
                    }
                    break;
                // Any other error code is logged with its value and shown as a communication
                // warning.
                default:
                    Logger.Error($"Request {args.RequestType} has communication error: {args.ErrorCode}");
                    MessageBoxUtil.ShowWarning(string.Format(Resources.CommunicationErrorFormat, Resources.OaeDeviceCommunicationWarningMessage));
                    break;
            }
        }
    }
}
