/*
 * Builds the list of test results shown for one session and decides which of them is selected.
 * When the session is replaced, or its Tests property changes, UpdateTests clears the list and
 * refills it from collectors for audiometry, tympanometry, OAE and otoscopy, sorted newest first.
 * SetSelectedTest then tries to reselect the test that MainOffice marks as current, and otherwise
 * falls back to a default chosen by test family. The isSessionChange flag is the shared state that
 * holds all this together: it blocks nested rebuilds and silences selection notifications while
 * the code itself moves the selection. Selection changes made by the user in the main view raise
 * SessionTestSelectionChanged, deferred through the dispatcher for OAE screener tests; outside the
 * main view a double-click raises it instead.
 */
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.BrisaLor;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Properties;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Gui.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.Instruments.Audiometers.Norrinix;
using NLog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Telerik.Windows.Diagrams.Core;

namespace ValbeLia.IxtadorSuite.Screens.PatientSelectionScreen
{
    #region using statements

    using System.Collections.ObjectModel;
    using GaldaLin.Domain.Model;
    using IxtadorOAEScreener.ModelEntity;
    using IxtadorOAEScreener.Model;
    using IxtadorOtoscopy.Domain.ModelEntities;
    using IxtadorTympanometry.Domain.ModelEntities;
    using IxtadorTympanometry.Domain.Model;
    using TestType = ValbeLia.GaldaLin.Domain.Model.TestType;
    #endregion

    public class SessionTestListViewModel : ViewModel
    {
        public static String TestListTestSelectionChangedEvent = "TestListTestSelectionChangedEvent"; 

        /// <summary>
        /// The name comes from an expression, so it stays in step with the SelectedTest property.
        /// It is used both to create the backing property and to raise change notifications after
        /// rebuilds and reselection.
        /// </summary>
        public static String SelectedTestPropertyName = TypeUtil.GetPropertyName<SessionTestListViewModel>(x => x.SelectedTest);
        private readonly Property<TestViewModel> selectedTestProperty;

        public static String IsInMainViewPropertyName = TypeUtil.GetPropertyName<SessionTestListViewModel>(x => x.IsInMainView);
        private readonly Property<Boolean> isInMainViewProperty;
        /// <summary>
        /// This single collection instance is cleared and refilled in place, never replaced, so
        /// anything bound to Tests keeps seeing the same object.
        /// </summary>
        private readonly ObservableCollection<TestViewModel> tests;

        /// <summary>
        /// Wraps the current session and routes change notifications for its Tests property to
        /// OnSessionTestsChangedEvent. The handler is registered in the constructor and removed in
        /// Dispose.
        /// </summary>
        private readonly PrincipalHolder<Session> sessionHolder;
        private static readonly Type ClassType = typeof(SessionTestListViewModel);

        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public static readonly RoutedUICommand DoubleClickCommand = GuiUtil.CreateRoutedUICommand(ClassType, "DoubleClickCommand");

        private readonly PropertyFactory<SessionTestListViewModel> propertyFactory;

        /// <summary>
        /// True while UpdateTests or SelectTest is changing the list or selection. The SelectedTest
        /// setter reads it to suppress notifications, and UpdateTests reads it to refuse re-entry.
        /// </summary>
        private bool isSessionChange;

        /// <summary>
        /// Raised for selection changes made by the user. It fires synchronously for most tests,
        /// through the dispatcher for OAE screener tests, and on double-click when the list is
        /// outside the main view.
        /// </summary>
        public event Action SessionTestSelectionChanged;

        /// <summary>
        /// The constructor stores the given session, which may be null, but does not call
        /// UpdateTests itself. The property factory is created before the holder registers its
        /// handler.
        /// </summary>
        public SessionTestListViewModel(Session session = null)
        {
            ListBorderThickness = 1;

            RegisterClassCommandBinding(ClassType, DoubleClickCommand, DoubleClickCommandExecuted);

            tests = new ObservableCollection<TestViewModel>();

            propertyFactory = new PropertyFactory<SessionTestListViewModel>(OnPropertyChangedEvent);
            propertyFactory.CreateProperty(SelectedTestPropertyName, out selectedTestProperty);
            propertyFactory.CreateProperty(IsInMainViewPropertyName, out isInMainViewProperty);

            sessionHolder = new PrincipalHolder<Session>(session);
            sessionHolder.Add(x => x.Tests, OnSessionTestsChangedEvent);
        }

