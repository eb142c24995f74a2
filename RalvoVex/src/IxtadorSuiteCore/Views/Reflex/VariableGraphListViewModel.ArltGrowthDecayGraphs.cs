using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.ARLT;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Decay;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuiteCore.Views.Reflex
{
    public partial class VariableGraphListViewModel
    {
        /// <summary>
        /// One ARLT graph per matching test of the session; the placeholders when none matches.
        /// </summary>
        private void CreateArltGraphs()
        {
            var arltTests = FindReflexTests<ArltTympanometry>(session, configuration);
            if (!arltTests.Any())
            {
                AddNoMatchingArltRecordsViewModels();
                return;
            }

            foreach (var arlt in arltTests)
            {
                var arltDataViewModel = new ArltDataViewModel(new ArltConfiguration
                {
                    Layout = configuration.Layout,
                    ProbeTone = configuration.ProbeTone,
                    AdmittanceStatus = configuration.AdmittanceStatus
                }, IsDesignMode);
                arltDataViewModel.UpdateData(arlt);
                ViewModels.Add(arltDataViewModel);
            }
        }

        /// <summary>
        /// One growth graph per matching test of the session; the placeholders when none matches.
        /// </summary>
        private void CreateGrowthGraphs()
        {
            var growthTests = FindReflexTests<ReflexGrowthTympanometry>(session, configuration);
            if (!growthTests.Any())
            {
                AddNoMatchingGrowthRecordsViewModels();
                return;
            }

            foreach (var growth in growthTests)
            {
                var growthDataViewModel = new GrowthDataViewModel(configuration, dataProvider, IsDesignMode)
                {
                    ReflexPolarityDisplayOption = ReflexPolarityDisplayOption
                };
                growthDataViewModel.UpdateData(growth);
                ViewModels.Add(growthDataViewModel);
            }
        }

        /// <summary>
        /// One decay graph per matching test of the session; the placeholders when none matches.
        /// </summary>
        private void CreateDecayGraphs()
        {
            var decayTests = FindReflexTests<DecayTympanometry>(session, configuration);
            if (!decayTests.Any())
            {
                AddNoMatchingDecayRecordsViewModels();
                return;
            }

            foreach (var decay in decayTests)
            {
                var decayChartViewModel = new DecayChartViewModel(new DecayConfiguration
                {
                    Layout = configuration.Layout,
                    ProbeTone = configuration.ProbeTone,
                    AdmittanceStatus = configuration.AdmittanceStatus
                });
                var decayDataViewModel = new DecayDataViewModel(decayChartViewModel, IsDesignMode);
                decayDataViewModel.UpdateData(decay);
                ViewModels.Add(decayDataViewModel);
            }
        }

        /// <summary>
        /// The session's reflex tests of one kind that the configuration shows: the layout ear and
        /// probe tone, a stimulus ear the stimulus ear option takes in (ipsilateral, contralateral or
        /// both) and a stimulus whose option is selected, in stimulus order. No session gives none.
        /// </summary>
        internal static List<TReflexTympanometry> FindReflexTests<TReflexTympanometry>(Session session, IReflexFamilyGraphConfiguration configuration)
            where TReflexTympanometry : ReflexTympanometry
        {
            if (session == null)
            {
                return new List<TReflexTympanometry>();
            }

            var reflexTests = session.FindTests<TReflexTympanometry>(test =>
                Equals(test.Ear, configuration.Layout) &&
                Equals(test.ProbeTone, configuration.ProbeTone) &&
                IsStimulusEarShown(test, configuration.StimulusEarOption) &&
                configuration.ReflexGraphStimulusOptions.Options.Any(option => option.IsSelected && option.Name == test.Activator?.Moniker));
            reflexTests.Sort(ReflexTympanometrySort);
            return reflexTests;
        }

        /// <summary>
        /// Ipsilateral tests are those with an Ipsilateral or IpsilateralNone stimulus ear; every other
        /// test is contralateral.
        /// </summary>
        private static bool IsStimulusEarShown(ReflexTympanometry test, StimulusEarOption stimulusEarOption)
        {
            if (Equals(stimulusEarOption, StimulusEarOption.Ipsi))
            {
                return test.StimulusEarStatus != null && test.StimulusEarStatus.IsIpsi();
            }

            if (Equals(stimulusEarOption, StimulusEarOption.Contra))
            {
                return test.StimulusEarStatus == null || !test.StimulusEarStatus.IsIpsi();
            }

            return true;
        }
    }
}
