using System.ComponentModel.Composition.Hosting;
using System.Linq;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.SyriTra;
using Xunit;

namespace SyriTraComponents.Tests
{
    public class CatalogTests
    {
        /// <summary>
        /// The suite finds the plug-in's component types and object factory by MEF; each type makes
        /// components that name it as their type.
        /// </summary>
        [Fact]
        public void TheCatalogFindsEveryComponentTypeAndTheObjectFactory()
        {
            using (var catalog = new AssemblyCatalog(typeof(AudiometryComponentObjectFactory).Assembly))
            using (var container = new CompositionContainer(catalog))
            {
                var types = container.GetExportedValues<IReportComponentType>().ToList();

                Assert.Equal(new[]
                    {
                        "ACTTest", "Ambient", "AmclassTable", "AmtasQualityIndicators", "Audiogram", "AudiogramTable", "AudiometrySymbols",
                        "AudiometryTestInformation", "BkbSin", "QuickSin", "ScreeningFrequencyResponseTable", "ScreeningHearingRangeTable",
                        "ScreeningTestDetailsTable", "SpeechAudiogram", "SpeechRolloverResults", "SpeechTableResults", "Stenger"
                    },
                    types.Select(t => t.Name).OrderBy(n => n, System.StringComparer.Ordinal));
                Assert.All(types, t => Assert.IsType(t.GetType(), t.CreateReportComponent().ReportComponentType));
                Assert.IsType<AudiometryComponentObjectFactory>(container.GetExportedValues<IObjectFactory>().Single());
            }
        }
    }
}