        public TestViewModel SelectedTest
        {
            get { return selectedTestProperty.Value; }
            set
            {
                // Cache the previous selection.
                TestViewModel previous = selectedTestProperty.Value;

                // Set the new selection.
                selectedTestProperty.Value = value;

                // Notify clients of a user-driven selection change only while the list is shown in the main view,
                // so the main view can update accordingly.
                if (IsInMainView && !isSessionChange && !Equals(previous, value))
                {
                    // A null value skips this branch and falls through to the synchronous
                    // notification below.
                    if (value != null && value.Test is OAEScreenerTest)
                    {
                        //we ned to handle the OAE cause load OAE from DB takes time
                        AsynchNotifyTestSelected();
                    }
                    else if (SessionTestSelectionChanged != null)
                    {
                        SessionTestSelectionChanged();
                    }
                }
            }
        }

        public Session Session
        {
            // Assigning a different session rebuilds the list and reselects. Assigning the same
            // session again only stores it and changes nothing else.
            get { return sessionHolder.Principal; }
            set
            {
                Session old = sessionHolder.Principal;

                sessionHolder.Principal = value;

                if (!Equals(old, value))
                {
                    UpdateTests();
                    // When no rebuild was already in progress, UpdateTests has reset
                    // isSessionChange by this point. This second selection pass therefore goes
                    // through the SelectedTest setter with notifications enabled, although an
                    // unchanged value raises nothing.
                    SetSelectedTest();
                    RaisePropertyChangedEvent(SelectedTestPropertyName);
                }
            }
        }

        public ObservableCollection<TestViewModel> Tests
        {
            get { return tests; }
        }

        public Boolean IsInMainView
        {
            get { return isInMainViewProperty.Value; }
            set { isInMainViewProperty.Value = value; }
        }

        public Int32 ListBorderThickness { get; set; }
        public Color ListBorderBrush { get; set; }

        /// <summary>
        /// When true, SetSelectedTestByFamily leaves MainOffice's current test alone; the matching
        /// paths in SetSelectedTest do not check it.
        /// </summary>
        public Boolean IsFromPatientSelection { get; set; }

        /// <summary>
        /// Runs the same rebuild, reselect and notify sequence as the Session setter, triggered by
        /// the held session's Tests property.
        /// </summary>
        private void OnSessionTestsChangedEvent(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            UpdateTests();
            SetSelectedTest();
            RaisePropertyChangedEvent(SelectedTestPropertyName);
        }

        private void UpdateTests()
        {
            if (isSessionChange)
            {
                return;
            }

            
            // The flag is set before the list is cleared. As a result, no SelectedTest assignment
            // made during the rebuild raises SessionTestSelectionChanged, including the one in
            // SetSelectedTest below, and a nested call returns at once.
            isSessionChange = true;

            tests.Clear();

            List<TestViewModel> testsList = new List<TestViewModel>();

            var session = sessionHolder.Principal;
            // With no session the list stays empty and the flag is reset. Nothing is selected or
            // raised here.
            if (session == null)
            {
                isSessionChange = false;
                return;
            }

            // OrderByDescending is a stable sort, so tests with equal creation dates keep the
            // order in which they are collected: audiometry, tympanometry, OAE, otoscopy.
            testsList.AddRange(GetAudiometryTests(session));
            testsList.AddRange(GetTympanometryTests(session));
            testsList.AddRange(GetOaeTests(session));
            testsList.AddRange(GetOtoscopyTests(session));

            // order list base on date of creation.
            var orderedTests = testsList.OrderByDescending(model => model.Test.CreationDate);

            tests.AddRange(orderedTests);

            // The selection is chosen while the flag is still set, so it is quiet; the
            // notification is raised separately once the flag is cleared.
            SetSelectedTest();
            
            isSessionChange = false;
            RaisePropertyChangedEvent(SelectedTestPropertyName);
        }

