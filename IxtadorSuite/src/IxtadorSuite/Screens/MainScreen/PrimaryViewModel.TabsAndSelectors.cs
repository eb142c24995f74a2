using System.ComponentModel;
using System.Linq;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Framework.Property;
using ValbeLia.IxtadorSuite.Screens.MainScreen.Tympanometry;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Framework;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Resources = ValbeLia.IxtadorSuite.Properties.Resources;

namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    public partial class PrimaryViewModel
    {
        /// <summary>
        /// The tab that shows a test family: 0 audiometry, 1 tympanometry, 2 reflex, 3 wide-band,
        /// 4 multi-Hz, 5 otoscopy, 6 OAE.
        /// </summary>
        private int GetTabIndexForTestFamily(TestFamily testFamily)
        {
            if (Equals(testFamily, TestFamily.Tympanometry))
                return TympanometryTabIndex;
            if (Equals(testFamily, TestFamily.Reflex))
                return ReflexTabIndex;
            if (Equals(testFamily, TestFamily.WideBand))
                return WideBandTabIndex;
            if (Equals(testFamily, TestFamily.MultiHz))
                return MultiHzTabIndex;
            if (Equals(testFamily, TestFamily.Otoscopy))
                return OtoscopeTabIndex;
            if (Equals(testFamily, TestFamily.OAE))
                return OaeTabIndex;
            return AudiometryTabIndex;
        }

        /// <summary>
        /// The test family of the selected tab.
        /// </summary>
        private TestFamily GetCurrentTestFamily()
        {
            switch (SelectedTabItemIndex)
            {
                case TympanometryTabIndex:
                    return TestFamily.Tympanometry;
                case ReflexTabIndex:
                    return TestFamily.Reflex;
                case WideBandTabIndex:
                    return TestFamily.WideBand;
                case MultiHzTabIndex:
                    return TestFamily.MultiHz;
                case OtoscopeTabIndex:
                    return TestFamily.Otoscopy;
                case OaeTabIndex:
                    return TestFamily.OAE;
                default:
                    return TestFamily.Audiometry;
            }
        }

        private PropertyFactory<PrimaryViewModel, TPrincipal> CreatePropertyFactory<TPrincipal>(PrincipalHolder<TPrincipal> principalHolder)
            where TPrincipal : class, INotifyPropertyChanged
        {
            return new PropertyFactory<PrimaryViewModel, TPrincipal>(principalHolder, OnPropertyChangedEvent);
        }

        /// <summary>
        /// The wide-band, multi-Hz and reflex tabs show only while the session holds such tests.
        /// </summary>
        private bool CanWideBandTabDisplay() => SessionHasTest<WideBandTympanometry>();

        private bool CanMultiHzTabDisplay() => SessionHasTest<MultiHzTympanometry>();

        private bool CanReflexTabDisplay() => SessionHasTest<ReflexTympanometry>();

        private bool SessionHasTest<T>() where T : class
        {
            return mainOffice.Session?.Tests.OfType<T>().Any() == true;
        }

        /// <summary>
        /// Brings the probe-tone and audiogram-format selectors in step with the session.
        /// </summary>
        private void UpdateSelectors(bool isFromConstructor)
        {
            sessionTestChanged = true;
            UpdateProbeToneSelectors();
            SetAudiogramFormatSelector();
            sessionTestChanged = false;
        }

        /// <summary>
        /// The standard audiogram can always be chosen; the high-frequency and full audiograms
        /// when the session holds high-frequency pure tones. A choice that can no longer be made
        /// falls back to the standard audiogram.
        /// </summary>
        private void SetAudiogramFormatSelector()
        {
            var selector = audiogramFormatSelectorProperty.Value;
            var hasHighFrequency = mainOffice.Session?.Tests.OfType<SoundAudiometry>()
                .Any(t => Equals(t.TestType, TestType.PureToneHighFrequency)) == true;

            selector.EnableItem(AudiogramFormat.StandardFrequency, true);
            selector.EnableItem(AudiogramFormat.HighFrequency, hasHighFrequency);
            selector.EnableItem(AudiogramFormat.FullFrequency, hasHighFrequency);
            if (selector.SelectedItem == null || !selector.SelectEnabled(selector.SelectedItem.Value))
            {
                selector.SelectItem(AudiogramFormat.StandardFrequency);
            }
        }

        private void AudiogramFormatSelectorOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var selectedItem = audiogramFormatSelectorProperty?.Value?.SelectedItem;
            if (e.PropertyName == EnabledItemSelector<AudiogramFormat>.SelectedItemPropertyName && selectedItem != null && audiometryViewModelProperty != null)
            {
                AudiometryViewModel.AudiogramFormat = selectedItem.Value;
            }
        }

        /// <summary>
        /// Mirrors the tympanometry selector: the user's new tone opens the reflex test of the same
        /// kind at that tone, or any reflex test at it.
        /// </summary>
        private void OnReflexProbeToneSelectorChange(object source, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (propertyChangedEventArgs.PropertyName != EnabledItemSelector<TestFamily>.SelectedItemPropertyName || sessionTestChanged)
            {
                return;
            }

            var newProbeTone = reflexProbeToneSelectorProperty.Value.SelectedItem.Value;
            if (sessionHolder.Principal == null)
            {
                return;
            }

            var currentType = reflexViewModelProperty.Value.CurrentTest?.MyType;
            var test = sessionHolder.Principal.FindTest<ReflexTympanometry>(
                           t => t.GetType() == currentType && Equals(t.ProbeTone, newProbeTone))
                       ?? sessionHolder.Principal.FindTest<ReflexTympanometry>(t => Equals(t.ProbeTone, newProbeTone));

            reflexViewModelProperty.Value.ProbeTone = newProbeTone;
            mainOffice.SetCurrentTest(test, TestFamily.Reflex);
        }

        /// <summary>
        /// A tympanometry test at a probe tone when the current kind has none there: diagnostic,
        /// screening, ETF intact, perforated and patulous, in that order.
        /// </summary>
        private IxtadorTympanometry.Domain.ModelEntities.Tympanometry FindPreferredTympanometryTest(TympanometryTestTypes currentTestType, ProbeTone probeTone)
        {
            var session = sessionHolder.Principal;
            return (IxtadorTympanometry.Domain.ModelEntities.Tympanometry)session.FindTest<DiagnosticTympanometry>(t => Equals(t.ProbeTone, probeTone))
                   ?? (IxtadorTympanometry.Domain.ModelEntities.Tympanometry)session.FindTest<ScreeningTympanometry>(t => Equals(t.ProbeTone, probeTone))
                   ?? (IxtadorTympanometry.Domain.ModelEntities.Tympanometry)session.FindTest<EtfIntactTympanometry>(t => Equals(t.ProbeTone, probeTone))
                   ?? (IxtadorTympanometry.Domain.ModelEntities.Tympanometry)session.FindTest<EtfPerforatedTympanometry>(t => Equals(t.ProbeTone, probeTone))
                   ?? session.FindTest<EtfPatulousTympanometry>(t => Equals(t.ProbeTone, probeTone));
        }

        /// <summary>
        /// The report buttons name the default template the report is made from.
        /// </summary>
        private void UpdateReportTooltips()
        {
            var defaultTemplateName = ReportManager?.TemplateManager?.DefaultTemplateInfo?.Name;
            var tooltip = string.IsNullOrEmpty(defaultTemplateName) ? Resources.MissingDefaultTemplateMessage : defaultTemplateName;
            viewReportTooltipProperty.Value = tooltip;
            printReportTooltipProperty.Value = tooltip;
            saveReportTooltipProperty.Value = tooltip;
        }
    }
}
