using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.Domain.ModelEntities.Watchers;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Domain.ModelEntities
{
    /// <summary>
    /// Represents the collection of attributes and behaviors that pertain to the
    /// business level Main Office entity.
    /// This entity has a 1:1 relationship with a MainOfficeEntity, and may be
    /// thought of as its domain-level counterpart.
    /// </summary>
    public partial class MainOffice : NotifyPropertyChanged, IMainOffice
    {
        #region Private Methods

        /// <summary>
        /// Files a battery of tests from a connected device into the current editable session. A
        /// null or empty battery changes nothing, and no session is created for it.
        /// </summary>
        private void AcceptNewTestsFromDevice(ITestBattery testBattery)
        {
            // Do not throw NullReferenceExceptions
            if (testBattery == null || !testBattery.Any())
            {
                return;
            }

            // Tests always go into an editable session. When there is no current session, or the
            // current one cannot be edited, a new session is created to receive them.
            var session = sessionProperty.Value;
            if (session == null)
            {
                session = CreateSession(null);
            }
            else if (!session.IsEditable)
            {
                session = CreateSession(null);
            }

            #region Replace Tests

            var audiometryTests = testBattery.OfType<Audiometry>();
            if (audiometryTests.Any())
            {

                // Swaps are made on this copy, and the battery changes only once, through
                // ReplaceTests below. Removing tests from the battery while audiometryTests still
                // reads from it is thereby avoided.
                var newBattery = new List<Test>(testBattery);

                // Speech task - Beldevia
                var speech = (Speech)audiometryTests.FirstOrDefault(x => x is Speech);
                if (speech != null && Equals(speech.OriginatingAudiometer, AudiometerType.Beldevia))
                {
                    var component = session.FindTest<Speech>(null);
                    if (component != null && Equals(component.OriginatingAudiometer, AudiometerType.Beldevia))
                    {
                        // The incoming Beldevia test is swapped for the one already in the session,
                        // so the copy already in the session survives and the new one is dropped.
                        // This only happens when both tests came from a Beldevia; a test from any
                        // other audiometer is kept as it arrived.
                        newBattery.Remove(speech);
                        // it's arguable that this duplicate session will contain a speech test that is not
                        // being used. But if we don't copy it over to the appropriate session, we will lose
                        // the data when we import the test.
                        newBattery.Add(component);
                    }
                }

                // Stenger Task - Beldevia
                var stengerTest = (StengerTest)audiometryTests.FirstOrDefault(x => x is StengerTest);
                if (stengerTest != null && Equals(stengerTest.OriginatingAudiometer, AudiometerType.Beldevia))
                {
                    var component = session.FindTest<StengerTest>(null);
                    if (component != null && Equals(component.OriginatingAudiometer, AudiometerType.Beldevia))
                    {
                        // See comment above about the speech test.
                        newBattery.Remove(stengerTest);
                        newBattery.Add(component);
                    }
                }

                // QuickSIN Task
                var quickSin = (QuickSinTest)audiometryTests.FirstOrDefault(x => x is QuickSinTest);
                if (quickSin != null && Equals(quickSin.OriginatingAudiometer, AudiometerType.Beldevia))
                {
                    var component = session.FindTest<QuickSinTest>(null);
                    if (component != null && Equals(component.OriginatingAudiometer, AudiometerType.Beldevia))
                    {
                        // See comment above about the speech test.
                        newBattery.Remove(quickSin);
                        newBattery.Add(component);
                    }
                }

                // Every audiometry test is an Audiometry, so this test passes whenever the battery
                // holds any audiometry test at all. At most one AudiometrySessionInfo is added,
                // and only when the target session has none yet.
                if (audiometryTests.FirstOrDefault() != null && session.FindSessionInfo<AudiometrySessionInfo>(null) == null)
                {
                    session.Add(new AudiometrySessionInfo());
                }

                testBattery.ReplaceTests(newBattery);
            }

            #endregion

            UpdateSessionAction(testBattery, session);

            // Clears the watcher's Norrinix tympanometry buffer only after the session has been
            // updated. This happens only when a Norrinix tympanometer is attached.
            if (tympanometerProxyProperty.Value != null && Equals(tympanometerProxyProperty.Value.TympanometerType, TympanometerTypes.Norrinix))
            {
                tympanometerWatcher.ClearBrinodor9TympanometryBuffer();
            }

            // Runs after the session has been updated. Nothing happens if no handler is attached.
            CheckReflexMultiHzTests?.Invoke();
        }

        /// <summary>
        /// Gives matching left and right ear TympStar tympanometry tests in the given
        /// test battery a common Y axis scale.
        /// </summary>
        /// <param name="testBattery">Test battery whose tests are checked.</param>
        private void CheckForScalingAlignment(ITestBattery testBattery)
        {
            // Checking scale alignment for TympStar tests.
            List<Tympanometry> tympanometricTests = new List<Tympanometry>(
                    testBattery.OfType<Tympanometry>()).FindAll(
                        x => Equals(x.OriginatingDevice, TympanometerTypes.TympStar));

            // Only TympStar tests take part in the alignment. Tests from any other tympanometer
            // keep their own scales.
            if (!tympanometricTests.Any())
            {
                return;
            }

            List<DiagnosticTympanometry> diagTests = new List<DiagnosticTympanometry>(
                    tympanometricTests.Where(test => test is DiagnosticTympanometry)
                        .Select(test => test as DiagnosticTympanometry));
            List<EtfIntactTympanometry> etfTests = new List<EtfIntactTympanometry>(
                    tympanometricTests.Where(test => test is EtfIntactTympanometry)
                        .Select(test => test as EtfIntactTympanometry));
            List<ScreeningTympanometry> screenTests = new List<ScreeningTympanometry>(
                    tympanometricTests.Where(test => test is ScreeningTympanometry)
                        .Select(test => test as ScreeningTympanometry));

            // Check diagnostics
            foreach (var test in diagTests)
            {
                // Finds the opposite-ear test with the same probe tone, admittance status and
                // baseline status. Each pair is visited twice, once from each side, and the second
                // MatchScales returns early because the ranges are already equal. A test with no
                // partner gets null here, which MatchScales ignores.
                DiagnosticTympanometry matchingTest = diagTests.FirstOrDefault(
                    x => Equals(x.ProbeTone, test.ProbeTone) && // Same probe
                        Equals(x.AdmittanceStatus, test.AdmittanceStatus) &&    // Same admittance status
                        Equals(x.BaselineStatus, test.BaselineStatus) &&    // Same baseline status
                        !Equals(x.Ear, test.Ear));  // Both Left and Right

                MatchScales(matchingTest, test);
            }

            // Check ETF / EAR
            foreach (var test in etfTests)
            {
                EtfIntactTympanometry matchingTest = etfTests.FirstOrDefault(
                    x => Equals(x.ProbeTone, test.ProbeTone) && // Same probe
                        Equals(x.AdmittanceStatus, test.AdmittanceStatus) &&    // Same admittance status
                        Equals(x.BaselineStatus, test.BaselineStatus) &&    // Same baseline status
                        !Equals(x.Ear, test.Ear));  // Both Left and Right

                MatchScales(matchingTest, test);
            }

            // Check Screeners
            foreach (var test in screenTests)
            {
                // Screening tests are paired without comparing admittance status.
                ScreeningTympanometry matchingTest = screenTests.FirstOrDefault(
                    x => Equals(x.ProbeTone, test.ProbeTone) && // Same probe
                        Equals(x.BaselineStatus, test.BaselineStatus) &&    // Same baseline status
                        !Equals(x.Ear, test.Ear));  // Both Left and Right

                MatchScales(matchingTest, test);
            }
        }

        /// <summary>
        /// Widens both Y axes to the union of the two ranges. For example, -1..2 and -0.5..3 both
        /// become -1..3. A null test, or two ranges that are already equal, leave both tests
        /// untouched.
        /// </summary>
        private void MatchScales(Tympanometry test1, Tympanometry test2)
        {
            if (test1 == null || test2 == null)
            {
                return;
            }

            if (Equals(test1.YAxisMinimum, test2.YAxisMinimum) &&
                Equals(test1.YAxisMaximum, test2.YAxisMaximum))
            {
                return;
            }

            var minimum = Math.Min(test1.YAxisMinimum, test2.YAxisMinimum);
            var maximum = Math.Max(test1.YAxisMaximum, test2.YAxisMaximum);
            // The bounds go through ScaleRange before being written back, so the stored values are
            // whatever ScaleRange gives as Minimum and Maximum, not the raw Min and Max.
            var newRange = new ScaleRange(minimum, maximum);
            // Both tests receive the same values, so the left and right ear charts share one
            // scale.
            test1.YAxisMinimum = test2.YAxisMinimum = newRange.Minimum;
            test1.YAxisMaximum = test2.YAxisMaximum = newRange.Maximum;
        }

        #endregion
    }
}