        /// <summary>
        /// Selects the list entry for a given test without raising SessionTestSelectionChanged. OAE
        /// screener tests are matched by kind, because the list holds one representative per OAE
        /// group; all other tests are matched by EntityId. A null test clears the selection.
        /// </summary>
        public void SelectTest(Test test)
        {
            if (SelectedTest != null && Equals(SelectedTest.Test, test))
            {
                return;
            }

            isSessionChange = true;

            SelectedTest = test == null ? null : (test is OAEScreenerTest ? tests.FirstOrDefault(x => x.Test.IsSameKind(test))
                                                                            : tests.FirstOrDefault(x => x.Test.EntityId == test.EntityId));

            // If nothing matched, a tympanometry test maps to the list's entry of the same kind.
            // For example, a MultiHzStandardTympanometry selects the MultiHzTympanometry entry.
            // The blocks are independent ifs, so a test that matches several of them ends with the
            // last assignment.
            if (test != null && SelectedTest == null)
            {
                if (Equals(MainOffice.Instance.CurrentTestFamily, TestFamily.WideBand) && test is DiagnosticTympanometry)
                {
                    SelectedTest = tests.FirstOrDefault(x => x.Test is WideBandTympanometry);
                }
                if (test is WideBandTympanometry)
                {
                    SelectedTest = tests.FirstOrDefault(x => x.Test is WideBandTympanometry);
                }
                if (test is MultiHzTympanometry || test is MultiHzStandardTympanometry)
                {
                    SelectedTest = tests.FirstOrDefault(x => x.Test is MultiHzTympanometry);
                }
                if (test is ReflexTympanometry)
                {
                    SelectedTest = tests.FirstOrDefault(x => x.Test is ReflexTympanometry);
                }
            }

            isSessionChange = false;
        }

        /// <summary>
        /// Lists at most one SoundAudiometry (the first found) and every speech test. When no
        /// speech tests exist, it lists at most one of QuickSin, ACT or Bkb in that priority, so a
        /// session holding both QuickSin and Bkb shows only QuickSin. It then adds every
        /// classification that has an AmtasScreening.
        /// </summary>
        private static List<TestViewModel> GetAudiometryTests(Session session)
        {
            List<TestViewModel> audTests = new List<TestViewModel>();
            try
            {
                Audiometry t = session.FindTests<SoundAudiometry>().FirstOrDefault();
                if (t != null) audTests.Add(new TestViewModel(t));

                List<Speech> speech = session.FindTests<Speech>();
                if ((speech != null) && (speech.Any()))
                    speech.ForEach(speechItem => audTests.Add(new TestViewModel(speechItem)));
                else if (!audTests.Any(x =>
                                       Equals(x.Test.TestDescription, Resources.SpeechPhrase)))
                {
                    BkbTest bkbTest = session.FindTests<BkbTest>().FirstOrDefault();
                    QuickSinTest quickSinTest = session.FindTests<QuickSinTest>().FirstOrDefault();
                    AcousticContrastThresholdTest actTest = session.FindTests<AcousticContrastThresholdTest>().FirstOrDefault();
                    if (quickSinTest != null) audTests.Add(new TestViewModel(quickSinTest));
                    else if (actTest != null) audTests.Add(new TestViewModel(actTest));
                    else if (bkbTest != null) audTests.Add(new TestViewModel(bkbTest));
                }

                var audClass = session.FindTests<AudiometryClassification>(x => x.AmtasScreening != null);
                if (audClass != null && audClass.Any())
                    audClass.ForEach(audiometryClassification => audTests.Add(new TestViewModel(audiometryClassification)));
            }
            catch (Exception ex)
            {
                // Entries added before the exception are kept and returned, so the list can be
                // partial.
                Logger.Warn(ex);
            }

            return audTests;
        }

