/*
 * Each test fills the per-test SuiteSession with tests built by the helpers at the end, opens it
 * for a new patient through the MainOffice singleton, then builds a tab view model and checks
 * which of those tests the tab picked up. Since the office is shared by every test, Dispose clears
 * its patient so a later test starts with no session, and restores the instrument choices that the
 * NoInstruments field switched off. Some tabs are built before a session is opened, or kept while
 * another patient is opened, to check that they follow the office's session changes. Tympanogram,
 * MultiHz and Line give every tympanometry test one line peaking at a chosen pressure, so ears and
 * saved tympanograms can be told apart by that pressure.
 */
using System;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Audiometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.MultiHz;
using ValbeLia.IxtadorSuite.Screens.MainScreen.OAE;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.OAE;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;
using ConductionType = ValbeLia.GaldaLin.Domain.Model.ConductionType;
using MeasurementType = ValbeLia.GaldaLin.GaldaLin.Domain.Model.MeasurementType;

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// The main screen's tabs, each built over a session the test opens in the office: every tab
    /// shows that session's tests of its kind.
    /// </summary>
    public class ScreenTests : IDisposable
    {
        /// <summary>
        /// xunit builds a new instance for each test, so the instruments are switched off before
        /// any tab of that test is built.
        /// </summary>
        private readonly NoInstruments noInstruments = new NoInstruments();
        /// <summary>
        /// The session Open fills; each test starts with an empty one of its own.
        /// </summary>
        private readonly SuiteSession session = new SuiteSession();

        public void Dispose()
        {
            // Closing the patient without a prompt leaves the singleton office with no session,
            // which TheWideBandTabIsBuiltWithNoSessionOpen relies on; the instrument choices are
            // restored only after this.
            MainOffice.Instance.SetPatientAndSessionAndTest(null, Guid.Empty, askIfUnsavedWork: false);
            noInstruments.Dispose();
        }

        /// <summary>
        /// Opens a new patient with the session made by the test.
        /// </summary>
        private void Open(params Test[] tests)
        {
            foreach (var test in tests)
            {
                session.Add(test, true);
            }

            var patient = ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics { Identifier = ShortText.CreateShortText("S1") });
            patient.Add(session);
            // The office is handed the patient and the id of the session just added to it; tabs
            // built after this read that session.
            MainOffice.Instance.SetPatientAndSessionAndTest(patient, session.EntityId, askIfUnsavedWork: false);
        }

        [Fact]
        public void TheTympanometryTabShowsTheSessionsTympanogramsOfBothEars()
        {
            var right = Tympanogram(Ear.Right, -50);
            var left = Tympanogram(Ear.Left, -150);
            Open(right, left);

            var tab = new TympanometryViewModel();

            // The tab starts on its diagnostic tympanogram: the current test is the diagnostic
            // data object itself.
            Assert.Same(tab.DiagnosticData, tab.CurrentTest);
            // Either ear's tympanogram may be the one the diagnostic data holds, so both are
            // accepted.
            Assert.Contains(tab.DiagnosticData.Test, new[] { right, left });
            var diagnostic = tab.DiagnosticTympanogramViewModel;
            // Ordering by Ear == Left puts the right ear first (false sorts before true), so the
            // peaks read -50 then -150 whichever of the primary and secondary view models holds
            // which ear.
            Assert.Equal(new[] { -50, -150 }, new[] { diagnostic.PrimaryEarViewModel, diagnostic.SecondaryEarViewModel }
                .OrderBy(ear => ear.Ear == Ear.Left).Select(ear => ear.EarDetailViewModel.Lines.First().PeakPressure.Value));
        }

        [Fact]
        public void TheCombinedTympanogramRefusesEarsTakenWithOtherSettingsOnATympStar()
        {
            var right = Tympanogram(Ear.Right, -50);
            var left = Tympanogram(Ear.Left, -150);
            left.AdmittanceStatus = AdmittanceStatus.B;
            Open(right, left);
            var combined = new TympanometryViewModel().DiagnosticTympanogramViewModel.CombinedTympViewModel;

            // Both ears come from a TympStar Pro, and the combined view accepts them although the
            // left ear's admittance status is B and the right's Y.
            Assert.True(combined.IsTympDataCanBeDispalyedInCombinedView());
            // Only the right ear's device changes, after the view model is built, and the same
            // check now refuses, so it reads the tests as they are when it is called.
            right.OriginatingDevice = TympanometerTypes.TympStar;
            Assert.False(combined.IsTympDataCanBeDispalyedInCombinedView());
        }

        [Fact]
        public void TheReflexTabShowsTheSessionsReflexesAtTheProbeTone()
        {
            // Both at 226 Hz; no growth test is added, so the growth slot stays without a test.
            var threshold = new ReflexThresholdTympanometry { Ear = Ear.Right, ProbeTone = ProbeTone.Hz226 };
            var decay = new DecayTympanometry { Ear = Ear.Left, ProbeTone = ProbeTone.Hz226 };
            Open(threshold, decay);

            var tab = new ReflexViewModel(null);

            Assert.Same(threshold, tab.ThresholdData.Test);
            Assert.Same(decay, tab.DecayData.Test);
            Assert.Null(tab.GrowthData.Test);
        }

        [Fact]
        public void TheWideBandTabShowsTheSessionsWideBandTest()
        {
            var wideBand = new WideBandTympanometry { Ear = Ear.Right };
            Open(wideBand);

            var tab = new MainWideBandTympanometryViewModel();

            Assert.Same(wideBand, tab.WideBandData.Test);
            // The tab builds three primary user view models for a single right-ear test.
            Assert.Equal(3, tab.PrimaryUserViewModels.Length);
        }

        [Fact]
        public void TheMultiHzTabShowsTheSessionsStandardTympanogramAndItsSavedOnes()
        {
            // Standard and saved tympanograms share every setting and differ only in their line's
            // peak pressure, -50 against -100.
            var standard = new MultiHzStandardTympanometry { Ear = Ear.Right, MultiHzProbeTone = MultiHzProbeTone.Hz226, AdmittanceStatus = AdmittanceStatus.Y, BaselineStatus = OnOff.On, OriginatingDevice = TympanometerTypes.TympStarPro };
            var saved = new MultiHzStandardTympanometry { Ear = Ear.Right, MultiHzProbeTone = MultiHzProbeTone.Hz226, AdmittanceStatus = AdmittanceStatus.Y, BaselineStatus = OnOff.On, OriginatingDevice = TympanometerTypes.TympStarPro };
            standard.Add(Line(-50));
            saved.Add(Line(-100));
            var multiHz = new MultiHzTympanometry
            {
                Ear = Ear.Right,
                StandardTympanometry = standard,
                SavedTympanometries = new System.Collections.ObjectModel.ObservableCollection<MultiHzStandardTympanometry> { saved }
            };
            Open(multiHz);

            var tab = new MainMultiHzViewModel(null);

            Assert.Same(standard, tab.StandardData.Test);
            Assert.Same(saved, tab.SavedTymp1Data.Test);
            // The one saved tympanogram fills the first saved slot; with no second one the second
            // slot returns null.
            Assert.Same(saved, tab.SavedTymp1ViewModel.GetSavedTympanometry(Ear.Right));
            Assert.Null(tab.SavedTymp2ViewModel.GetSavedTympanometry(Ear.Right));
        }

        [Fact]
        public void TheMultiHzTabKeepsNoTympanogramOfTheSessionOpenedBefore()
        {
            // One saved tympanogram, so the first saved slot is filled before the other sessions
            // are opened.
            Open(MultiHz(savedCount: 1));
            var tab = new MainMultiHzViewModel(null);
            Assert.NotNull(tab.SavedTymp1Data.Test);

            // A session with fewer saved tympanograms, then one with no MultiHz test at all.
            OpenOther(MultiHz(savedCount: 0));
            // The tab built for the earlier session empties this slot rather than keeping that
            // session's saved tympanogram.
            Assert.Null(tab.SavedTymp1Data.Test);
            OpenOther(Tympanogram(Ear.Right, -50));
            // With no MultiHz test in the session the standard slot is emptied too.
            Assert.Null(tab.StandardData.Test);
        }

        [Fact]
        public void TheAudiometryTabShowsTheSessionsAudiogram()
        {
            var audiogram = new SoundAudiometry(TestType.PureToneLowFrequency) { Ear = Ear.Right, TransmissionMedium = ConductionType.Air, Assist = Assist.Unaided, Purpose = MeasurementType.HearingLevel };
            Open(audiogram);

            var tab = new AudiometryViewModel(ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance);

            Assert.Same(tab.AudiogramData, tab.CurrentTest);
            Assert.Same(audiogram, tab.AudiogramData.Test);
        }

        /// <summary>
        /// The OAE tab itself (OaeViewModel) watches the Corti screener, whose serial ports are looked
        /// up through WMI, which Mono lacks: its DP tab is filled as it fills it.
        /// </summary>
        [Fact]
        public void TheOaeTabListsTheSessionsTestsOfItsKindPerEar()
        {
            // Two DP tests of the right ear a day apart and a later TE test: the DP tab lists only
            // DP tests, newest first.
            var older = new DpTest { Ear = Ear.Right, CreationDate = new DateTime(2024, 1, 1) };
            var newer = new DpTest { Ear = Ear.Right, CreationDate = new DateTime(2024, 1, 2) };
            var transient = new TeTest { Ear = Ear.Right, CreationDate = new DateTime(2024, 1, 3) };
            Open(older, newer, transient);

            var tab = new OaeTabItemViewModel<DpTestViewModel>(ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance);
            tab.SetSelectedTest(newer, true);

            // The newer DP test comes first and the TE test is left out, though it is the newest
            // of the three.
            Assert.Equal(new[] { newer, older }, tab.RightEarTests.Select(t => t.OaeScreenerTest));
            Assert.Empty(tab.LeftEarTests);
            Assert.Same(newer, tab.SelectedTestViewModel.OaeScreenerTest);

            // The patient closed: the OAE screen gives the tab no test, as it does for no session.
            MainOffice.Instance.SetPatientAndSessionAndTest(null, Guid.Empty, askIfUnsavedWork: false);
            // Selecting no test still raises the change; the tab then keeps an empty view model,
            // not null, whose date is the default DateTime.
            Assert.PropertyChanged(tab, nameof(tab.SelectedTestViewModel), () => tab.SetSelectedTest(null, true));
            Assert.Empty(tab.RightEarTests);
            Assert.Equal(default(DateTime), tab.SelectedTestViewModel.TestDate);
        }

        [Fact]
        public void TheAudiometryTabBuiltAtStartShowsTheSessionOpenedAfter()
        {
            // Built before Open, as the main screen builds it at start.
            var tab = new AudiometryViewModel(ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance);
            var raised = 0;
            // Counts only session notifications, so other property changes of the office do not
            // change the count.
            MainOffice.Instance.PropertyChanged += (sender, e) => raised += e.PropertyName == MainOffice.SessionPropertyName ? 1 : 0;
            var audiogram = new SoundAudiometry(TestType.PureToneLowFrequency) { Ear = Ear.Right, TransmissionMedium = ConductionType.Air, Assist = Assist.Unaided, Purpose = MeasurementType.HearingLevel };
            Open(audiogram);

            // Opening a patient raises exactly one session change, and the tab built earlier now
            // shows the new audiogram.
            Assert.Equal(1, raised);
            Assert.Same(audiogram, tab.AudiogramData.Test);
        }

        [Fact]
        public void TheScreeningTabShowsNoLevelForAClassificationWithoutAScreeningOpenedAfterOneWithIt()
        {
            var tab = new AudiometryViewModel(ValbeLia.IxtadorSuite.IxtadorSuiteApplication.Domain.ModelEntities.Configuration.Instance);
            // A classification screened at level 25 with pass criterion 2 fills the screening view
            // model.
            Open(new AudiometryClassification { AmtasScreening = new AmtasScreening { ScreeningLevel = 25, PassCriterion = 2 } });
            // This same screening view model object is read again after the second patient is
            // opened.
            var screening = tab.ScreeningViewModel.ScreeningTestViewModel;
            Assert.Equal((25, 2), (screening.ScreeningIntensity, screening.PassCriterion));

            var withoutScreening = new SuiteSession();
            withoutScreening.Add(new AudiometryClassification(), true);
            var patient = ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics { Identifier = ShortText.CreateShortText("A2") });
            patient.Add(withoutScreening);
            // The second patient's session holds a classification with no AmtasScreening.
            MainOffice.Instance.SetPatientAndSessionAndTest(patient, withoutScreening.EntityId, askIfUnsavedWork: false);

            Assert.Same(tab.ScreeningData, tab.CurrentTest);
            // The same view model is reset to 0 and 0 instead of keeping 25 and 2 from the earlier
            // session.
            Assert.Equal((0, 0), (screening.ScreeningIntensity, screening.PassCriterion));
        }

        /// <summary>
        /// The main screen builds this tab as the program starts, before any session is open.
        /// </summary>
        [Fact]
        public void TheWideBandTabIsBuiltWithNoSessionOpen()
        {
            // No session is open, as after Dispose of any earlier test.
            Assert.Null(MainOffice.Instance.Session);

            var tab = new MainWideBandTympanometryViewModel();

            // Building with no session does not throw and leaves no primary WBT view model.
            Assert.Null(tab.PrimaryWbtViewModel);
        }

        [Fact]
        public void AWideBandAbsorbanceEarNoLongerFollowsItsLayoutOnceDisposed()
        {
            var configuration = new WideBandGraphConfiguration(WideBandSubTestType.Absorbance) { Layout = Ear.Right };
            var absorbance = new WideBandAbsorbanceEarViewModel(configuration, new DataProvider());

            // Once disposed, a layout change from Right to Left leaves the view model's ear at
            // Right.
            absorbance.Dispose();
            configuration.Layout = Ear.Left;

            Assert.Equal(Ear.Right, absorbance.Ear);
        }

        /// <summary>
        /// Opens another patient with a session of its own holding the test.
        /// </summary>
        private static void OpenOther(Test test)
        {
            // Identifier S2 keeps this patient apart from the S1 patient Open makes.
            var other = new SuiteSession();
            other.Add(test, true);
            var patient = ValbeLia.IxtadorCore.Domain.PatientUtil.CreatePatient(new PatientDemographics { Identifier = ShortText.CreateShortText("S2") });
            patient.Add(other);
            MainOffice.Instance.SetPatientAndSessionAndTest(patient, other.EntityId, askIfUnsavedWork: false);
        }

        /// <summary>
        /// A right-ear MultiHz test whose standard tympanogram peaks at -50 and which holds
        /// savedCount saved ones peaking at -100; zero gives an empty collection.
        /// </summary>
        private static MultiHzTympanometry MultiHz(int savedCount)
        {
            // Each call makes a new tympanogram with a line of its own, so saved entries are
            // distinct objects.
            MultiHzStandardTympanometry Standard(int peakPressure)
            {
                var standard = new MultiHzStandardTympanometry { Ear = Ear.Right, MultiHzProbeTone = MultiHzProbeTone.Hz226, AdmittanceStatus = AdmittanceStatus.Y, BaselineStatus = OnOff.On, OriginatingDevice = TympanometerTypes.TympStarPro };
                standard.Add(Line(peakPressure));
                return standard;
            }

            return new MultiHzTympanometry
            {
                Ear = Ear.Right,
                StandardTympanometry = Standard(-50),
                SavedTympanometries = new System.Collections.ObjectModel.ObservableCollection<MultiHzStandardTympanometry>(Enumerable.Range(0, savedCount).Select(i => Standard(-100)))
            };
        }

        /// <summary>
        /// A 226 Hz admittance tympanogram from a TympStar Pro with one line peaking at the
        /// pressure given.
        /// </summary>
        private static DiagnosticTympanometry Tympanogram(Ear ear, int peakPressure)
        {
            var test = new DiagnosticTympanometry
            {
                Ear = ear,
                ProbeTone = ProbeTone.Hz226,
                AdmittanceStatus = AdmittanceStatus.Y,
                OriginatingDevice = TympanometerTypes.TympStarPro
            };
            test.Add(Line(peakPressure));
            return test;
        }

        /// <summary>
        /// For peakPressure -50 the curve is (-400, 0.9), (-50, 1.2), (200, 0.6): the middle point
        /// is the maximum and agrees with PeakCompliance 1.2 and the peak added below.
        /// </summary>
        private static DiagnosticLine Line(int peakPressure)
        {
            var line = new DiagnosticLine { GradientStatus = GradientStatus.TympWithDaPa, AdmittanceStatus = AdmittanceStatus.Y, PeakCompliance = 1.2, PeakPressure = new Pressure(peakPressure) };
            line.Add(new[] { new XyPair(-400, 0.9), new XyPair(peakPressure, 1.2), new XyPair(200, 0.6) });
            line.Add(new TympanometryPeak(AdmittanceStatus.Y, new Pressure(peakPressure), 1.2, 0));
            return line;
        }
    }
}
