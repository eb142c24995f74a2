/*
 * Builds reflex growth graphs through the graph list in growth mode. One helper puts a single
 * growth test in a session and expects exactly one growth view model back. Another helper makes a
 * right-ear ipsilateral 1000 Hz growth test with one reflex for each given stimulus. The test
 * checks that a layout change after the graph exists keeps two charts for two reflexes, and that a
 * no-response test with no reflexes gives no charts.
 */
using System.Linq;
using System.Windows;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Reflex;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Reflex;
using ValbeLia.IxtadorSuiteCore.Views.Reflex.Growth;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The reflex growth graphs a session's growth tests give, read off their view models.
    /// </summary>
    public class ReflexGraphTests
    {
        static ReflexGraphTests() => MonoWpfTypes.Register();

        [Fact]
        public void AGrowthGraphKeepsOneChartPerReflexWhenRedrawnAndTakesANoResponseTestWithoutReflexes()
        {
            var configuration = new ReflexGraphConfiguration { Layout = Ear.Right, ProbeTone = ProbeTone.Hz226 };
            var graph = GrowthGraph(configuration, Growth(ReflexTestResults.Yes, Stimulus.Tone500Hz, Stimulus.Tone1000Hz));

            // Changing the layout after the graph is built makes it redraw, and the redraw must
            // replace its charts rather than add to them.
            configuration.GraphLayout = GraphLayout.TwoByTwo;

            Assert.Equal(2, graph.ViewModels.Count);
            Assert.Empty(GrowthGraph(configuration, Growth(ReflexTestResults.NS)).ViewModels);
        }

        private static GrowthDataViewModel GrowthGraph(ReflexGraphConfiguration configuration, ReflexGrowthTympanometry growth)
        {
            var session = new SuiteSession();
            session.Add(growth, true);
            var list = new VariableGraphListViewModel(configuration, new SessionData(session), GraphMode.Growth, new Size(1000, 600), false);
            // Assert.IsType both checks the type and returns the view model already typed.
            return Assert.IsType<GrowthDataViewModel>(list.ViewModels.Single());
        }

        private static ReflexGrowthTympanometry Growth(ReflexTestResults result, params Stimulus[] reflexStimuli)
        {
            var growth = new ReflexGrowthTympanometry
            {
                Ear = Ear.Right, Activator = Stimulus.Tone1000Hz, ProbeTone = ProbeTone.Hz226, StimulusEarStatus = StimulusEarStatus.Ipsilateral,
                AdmittanceStatus = AdmittanceStatus.Y, OriginatingDevice = TympanometerTypes.TympStarPro, ReflexResult = result
            };
            // Each reflex carries one 95 dB trace marked Yes and three points falling from 0 to
            // -0.06 as x runs from 0 to 1.
            growth.AddReflexes(reflexStimuli.Select(stimulus =>
            {
                var reflex = new ReflexThresholdTympanometry
                {
                    Ear = Ear.Right, Activator = stimulus, ProbeTone = ProbeTone.Hz226, StimulusEarStatus = StimulusEarStatus.Ipsilateral,
                    AdmittanceStatus = AdmittanceStatus.Y, OriginatingDevice = TympanometerTypes.TympStarPro
                };
                reflex.Add(new Trace(new Decibel(95), 0.06) { ReflexResult = ReflexTestResults.Yes });
                reflex.Add(new[] { new XyPair(0, 0), new XyPair(0.5, -0.04), new XyPair(1, -0.06) });
                return reflex;
            }).ToList());
            return growth;
        }
    }
}