        /// <summary>
        /// Orders ascending and then reverses, giving newest first. For each OAE group, the first
        /// matching test in that order is listed, so three screenings that form two groups produce
        /// two entries, each the newest of its group.
        /// </summary>
        private static List<TestViewModel> GetOaeTests(Session session)
        {
            List<TestViewModel> oaeTests = new List<TestViewModel>();
            try
            {
                // Sorted newest to oldest
                List<OAEScreenerTest> tests = session.FindTests<OAEScreenerTest>().OrderBy(x => x.CreationDate).Reverse().ToList();

                // group oae screenings
                var testGroups = OaeTestGroup.GetTestGroups(tests, true);
                foreach (OaeTestGroup group in testGroups)
                {
                    OAEScreenerTest t = tests.FirstOrDefault(x => x.IsSameGroup(group, true));
                    if (t != null) oaeTests.Add(new TestViewModel(t));
                }
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }

            return oaeTests;
        }

        private static List<TestViewModel> GetOtoscopyTests(Session session)
        {
            List<TestViewModel> otoTests = new List<TestViewModel>();
            try
            {
                // Only the first otoscopy result found is listed.
                Otoscopy t = session.FindTests<Otoscopy>().FirstOrDefault();
                if (t != null) otoTests.Add(new TestViewModel(t));
            }
            catch (Exception ex)
            {
                Logger.Warn(ex);
            }

            return otoTests;
        }

        private static List<TestViewModel> GetTympanometryTests(Session session)
        {
            List<TestViewModel> tympTests = new List<TestViewModel>();
            try
            {
                // For each diagnostic probe tone, the tympanometry kinds are added before the
                // reflex kinds. Wideband, multi-frequency and perforated ETF results follow as
                // single entries, without any probe tone filter.
                foreach (ProbeTone probeTone in ProbeTone.DiagnosticTympProbeTones)
                {
                    tympTests.AddRange(AddTympanometryTests(session, probeTone));
                    tympTests.AddRange(AddReflexTests(session, probeTone));
                }

                //wideband tympanometry
                WideBandTympanometry wideBtTest = session.FindTest<WideBandTympanometry>();
                if (wideBtTest != null) tympTests.Add(new TestViewModel(wideBtTest));

                //multifrequency tympanometry
                MultiHzTympanometry multiHzTest = session.FindTest<MultiHzTympanometry>();
                if (multiHzTest != null) tympTests.Add(new TestViewModel(multiHzTest));

                //Etf type multi Hz
                EtfPerforatedTympanometry TestMultiHzEtfPerf = session.FindTest<EtfPerforatedTympanometry>();
                if (TestMultiHzEtfPerf != null) tympTests.Add(new TestViewModel(TestMultiHzEtfPerf));
            }
            catch (Exception ex)
            {
                // An exception ends the remaining probe tones and kinds; entries already collected
                // are still returned.
                Logger.Warn(ex);
            }

            return tympTests;
        }

        /// <summary>
        /// Adds at most one each of diagnostic, screening, ETF intact and ETF patulous tympanometry
        /// for this probe tone, in that order.
        /// </summary>
        private static IEnumerable<TestViewModel> AddTympanometryTests(Session session, ProbeTone probeTone)
        {
            List<TestViewModel> tympTests = new List<TestViewModel>();
            Test test = session.FindTest<DiagnosticTympanometry>(x => Equals(x.ProbeTone, probeTone));
            if (test != null) tympTests.Add(new TestViewModel(test));
            test = session.FindTest<ScreeningTympanometry>(x => Equals(x.ProbeTone, probeTone));
            if (test != null) tympTests.Add(new TestViewModel(test));
            test = session.FindTest<EtfIntactTympanometry>(x => Equals(x.ProbeTone, probeTone));
            if (test != null) tympTests.Add(new TestViewModel(test));
            test = session.FindTest<EtfPatulousTympanometry>(x => Equals(x.ProbeTone, probeTone));
            if (test != null) tympTests.Add(new TestViewModel(test));
            return tympTests;
        }

