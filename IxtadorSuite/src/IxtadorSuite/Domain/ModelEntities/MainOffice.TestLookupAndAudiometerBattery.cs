using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorOAEScreener.ModelEntity;
using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

using ValbeLia.IxtadorSuiteCore.Domain.Audiometry;

using SessionV2 = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    using EvnoVik;

    /// <summary>
    /// Represents office configuration settings and states within the application.
    /// </summary>
    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        /// <inheritdoc />
        public Test GetTestFromSession(SessionV2 session)
        {
            // A null session or one with no tests has nothing to show, so null is returned before
            // any family is searched.
            if (session is null || !session.Tests.Any())
            {
                return null;
            }

            // The current family is tried first; the blocks below fall back through the other
            // families in a fixed order: audiometry, wide-band, multi-Hz, tympanometry, OAE,
            // otoscopy.
            var test = GetTestFromTestBattery(session.Tests, CurrentTestFamily);

            if (test is null &&
                !CurrentTestFamily.Equals(TestFamily.Audiometry))
            {
                // Each fallback is skipped when it matches the current family, because that family
                // was already searched above and came back empty.
                test = GetTestFromTestBattery(
                    session.Tests.OfType<Audiometry>(),
                    TestFamily.Audiometry);
            }

            if (test is null &&
                !CurrentTestFamily.Equals(TestFamily.WideBand))
            {
                test = GetTestFromTestBattery(
                    session.Tests.OfType<WideBandTympanometry>(),
                    TestFamily.WideBand);
            }

            if (test is null &&
                !CurrentTestFamily.Equals(TestFamily.MultiHz))
            {
                test = GetTestFromTestBattery(
                    session.Tests.OfType<MultiHzTympanometry>(),
                    TestFamily.MultiHz);
            }

            // Tympanometry is skipped for both Tympanometry and Reflex as current family, since a
            // search of either already falls back to the other.
            if (test is null &&
                !CurrentTestFamily.EqualsOneOf(TestFamily.Tympanometry, TestFamily.Reflex))
            {
                test = GetTestFromTestBattery(
                    session.Tests.OfType<Tympanometry>(),
                    TestFamily.Tympanometry);
            }

            if (test is null &&
                !CurrentTestFamily.Equals(TestFamily.OAE))
            {
                test = GetTestFromTestBattery(
                    session.Tests.OfType<OAEScreenerTest>(),
                    TestFamily.OAE);
            }

            if (test is null &&
                !CurrentTestFamily.Equals(TestFamily.Otoscopy))
            {
                test = GetTestFromTestBattery(
                    session.Tests.OfType<Otoscopy>(),
                    TestFamily.Otoscopy);
            }

            return test;
        }

        /// <summary>
        /// Retrieves the test to display from the given tests for the specified test family.
        /// </summary>
        /// <param name="tests">The tests to search through.</param>
        /// <param name="testFamily">The test family to look for.</param>
        /// <param name="changeTestFamily">Whether a related test family may be used as a fallback.</param>
        /// <returns>The matching test if found; otherwise, null.</returns>
        private Test GetTestFromTestBattery(
            IEnumerable<Test> tests,
            TestFamily testFamily,
            bool changeTestFamily = true)
        {
            // Covert to list
            var testList = tests.ToList();

            // Return null if not any tests
            if (!testList.Any())
            {
                return null;
            }

            // Attempt to return the test based on current selection
            Test currentTestTypeResult = null;
            // A test of the same kind as the one currently selected wins over the per-family
            // preference order below, so switching sessions keeps the same view where possible.
            var selectedTest = CurrentSelectedTest;
            if (selectedTest != null)
            {
                currentTestTypeResult = FindTestMatchingCurrentTest(testList, selectedTest);
            }

            // Return what we found if anything
            if (currentTestTypeResult != null)
            {
                return currentTestTypeResult;
            }

            // Try to display like item for each type
            if (testFamily.Equals(TestFamily.Audiometry))
            {
                // Within audiometry the first type in this chain that is present is shown;
                // reordering these lines changes which test appears by default.
                currentTestTypeResult = testList.Find<SoundAudiometry>();
                currentTestTypeResult ??= testList.Find<Speech>();
                currentTestTypeResult ??= testList.Find<QuickSinTest>();
                currentTestTypeResult ??= testList.Find<BkbTest>();
                currentTestTypeResult ??= testList.Find<AcousticContrastThresholdTest>();
                currentTestTypeResult ??= testList.Find<AudiometryClassification>();
                currentTestTypeResult ??= testList.Find<NoiseMonitoring>();
            }
            else if (testFamily.Equals(TestFamily.WideBand))
            {
                currentTestTypeResult = this.GetWideBandTest(testList);

                // When changeTestFamily is true, a battery holding only reflex tests still yields
                // a result from the wide-band search. All callers in this class use the default of
                // true.
                if (changeTestFamily)
                {
                    currentTestTypeResult ??= this.GetReflexTest(testList);
                }
            }
            else if (testFamily.Equals(TestFamily.MultiHz))
            {
                currentTestTypeResult = this.GetMultiHzTest(testList);

                if (changeTestFamily)
                {
                    currentTestTypeResult ??= this.GetReflexTest(testList);
                }
            }
            else if (testFamily.Equals(TestFamily.Tympanometry))
            {
                currentTestTypeResult = this.GetTympTest(testList);

                if (changeTestFamily)
                {
                    currentTestTypeResult ??= this.GetReflexTest(testList);
                }
            }
            else if (testFamily.Equals(TestFamily.Reflex))
            {
                currentTestTypeResult = this.GetReflexTest(testList);

                if (changeTestFamily)
                {
                    currentTestTypeResult ??= this.GetTympTest(testList);
                }
            }
            else if (testFamily.Equals(TestFamily.OAE))
            {
                currentTestTypeResult = testList.Find<DpTest>();
                currentTestTypeResult ??= testList.Find<TeTest>();
            }
            else if (testFamily.Equals(TestFamily.Otoscopy))
            {
                currentTestTypeResult = testList.Find<Otoscopy>();
            }

            return currentTestTypeResult;
        }

        /// <summary>
        /// Finds a test in the list that matches the specified current test based on certain conditions.
        /// </summary>
        /// <param name="testList">The list of tests to search through.</param>
        /// <param name="currentTest">The current test to compare against.</param>
        /// <returns>The matching test if found; otherwise, null.</returns>
        private Test FindTestMatchingCurrentTest(List<Test> testList, Test currentTest)
        {
            // The exact selected instance is kept if it is still in the list; otherwise a test of
            // the same kind stands in for it.
            if (testList.Contains(currentTest))
            {
                return currentTest;
            }

            Test currentTestTypeResult = null;

            if (currentTest is ReflexTympanometry)
            {
                // Reflex tests match only on the exact same runtime type and the same probe tone,
                // not on IsSameKind.
                currentTestTypeResult = this.GetSimilarReflexTest(testList, currentTest as ReflexTympanometry);
            } else if (currentTest is AudiometryClassification)
            {
                var audClassCurrent = testList.FirstOrDefault(x => x.IsSameKind(currentTest)) as AudiometryClassification;
                // A classification counts as a match only if it carries an AmtasScreening result;
                // otherwise null is returned and the family order decides.
                if (audClassCurrent?.AmtasScreening != null)
                {
                    currentTestTypeResult = audClassCurrent;
                }
            }
            else if (currentTest is NoiseMonitoring)
            {
                var nm = testList.FirstOrDefault(x => x.IsSameKind(currentTest)) as NoiseMonitoring;
                if (nm != null)
                {
                    currentTestTypeResult = nm;
                }
            }
            else
            {
                currentTestTypeResult = testList.FirstOrDefault(x => x.IsSameKind(currentTest));
            }

            return currentTestTypeResult;
        }

        /// <summary>
        /// Retrieves the most appropriate tympanometry test from the provided test battery.
        /// </summary>
        /// <param name="testBattery">The test battery containing available tests.</param>
        /// <returns>The appropriate tympanometry test if found; otherwise, null.</returns>
        private Test GetTympTest(List<Test> testBattery)
        {
            var tympanometer = this.tympanometerHolder.Principal;
            var test = testBattery.Find<DiagnosticTympanometry>();
            var screening = testBattery.Find<ScreeningTympanometry>();

            // For a principal Norrinix tympanometer a screening tympanogram wins over a diagnostic
            // one; for any other device diagnostic is preferred.
            var result = tympanometer != null &&
                         tympanometer.TympanometerType.Equals(TympanometerTypes.Norrinix) &&
                         screening != null
                ? (Test)screening
                : test;

            // Screening fills in only when there is no diagnostic test. When that happens the ETF
            // chain is skipped, and it is taken only when screening is absent or a result already
            // exists.
            if (result == null &&
                screening != null)
            {
                result = screening;
            }
            else
            {
                result ??= testBattery.Find<EtfIntactTympanometry>();
                result ??= testBattery.Find<EtfPerforatedTympanometry>();
                result ??= testBattery.Find<EtfPatulousTympanometry>();
            }

            return result;
        }

        /// <summary>
        /// Retrieves the first Multi-Hz tympanometry test from the provided test battery.
        /// </summary>
        /// <param name="testBattery">The test battery containing available tests.</param>
        /// <returns>A Multi-Hz tympanometry test if found; otherwise, null.</returns>
        private Test GetMultiHzTest(List<Test> testBattery)
        {
            return testBattery.Find<MultiHzTympanometry>();
        }

        /// <summary>
        /// Retrieves the first wide-band test from the provided test battery.
        /// </summary>
        /// <param name="testBattery">The test battery containing available tests.</param>
        /// <returns>A wide-band test if found; otherwise, null.</returns>
        private Test GetWideBandTest(List<Test> testBattery)
        {
            return testBattery.Find<WideBandTympanometry>();
        }

        /// <summary>
        /// Finds a reflex test in the list that is similar to the specified reflex test.
        /// </summary>
        /// <param name="tests">The list of tests to search through.</param>
        /// <param name="test">The reflex test to compare against.</param>
        /// <returns>A similar reflex test if found; otherwise, null.</returns>
        private Test GetSimilarReflexTest(List<Test> tests, ReflexTympanometry test)
        {
            var reflexList = tests?.OfType<ReflexTympanometry>().ToList();

            if (test == null ||
                reflexList == null ||
                !reflexList.Any())
            {
                return null;
            }

            return reflexList.FirstOrDefault(
                r => r.GetType() == test.GetType() && r.ProbeTone.Equals(test.ProbeTone));
        }

        /// <summary>
        /// Retrieves the most appropriate reflex tympanometry test from the provided test battery.
        /// </summary>
        /// <param name="testBattery">The test battery containing available tests.</param>
        /// <returns>The appropriate reflex test if found; otherwise, null.</returns>
        private Test GetReflexTest(List<Test> testBattery)
        {
            // Growth, decay and ARLT tests are preferred, in that order, before plain reflex
            // threshold tests.
            Test result = testBattery.Find<ReflexGrowthTympanometry>();
            result ??= testBattery.Find<DecayTympanometry>();
            result ??= testBattery.Find<ArltTympanometry>();

            if (result == null)
            {
                var reflexThresholdList = testBattery.OfType<ReflexThresholdTympanometry>().ToList()
                    .FindAll(x => x is not ReflexGrowthTympanometry);
                // Sorting by entity id makes the pick deterministic when several threshold tests
                // remain.
                reflexThresholdList.Sort(ReflexThresholdTympanometry.EntityIdComparer);

                // Threshold tests from TympStarPro or Norrinix devices are never picked here; if only
                // those exist, the result is null.
                result = reflexThresholdList.FirstOrDefault(
                    x => !x.OriginatingDevice.EqualsOneOf(
                        TympanometerTypes.TympStarPro, TympanometerTypes.Norrinix));
            }

            return result;
        }

        /// <inheritdoc />
        public void SetAudiometryTestBattery(ITestBattery testbattery, AudiometerType audiometerType, AudSession deviceAudSession)
        {
            this.UpdateAudiometerTestBattery(testbattery, audiometerType, deviceAudSession);
        }

        /// <inheritdoc />
        public void SetAudiometryTestBattery(ITestBattery testbattery, AudiometerType audiometerType)
        {
            this.UpdateAudiometerTestBattery(testbattery, audiometerType);
        }

        /// <summary>
        /// Updates the audiometry test battery with SII sound audiometry tests.
        /// </summary>
        /// <param name="testBattery">The test battery to update.</param>
        private void UpdateAudiometerTestBattery(ITestBattery testBattery, AudiometerType audiometerType, AudSession deviceAudSession)
        {
            // The copy is edited and later handed to ReplaceTests; the loop below still enumerates
            // testBattery itself, so removing from testList during it does not disturb
            // enumeration.
            var testList = new List<Test>(testBattery);

            // Remove any sound audiometry tests from the test battery
            foreach (var soundAudiometry in testBattery.OfType<SoundAudiometry>())
            {
                testList.Remove(soundAudiometry);
            }

            // Check for Pta and get necessary frequencies if needed.
            var isPureToneAverageSuppliedByDevice = object.Equals(audiometerType, AudiometerType.AudioStarPro2) ||
                                                    object.Equals(audiometerType, AudiometerType.Audiostar) ||
                                                    object.Equals(audiometerType, AudiometerType.Pello) || object.Equals(audiometerType, AudiometerType.Pello2);
            // A battery with no AudiometryClassification is treated as the noise monitoring flow,
            // which skips the bone-conduction average for devices that supply their own.
            var isNoiseMonitoringFlow = !testBattery.Any(test => test is AudiometryClassification);

            // Every SoundAudiometry is rewrapped as a SuiteSoundAudiometry; the originals were
            // removed from testList above, so each sound test appears once after the AddRange
            // below.
            List<SuiteSoundAudiometry> siiSoundAudiometryList = testBattery.OfType<SoundAudiometry>()
                .Select(soundAudiometry => new SuiteSoundAudiometry(soundAudiometry, isPureToneAverageSuppliedByDevice))
                .ToList();

            // If audiometer doesnt supply pta calculate it
            if (!isPureToneAverageSuppliedByDevice)
            {
                var airPta = this.configuration.AudiometryConfiguration.AirConductionPureToneAverageFrequencies.ToList();
                var bonePta = this.configuration.AudiometryConfiguration.BoneConductionPureToneAverageFrequencies.ToList();

                foreach (var siiSoundAudiometry in siiSoundAudiometryList)
                {
                    siiSoundAudiometry.CalculateAirConductionPta(airPta);
                    siiSoundAudiometry.CalculateBoneConductionPta(bonePta);
                }
            }
            else
            {
                // Need to get bone pta if device does not support it
                if (!isNoiseMonitoringFlow)
                {
                    var bonePta = this.configuration.AudiometryConfiguration.BoneConductionPureToneAverageFrequencies.ToList();
                    foreach (var siiSoundAudiometry in siiSoundAudiometryList)
                    {
                        // The flag is set before the bone average is calculated, on every wrapped
                        // test, so the wrapper sees the bone average as present alongside the
                        // device-supplied air average.
                        siiSoundAudiometry.IsBonePtaSupplied = true;
                        siiSoundAudiometry.CalculateBoneConductionPta(bonePta);
                    }
                }
            }

            testList.AddRange(siiSoundAudiometryList);

            // Only the Beldevia model gets these speech tests added, each initialized from the
            // principal audiometer.
            if (object.Equals(audiometerType, AudiometerType.Beldevia))
            {
                testList.Add(AudiometryUtil.Initialize(this.audiometerHolder.Principal, new Speech()));
                testList.Add(AudiometryUtil.Initialize(this.audiometerHolder.Principal, new StengerTest()));
                testList.Add(AudiometryUtil.Initialize(this.audiometerHolder.Principal, new QuickSinTest()));
            }

            // Refresh tests
            testBattery.ReplaceTests(testList);

            // Check for test should be validated because of device type
            if (testBattery.PatientDemographics == null)
            {
                this.OnNewTestsFromLegacyDevice(testBattery);
            }
            else
            {
                this.OnNewTestsWithDemographics(testBattery);
            }

            // This reads the session after the notifications above, so it reflects whatever those
            // handlers left in the session tests.
            var audData = this.Session?.Tests?.ToList().Find<Audiometry>();
            bool currentAudiometerTest = audData != null;

            // Save sii data
            if (deviceAudSession != null)
            {
                // SpiritIIAudData is created lazily; when a device session is supplied it replaces
                // any earlier DeviceAudSession.
                if (this.Session.SpiritIIAudData == null)
                {
                    this.Session.SpiritIIAudData = new SpiritIIAudData();
                }

                this.Session.SpiritIIAudData.DeviceAudSession = deviceAudSession;

                this.RefreshAudiometryGraphDisplay?.Invoke();
            }
            else
            {
                if (currentAudiometerTest)
                {
                    // Without a device session, SetShelbyAudSession runs only when the session
                    // holds audiometry that did not come from an AudioStarPro2 or Pello2.
                    if (!object.Equals(audData.OriginatingAudiometer, AudiometerType.AudioStarPro2) && !object.Equals(audData.OriginatingAudiometer, AudiometerType.Pello2))
                    {
                        this.SetShelbyAudSession();
                    }
                }
            }
        }

        /// <summary>
        /// Overload for callers with no device session, which takes the non-device branch at the
        /// end of the main method.
        /// </summary>
        private void UpdateAudiometerTestBattery(ITestBattery testBattery, AudiometerType audiometerType)
        {
            this.UpdateAudiometerTestBattery(testBattery, audiometerType, null);
        }
    }
}
