/*
 * Keeps the main screen's three probe-tone selectors (tympanometry, wideband tympanometry and
 * reflex) in step with the session's recorded tests and the currently selected test, and reacts
 * when the user picks a new tone. The two Set methods enable only the tones that have a matching
 * test in tests. They then select a tone that fits the current test, or else the first enabled
 * one, and push it into the child view model. The two change handlers run only when the selector's
 * selected item changes while sessionTestChanged is false. They look up the test at the new tone
 * in sessionHolder.Principal and hand it to mainOffice or to the wideband view model. With no
 * principal or no test list, every item is disabled and default tones are selected.
 */
using System;
using System.ComponentModel;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorSuiteCore.Util;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Reflex;
using ValbeLia.IxtadorSuite.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel : ViewModel
    {
        private void SetTympanometryProbeToneSelector()
        {
            // testPair is null when the current test is not an ITympanometry, which skips both
            // family checks below and leaves the remembered tones unchanged.
            var testPair = mainOffice.CurrentSelectedTest as ITympanometry;

            if (Equals(mainOffice.CurrentTestFamily, TestFamily.Tympanometry) && testPair != null)
            {
                CurrentTympanometryProbeTone = testPair.ProbeTone;
            }

            if (Equals(mainOffice.CurrentTestFamily, TestFamily.WideBand) && testPair != null)
            {
                CurrentWBTympanometryProbeTone = testPair.ProbeTone;
            }

            var tests = this.tests.Value;
            var selector = tympanometryProbeToneSelectorProperty.Value;
            var wbTympSelector = wbTympanometryProbeToneSelectorProperty.Value;

            // Without a principal or test list, the tympanometry side falls back to the
            // enumeration default, while the wideband side is fixed to 226 Hz.
            if (sessionHolder.Principal == null || tests == null)
            {
                SetEnableItemForAllItems(selector, false);
                SetEnableItemForAllItems(wbTympSelector, false);

                selector.SelectItem(Enumeration<ProbeTone>.DefaultValue);
                wbTympSelector.SelectItem(ProbeTone.Hz226);

                tympanometryViewModelProperty.Value.ProbeTone = Enumeration<ProbeTone>.DefaultValue;
                mainWideBandTympViewModelProperty.Value.ProbeTone = ProbeTone.Hz226;
            }
            else
            {
                // A diagnostic tone is enabled if any diagnostic, screening or ETF intact,
                // patulous or perforated test was recorded at it.
                foreach (var probeTone in ProbeTone.DiagnosticTympProbeTones)
                {
                    var diagnosticTympanometryForProbeTone = TestUtil.Find(tests, (DiagnosticTympanometry x) => Equals(x.ProbeTone, probeTone));
                    var etfIntactTympanometryForProbeTone = TestUtil.Find(tests, (EtfIntactTympanometry x) => Equals(x.ProbeTone, probeTone));
                    var screeningTympanometryForProbeTone = TestUtil.Find(tests, (ScreeningTympanometry x) => Equals(x.ProbeTone, probeTone));
                    var etfPatulousTympanometryForProbeTone = TestUtil.Find(tests, (EtfPatulousTympanometry t) => Equals(t.ProbeTone, probeTone));
                    var etfPerforatedTympanometryForProbeTone = TestUtil.Find(tests, (EtfPerforatedTympanometry t) => Equals(t.ProbeTone, probeTone));
                    var shouldSelectorItemBeEnabled = diagnosticTympanometryForProbeTone != null ||
                                                      etfIntactTympanometryForProbeTone != null ||
                                                      screeningTympanometryForProbeTone != null ||
                                                      etfPatulousTympanometryForProbeTone != null ||
                                                      etfPerforatedTympanometryForProbeTone != null;
                    // Every diagnostic tone is set explicitly, true or false, so the result does
                    // not depend on what was enabled before.
                    selector.EnableItem(probeTone, shouldSelectorItemBeEnabled);
                }

                // All four wideband tones share one flag: a single WideBandTympanometry of any
                // tone enables them all, because one wideband test holds standard data for each of
                // the four tones (see OnWbTympProbeToneSelectorChange).
                var wbTympsExist = TestUtil.Find<WideBandTympanometry>(tests) != null;
                wbTympSelector.EnableItem(ProbeTone.Hz226, wbTympsExist);
                wbTympSelector.EnableItem(ProbeTone.Hz678, wbTympsExist);
                wbTympSelector.EnableItem(ProbeTone.Hz800, wbTympsExist);
                wbTympSelector.EnableItem(ProbeTone.Hz1000, wbTympsExist);
                wbTympSelector.SelectItem(MainOffice.Instance.FindWBFirstEnabledOrDefaultProbeTone());

                // check all selectable items for being the currently selected tymp test
                foreach (var testView in (from selectableItem in selector.SelectableItems
                                          select selectableItem.Value
                                         ).Where(testView => selector.SelectEnabled(testView)))
                {
                    // check for standard tymps
                    if (testPair?.ProbeTone != null && !(testPair is MultiHzTympanometry)) // mhz_tymp parts have a more relaxed requirement
                    {
                        // The comparison is against the selector's current selection, not
                        // testView, and it stays the same on every pass. So either the first
                        // enabled tone is taken, or every pass continues and the default below is
                        // used.
                        if (!testPair.ProbeTone.Equals(selector.SelectedItem?.Value))
                        {
                            continue;
                        }
                    }

                    // tests other than wb tymps must match the selected probe tone
                    if (testPair?.ProbeTone != null && !(testPair is WideBandTympanometry))
                    {
                        // A MultiHzTympanometry skips the previous check but still meets this one,
                        // while a WideBandTympanometry is exempt here. A test with no tone passes
                        // both checks.
                        if (!testPair.ProbeTone.Equals(selector.SelectedItem?.Value))
                        {
                            continue;
                        }
                    }

                    selector.SelectItem(testView);

                    // The view model is written only when its tone differs, so no change is raised
                    // for an identical value.
                    if (TympViewModelProbeToneIsOutOfSyncWithPrimaryViewModel(testView))
                    {
                        this.tympanometryViewModelProperty.Value.ProbeTone = testView;
                    }
                    // Returning after the first accepted tone means the default below is reached
                    // only when no enabled tone passes, including when no tone is enabled at all.
                    return;
                }

                // select default
                var firstEnabledProbeTone = FindFirstEnabledOrDefaultProbeTone(selector);
                // With nothing enabled, this is Enumeration<ProbeTone>.DefaultValue.
                selector.SelectItem(firstEnabledProbeTone);
            }
        }

        private void SetReflexProbeToneSelector()
        {
            // Same as the tympanometry case: the remembered reflex tone changes only when the
            // current family is Reflex and the test carries a probe tone.
            var testPair = mainOffice.CurrentSelectedTest as ITympanometry;

            if (Equals(mainOffice.CurrentTestFamily, TestFamily.Reflex) && testPair != null)
            {
                CurrentReflexProbeTone = testPair.ProbeTone;
            }

            var tests = this.tests.Value;
            var selector = reflexProbeToneSelectorProperty.Value;

            if (sessionHolder.Principal == null || tests == null)
            {
                SetEnableItemForAllItems(selector, false);

                selector.SelectItem(Enumeration<ProbeTone>.DefaultValue);

                reflexViewModelProperty.Value.ProbeTone = Enumeration<ProbeTone>.DefaultValue;
            }
            else
            {
                foreach (var probeTone in ProbeTone.DiagnosticTympProbeTones)
                {
                    // Only ReflexTympanometry tests enable a reflex tone; other tympanometry kinds
                    // recorded at that tone do not count.
                    var reflexTympanometryForProbeTone = TestUtil.Find(tests, (ReflexTympanometry x) => Equals(x.ProbeTone, probeTone));
                    var shouldSelectorItemBeEnabled = reflexTympanometryForProbeTone != null;
                    selector.EnableItem(probeTone, shouldSelectorItemBeEnabled);
                }

                // check all selectable items for being the currently selected tymp test
                foreach (var testView in (from selectableItem in selector.SelectableItems
                                          select selectableItem.Value
                                         ).Where(testView => selector.SelectEnabled(testView)))
                {
                    // The first enabled tone is accepted when no comparable tone exists or the
                    // test's tone equals the current selection. For example, with 226 Hz and 1000
                    // Hz enabled and a WideBandTympanometry current, 226 Hz is chosen.
                    if (testPair == null ||
                        testPair is WideBandTympanometry ||
                        testPair is MultiHzTympanometry ||
                        testPair.ProbeTone == null || // can't compare to null
                        testPair.ProbeTone.Equals(selector.SelectedItem.Value)) // should always match in Reflex sessions
                    {
                        selector.SelectItem(testView);
                        if (ReflexViewModelProbeToneIsOutOfSyncWithPrimaryViewModel(testView))
                        {
                            reflexViewModelProperty.Value.ProbeTone = testView;
                        }
                        return;
                    }
                }

                // check an individual probetone
                foreach (var testView in (from selectableItem in selector.SelectableItems
                                          select selectableItem.Value
                                         ).Where(tone => selector.SelectEnabled(tone)))
                {
                    // This pass applies the same test without the wideband and null-tone
                    // exemptions.
                    if (testPair == null || testPair is MultiHzTympanometry ||
                         testPair.ProbeTone.Equals(selector.SelectedItem.Value)) // should always match in Reflex sessions
                    {
                        selector.SelectItem(testView);
                        if (ReflexViewModelProbeToneIsOutOfSyncWithPrimaryViewModel(testView))
                        {
                            reflexViewModelProperty.Value.ProbeTone = testView;
                        }
                        return;
                    }
                }

                // select default
                var firstEnabledProbeTone = FindFirstEnabledOrDefaultProbeTone(selector);
                // Reached when neither pass accepted a tone; it picks the first enabled tone or
                // the enumeration default.
                selector.SelectItem(firstEnabledProbeTone);
            }
        }

        /// <summary>
        /// Covers only DiagnosticTympProbeTones. It is also applied to the wideband selector above,
        /// so any wideband tone outside that set keeps its state.
        /// </summary>
        private static void SetEnableItemForAllItems(EnabledItemSelector<ProbeTone> selector, Boolean isEnabled)
        {
            foreach (var probeTone in ProbeTone.DiagnosticTympProbeTones)
            {
                selector.EnableItem(probeTone, isEnabled);
            }
        }

        /// <summary>
        /// Same as SetEnableItemForAllItems, but over WideBandTympProbeTones.
        /// </summary>
        private static void SetEnableItemForAllWBItems(EnabledItemSelector<ProbeTone> selector, Boolean isEnabled)
        {
            foreach (var probeTone in ProbeTone.WideBandTympProbeTones)
            {
                selector.EnableItem(probeTone, isEnabled);
            }
        }

        /// <summary>
        /// Walks SelectableItems in selector order and stops at the first enabled one. For example,
        /// if items are 226, 678 and 1000 Hz with only 678 and 1000 enabled, the result is 678 Hz.
        /// If none is enabled, the enumeration default is returned even though it is disabled.
        /// </summary>
        private static ProbeTone FindFirstEnabledOrDefaultProbeTone(EnabledItemSelector<ProbeTone> selector)
        {
            var defaultProbeTone = Enumeration<ProbeTone>.DefaultValue;
            foreach (var selectableItem in selector.SelectableItems)
            {
                if (selectableItem.IsEnabled)
                {
                    defaultProbeTone = selectableItem.Value;
                    break;
                }
            }
            return defaultProbeTone;
        }

        /// <summary>
        /// removes the need to check each time probetone is handled
        /// </summary>
        bool TympViewModelProbeToneIsOutOfSyncWithPrimaryViewModel(ProbeTone probeTone)
        {
            // The static Equals accepts a null tone on either side, so a view model without a tone
            // counts as out of sync with any real tone.
            return !Equals(tympanometryViewModelProperty.Value.ProbeTone, probeTone);
        }

        /// <summary>
        /// Reflex counterpart of the check above; the same null handling applies.
        /// </summary>
        bool ReflexViewModelProbeToneIsOutOfSyncWithPrimaryViewModel(ProbeTone probeTone)
        {
            return !Equals(reflexViewModelProperty.Value.ProbeTone, probeTone);
        }

        private void OnTympanometryProbeToneSelectorChange(
            object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            // Only selected-item changes are handled, and only while sessionTestChanged is false,
            // so selections made by the Set methods during a session test change are not treated
            // as user picks.
            if (propertyChangedEventArgs.PropertyName ==
                EnabledItemSelector<TestFamily>.SelectedItemPropertyName && sessionTestChanged == false)
            {
                var newProbeTone = tympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;
                // The test type shown in the tympanometry view model decides which kind of test is
                // searched for at the new tone, so switching tones keeps the same kind of test
                // where one exists.
                var currentTympanometryTest = tympanometryViewModelProperty.Value.CurrentTest.TestType;

                IxtadorTympanometry.Domain.ModelEntities.Tympanometry testPair = null;
                // Without a principal the handler leaves both the view model and the current test
                // untouched.
                if (sessionHolder.Principal == null)
                {
                    return;
                }

                // A test type not matched by this chain leaves testPair null, which sends it to
                // FindPreferredTympanometryTest below.
                if (Equals(currentTympanometryTest, TympanometryTestTypes.EtfPatulous))
                {
                    testPair =
                        sessionHolder.Principal.FindTest<EtfPatulousTympanometry>(
                            t => Equals(t.ProbeTone, newProbeTone));
                }
                else if (Equals(currentTympanometryTest, TympanometryTestTypes.EtfIntact))
                {
                    testPair =
                        sessionHolder.Principal.FindTest<EtfIntactTympanometry>(x => Equals(x.ProbeTone, newProbeTone));
                }
                else if (Equals(currentTympanometryTest, TympanometryTestTypes.EtfPerforated))
                {
                    testPair =
                        sessionHolder.Principal.FindTest<EtfPerforatedTympanometry>(x => Equals(x.ProbeTone, newProbeTone));
                }
                else if (Equals(currentTympanometryTest, TympanometryTestTypes.Screening))
                {
                    testPair =
                        sessionHolder.Principal.FindTest<ScreeningTympanometry>(x => Equals(x.ProbeTone, newProbeTone));
                }
                else if (Equals(currentTympanometryTest, TympanometryTestTypes.Diagnostic))
                {
                    testPair =
                        sessionHolder.Principal.FindTest<DiagnosticTympanometry>(
                            x => Equals(x.ProbeTone, newProbeTone));
                }

                if (testPair == null)
                {
                    // current tympTest does not exist at this probeTone, try to find any TympTest
                    testPair = FindPreferredTympanometryTest(currentTympanometryTest, newProbeTone);
                }

                // The view model's tone is set before the test is made current, even when testPair
                // is still null after the fallback search.
                tympanometryViewModelProperty.Value.ProbeTone = newProbeTone;
                mainOffice.SetCurrentTest(testPair, TestFamily.Tympanometry);
            }
        }

        private void OnWbTympProbeToneSelectorChange(
            object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName ==
                EnabledItemSelector<TestFamily>.SelectedItemPropertyName && sessionTestChanged == false)
            {
                // Unlike the standard handler, no test type is consulted: wideband data is always
                // read from a single wideband test.
                var newProbeTone = wbTympanometryProbeToneSelectorProperty.Value.SelectedItem.Value;

                if (sessionHolder.Principal == null)
                {
                    return;
                }

                // No predicate is passed, so the tone plays no part in finding the wideband test;
                // the tone only picks which stored standard tympanometry to show.
                var currentWBTest = sessionHolder.Principal.FindTest<WideBandTympanometry>(null);

                if (currentWBTest == null)
                {
                    // With no wideband test the view model is reset to 226 Hz and its diagnostic
                    // data is left as it was.
                    mainWideBandTympViewModelProperty.Value.ProbeTone = ProbeTone.Hz226;
                    return;
                }

                // Each of the four tones maps to its own stored standard tympanometry; any other
                // tone leaves this null, and null is what gets set as diagnostic data.
                DiagnosticTympanometry newDiagnosticData = null;
                if (Equals(newProbeTone, ProbeTone.Hz226))
                {
                    newDiagnosticData = currentWBTest.StandardTympanometry226;
                }
                if (Equals(newProbeTone, ProbeTone.Hz678))
                {
                    newDiagnosticData = currentWBTest.StandardTympanometry678;
                }
                if (Equals(newProbeTone, ProbeTone.Hz800))
                {
                    newDiagnosticData = currentWBTest.StandardTympanometry800;
                }
                if (Equals(newProbeTone, ProbeTone.Hz1000))
                {
                    newDiagnosticData = currentWBTest.StandardTympanometry1000;
                }
                // The diagnostic data and the tympanogram's selected tone are updated before the
                // view model's own ProbeTone, so they already match when that property changes.
                mainWideBandTympViewModelProperty.Value.DiagnosticData.Set(newDiagnosticData);
                mainWideBandTympViewModelProperty.Value.DiagnosticTympanogramViewModel.WideBandSelectedProbeTone = newProbeTone;
                mainWideBandTympViewModelProperty.Value.ProbeTone = newProbeTone;
            }
        }
    }
}