        private static IEnumerable<TestViewModel> AddReflexTests(Session session, ProbeTone probeTone)
        {
            List<TestViewModel> tympTests = new List<TestViewModel>();
            // The exact type check excludes ReflexGrowthTympanometry from the threshold list even
            // though the query asks for ReflexThresholdTympanometry; growth results are collected
            // separately below.
            List<ReflexThresholdTympanometry> reflexTests = session.FindTests<ReflexThresholdTympanometry>(
                    x => x.GetType() != typeof(ReflexGrowthTympanometry) && Equals(x.ProbeTone, probeTone));

            // This is a bit nasty.  Because of the way the CSTM stuff was architected, it was easier for us to allow the Ref V8 code to store its ReflexTympanometry
            // results in a ReflexThresholdTympanometry result that represents it.  Because of this, we need a way to be able to identify these Ref V8
            // results and put them in the right location of the UI.  For now, we will use this devious method.  Once we're beyond CSTM, we can probably
            // replace this with a better method.
            reflexTests.Sort(ReflexThresholdTympanometry.EntityIdComparer);
            // After sorting with the type's EntityId comparer, only the first result is listed.
            // The same rule gives at most one decay, growth and ARLT entry per probe tone.
            Test test = reflexTests.FirstOrDefault();

            // Threshold results that originate from TympStar Pro or IXTADOR 39 are not listed as
            // reflex threshold entries.
            if (test != null && !(((Tympanometry)test).OriginatingDevice.EqualsOneOf(TympanometerTypes.TympStarPro, TympanometerTypes.Norrinix)))
            {
                tympTests.Add(new TestViewModel(test));
            }

            List<DecayTympanometry> decayTests = session.FindTests<DecayTympanometry>(x => Equals(x.ProbeTone, probeTone));
            decayTests.Sort(DecayTympanometry.EntityIdComparer);
            test = decayTests.FirstOrDefault();
            if (test != null) tympTests.Add(new TestViewModel(test));

            List<ReflexGrowthTympanometry> growthTests = session.FindTests<ReflexGrowthTympanometry>(x => Equals(x.ProbeTone, probeTone));
            growthTests.Sort(ReflexGrowthTympanometry.EntityIdComparer);
            test = growthTests.FirstOrDefault();
            if (test != null) tympTests.Add(new TestViewModel(test));

            List<ArltTympanometry> arltTests = session.FindTests<ArltTympanometry>(x => Equals(x.ProbeTone, probeTone));
            arltTests.Sort(ArltTympanometry.EntityIdComparer);
            test = arltTests.FirstOrDefault();
            if (test != null) tympTests.Add(new TestViewModel(test));

            return tympTests;
        }

