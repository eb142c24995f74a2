/*
 * Writes each report component to XML, reads it back through a combined object factory and checks
 * that the same kind of component, with the same configuration type, returns. WriteAndRead does
 * the round trip that every test shares. Components supplies one fresh default instance of each
 * component type as theory data. The Stenger test checks that a changed setting survives the trip.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using ValbeLia.IxtadorCore;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorCoreReporting.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.SyriTra;
using ValbeLia.SyriTra.Model.Components;
using Xunit;

namespace SyriTraComponents.Tests
{
    /// <summary>
    /// A template stores each component as its element and rebuilds it by that element's name
    /// through the object factories the suite joins: this plug-in's, the core's and the reporting
    /// manager's (which, in IXTADORReporting's ReportingObjectFactory, reads the test information configuration).
    /// </summary>
    public class ComponentRoundTripTests
    {
        /// <summary>
        /// Serializes the component, then rebuilds it from re-parsed XML text, so the read side
        /// sees only what was written and shares no element objects with the writer. The two
        /// name-keyed entries let the test-information configuration and options elements be
        /// rebuilt alongside the joined factories. A false result from Deserialize fails the test
        /// here, before any type check runs.
        /// </summary>
        private static IReportComponent WriteAndRead(IReportComponent component)
        {
            var serializer = new XmlSerializer();
            component.Serialize(serializer);
            var factory = new ObjectFactory();
            factory.Add(new AudiometryComponentObjectFactory());
            factory.Add(CoreObjectFactory.Instance);
            factory.Add("TestInformationConfiguration", source => new TestInformationConfiguration(source));
            factory.Add("TestInformationOptions", source => new TestInformationOptions(source));
            var source = new ObjectSource(new XmlDeserializer(XElement.Parse(serializer.XElement.ToString())), factory);
            Assert.True(factory.Deserialize(source, out IReportComponent read));
            return read;
        }

        public static IEnumerable<object[]> Components()
        {
            yield return new object[] { new AudiogramComponent() };
            yield return new object[] { new AudiogramTableComponent() };
            yield return new object[] { new AudiometrySymbolsComponent() };
            yield return new object[] { new AudiometryTestInformationComponent() };
            yield return new object[] { new SpeechAudiogramComponent() };
            yield return new object[] { new SpeechTableResultsComponent() };
            yield return new object[] { new SpeechRolloverResultsComponent() };
            yield return new object[] { new StengerComponent() };
            yield return new object[] { new QuickSinComponent() };
            yield return new object[] { new BkbSinComponent() };
            yield return new object[] { new ACTTestComponent() };
            yield return new object[] { new AmclassTableComponent() };
            yield return new object[] { new AmtasQualityIndicatorsComponent() };
            yield return new object[] { new AmbientNoiseComponent() };
            yield return new object[] { new ScreeningHearingRangeTableComponent() };
            yield return new object[] { new ScreeningTestDetailsTableComponent() };
            yield return new object[] { new ScreeningFrequencyResponseTableComponent() };
        }

        [Theory]
        [MemberData(nameof(Components))]
        public void ComponentIsReadBackAsItsTypeWithItsConfiguration(IReportComponent component)
        {
            var read = WriteAndRead(component);

            Assert.IsType(component.GetType(), read);
            // Assert.Same requires the very same component-type object, not an equal one, so a
            // type descriptor rebuilt as a new instance fails.
            Assert.Same(component.ReportComponentType, read.ReportComponentType);
            // Configuration is found by reflection because IReportComponent does not expose it.
            // Components without such a property skip this check, and only the configuration's
            // runtime type is compared, not its values.
            var configuration = component.GetType().GetProperty("Configuration");
            if (configuration != null)
            {
                Assert.IsType(configuration.GetValue(component).GetType(), configuration.GetValue(read));
            }
        }

        [Fact]
        public void AStengerComponentKeepsItsConfiguredSource()
        {
            var component = new StengerComponent();
            // Setting Source before the write shows that a configuration value, not only its type,
            // is carried through WriteAndRead.
            component.Configuration.Source = StengerSources.Speech;

            Assert.Equal(StengerSources.Speech, ((StengerComponent)WriteAndRead(component)).Configuration.Source);
        }
    }
}