        /// <summary> Method to set the initial selected test.  </summary>
        private void SetSelectedTest()
        {
            // Tries to keep the test MainOffice marks as current, matching by kind and, for
            // several kinds, by EntityId. It falls back to the family default when the list is not
            // in the main view, when there is no current test, or when no entry matches.
            Test currentSelected = MainOffice.Instance.CurrentSelectedTest;

            if (!IsInMainView || currentSelected == null)
            {
                SetSelectedTestByFamily();
                return;
            }

            // The cast inside findAudiometry is evaluated only in the Audiometry branch below,
            // where currentSelected is known to be Audiometry.
            Func<Audiometry, Boolean> findAudiometry = (test => test != null && Equals(test.TestType, ((Audiometry)currentSelected).TestType));
            Func<Audiometry, Boolean> findSpeech =
                (test => test != null &&
                         test.TestType.EqualsOneOf(TestType.Speech, TestType.QuickSin, TestType.Bkb, TestType.ACT));

            // The first matching branch wins, so a test of several of these types is handled by
            // the earliest one.
            if (currentSelected is ReflexTympanometry)
            {
                SelectedTest = FirstOrDefaultReflexTympanometry(currentSelected);
            }
            else if (currentSelected is EtfIntactTympanometry)
            {
                SelectedTest = FirstOrDefaultEtfTympanometry(currentSelected);
            }
            else if (currentSelected is EtfPerforatedTympanometry)
            {
                SelectedTest = FirstOrDefaultEtfTympanometry(currentSelected);
            }
            else if (currentSelected is EtfPatulousTympanometry)
            {
                SelectedTest = FirstOrDefaultEtfTympanometry(currentSelected);
            }
            else if (currentSelected is WideBandTympanometry)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is WideBandTympanometry);
            }
            else if (currentSelected is MultiHzTympanometry || currentSelected is MultiHzStandardTympanometry)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is MultiHzTympanometry);
            }
            else if (currentSelected is DiagnosticTympanometry)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is DiagnosticTympanometry && t.Test.EntityId == currentSelected.EntityId);
            }
            else if (currentSelected is ScreeningTympanometry)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is ScreeningTympanometry && t.Test.EntityId == currentSelected.EntityId);
            }
            else if (currentSelected is IOAEScreenerTest)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is OAEScreenerTest && t.Test.EntityId == currentSelected.EntityId);
            }
            else if (currentSelected is Speech || currentSelected is QuickSinTest || currentSelected is BkbTest || currentSelected is AcousticContrastThresholdTest)
            {
                // Any speech-like current test selects the first speech-like entry in the list,
                // which is not necessarily the same kind. For example, a current QuickSin selects
                // a newer Speech entry if that comes first.
                SelectedTest = tests.FirstOrDefault(t => findSpeech(t.Test as Audiometry));
            }
            else if (currentSelected is Audiometry)
            {
                SelectedTest = tests.FirstOrDefault(t => findAudiometry(t.Test as Audiometry));
            }
            else if (currentSelected is Otoscopy)
            {
                SelectedTest = tests.FirstOrDefault(t => t.Test is Otoscopy);
            }
            else
            {
                SelectedTest = tests.FirstOrDefault();
            }
            // With an empty list, MainOffice is told there is no current test. Otherwise the
            // family default is chosen using the previous current test.
            if (SelectedTest == null)
            {
                if (!tests.Any())
                {
                    //this sets up instrument things like CalToneAttenuation when we switch families and invalidate the current test selection
                    MainOffice.Instance.SetCurrentTest(SelectedTest?.Test);
                }
                else
                {
                    SetSelectedTestByFamily(currentSelected);
                }
            }
            else
            {
                //this sets up instrument things like CalToneAttenuation when we switch families and validate the current test selection
                MainOffice.Instance.SetCurrentTest(SelectedTest?.Test);
            }
        }

        /// <summary>
        /// Prefers an entry of the exact same type and EntityId, then any entry of that exact type.
        /// </summary>
        private TestViewModel FirstOrDefaultEtfTympanometry(Test currentSelected)
        {
            return tests.FirstOrDefault(t => t.Test.GetType() == currentSelected.GetType() && t.Test.EntityId == currentSelected.EntityId) ??
                   tests.FirstOrDefault(t => t.Test.GetType() == currentSelected.GetType());
        }

        /// <summary>
        /// Tries the same EntityId first, then the same exact reflex type. After that it falls back
        /// to growth, then decay, then ARLT.
        /// </summary>
        private TestViewModel FirstOrDefaultReflexTympanometry(Test currentSelected)
        {
            TestViewModel reflexTymp;
            reflexTymp = tests.FirstOrDefault(
                    t => t.Test is ReflexTympanometry
                    && t.Test.EntityId == currentSelected.EntityId);
            if (reflexTymp != null)
            {
                return reflexTymp;
            }
            reflexTymp = tests.FirstOrDefault(
                    t => t.Test is ReflexTympanometry
                    && t.Test.GetType() == currentSelected.GetType());
            if (reflexTymp != null)
            {
                return reflexTymp;
            }
            return tests.FirstOrDefault(t => t.Test is ReflexGrowthTympanometry) ??
                   tests.FirstOrDefault(t => t.Test is DecayTympanometry) ??
                   tests.FirstOrDefault(t => t.Test is ArltTympanometry);
        }

        /// <summary>
        /// The family comes from the given test, which may be null, together with the session.
        /// Within each family a fixed priority picks the entry; for audiometry that is pure-tone,
        /// then speech, then classification.
        /// </summary>
        private void SetSelectedTestByFamily(Test currentTest = null)
        {
            //Set Default Selection for the specified or preferred test family
            TestFamily defaultFamily = TestUtil.IdentifySpecifiedOrPreferredTestFamily(currentTest, sessionHolder.Principal);
            if (Equals(defaultFamily, TestFamily.Audiometry))
            {
                var result = tests.FirstOrDefault(t => t.Test is Audiometry && !(t.Test is Speech) && !(t.Test is AudiometryClassification)) ??
                            tests.FirstOrDefault(t => t.Test is Speech) ??
                            tests.FirstOrDefault(t => t.Test is AudiometryClassification);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.Tympanometry))
            {
                // A IXTADOR 39 result is preferred over all other tympanometry kinds.
                var result = tests.FirstOrDefault(t => Equals(t.Test.InstrumentDescription, Brinodor9AutoTymp.DeviceDescription)) ??
                        tests.FirstOrDefault(t => t.Test is DiagnosticTympanometry) ??
                        tests.FirstOrDefault(t => t.Test is ScreeningTympanometry) ??
                        tests.FirstOrDefault(t => t.Test is EtfIntactTympanometry) ??
                        tests.FirstOrDefault(t => t.Test is EtfPerforatedTympanometry) ??
                        tests.FirstOrDefault(t => t.Test is EtfPatulousTympanometry) ??
                        tests.FirstOrDefault(t => t.Test is ReflexTympanometry);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.WideBand))
            {
                var result = tests.FirstOrDefault(t => t.Test is WideBandTympanometry);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.MultiHz))
            {
                var result = tests.FirstOrDefault(t => t.Test is MultiHzTympanometry);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.Reflex))
            {
                var result = tests.FirstOrDefault(t => t.Test is ReflexGrowthTympanometry) ??
                    tests.FirstOrDefault(t => t.Test is DecayTympanometry) ??
                    tests.FirstOrDefault(t => t.Test is ArltTympanometry);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.OAE))
            {
                var result = tests.FirstOrDefault(t => t.Test is OAEScreenerTest);
                SelectedTest = result;
            }
            else if (Equals(defaultFamily, TestFamily.Otoscopy))
            {
                var result = tests.FirstOrDefault(t => t.Test is Otoscopy);
                SelectedTest = result;
            }
            else
            {
                // For an unrecognised family the first entry is chosen, which is the newest test.
                SelectedTest = tests.FirstOrDefault();
            }
            // The selection, or null when nothing was found, is pushed to MainOffice unless the
            // list is used from patient selection.
            if (!IsFromPatientSelection)
            {
                MainOffice.Instance.SetCurrentTest(SelectedTest?.Test);
            }
        }

        /// <summary>
        /// A double-click notifies only outside the main view; inside it, the SelectedTest setter
        /// raises the notification.
        /// </summary>
        private void DoubleClickCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!IsInMainView && SessionTestSelectionChanged != null)
            {
                SessionTestSelectionChanged();
            }
        }

        /// <summary>
        /// Queues two work items on the dispatcher, the whisper first and then the event, so the
        /// handlers run after the setter has returned. If Dispatcher is null, neither is queued.
        /// </summary>
        private void AsynchNotifyTestSelected()
        {
            //Whisper is UI specific work
            Application.Current.Dispatcher?.BeginInvoke(new Action(() => { WhisperUtil.ShowWhisper(Resources.LoadTestPhrase, 1d, 0.5); }));
            if (SessionTestSelectionChanged != null)
            {
                Application.Current.Dispatcher?.BeginInvoke(new Action(SessionTestSelectionChanged));
            }
        }

        /// <summary>
        /// The Tests handler is removed before the holder is disposed, so later session changes no
        /// longer reach this instance.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            propertyFactory.Dispose();
            sessionHolder.Remove(x => x.Tests, OnSessionTestsChangedEvent);
            sessionHolder.Dispose();
            tests.Clear();
        }
    }
}
