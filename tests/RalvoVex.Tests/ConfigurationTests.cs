/*
 * Tests that each suite configuration is written when a setting changes and reads back in a new
 * instance. They also check that missing, malformed or foreign files give the defaults, that older
 * XML versions keep their settings, and that copied configurations do not change their originals.
 * Every file in Files and the patient repository folder is removed before and after each test, so
 * no test sees another's stored settings. The static constructor registers the Mono WPF types
 * before any configuration type is touched.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using TestSupport;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model.AutomatedAudiometry;
using ValbeLia.IxtadorCore.Domain.ModelProperties;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCore.Xml;
using ValbeLia.IxtadorSuiteCore.Configuration;
using ValbeLia.IxtadorSuiteCore.Configuration.Suite;
using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
using ValbeLia.IxtadorSuiteCore.Views.Audiometry.Configuration;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using Xunit;

namespace RalvoVex.Tests
{
    /// <summary>
    /// The suite's configurations in their files under the suite's repository folder (on Mono under
    /// /usr/share), which the test empties of the files it writes.
    /// </summary>
    public class ConfigurationTests : System.IDisposable
    {
        /// <summary>
        /// Runs once before the class is first used, so configuration types whose members name WPF
        /// types can load on Mono.
        /// </summary>
        static ConfigurationTests() => MonoWpfTypes.Register();

        /// <summary>
        /// Every file a test here can cause to be written, including the two .dat files built
        /// through BuildPath; Dispose deletes them so each test starts from the defaults.
        /// </summary>
        private static readonly string[] Files =
        {
            ConfigurationUtil.AudiometryConfigurationFilePath, ConfigurationUtil.TympanometryConfigurationFilePath,
            ConfigurationUtil.Brinodor9ConfigurationFilePath, ConfigurationUtil.CortiConfigurationFilePath,
            ConfigurationUtil.FlexConfigurationFilePath, ConfigurationUtil.GeneralConfigurationFilePath,
            ConfigurationUtil.ReportConfigurationFilePath, ConfigurationUtil.VideoOtoscopeConfigurationFilePath,
            ConfigurationCore.BuildPath(ConfigurationUtil.ReliabilityFileName), ConfigurationCore.BuildPath(ConfigurationUtil.CompanyLocationsFileName),
            ConfigurationCore.BuildPath("Testers.dat"), ConfigurationCore.BuildPath("Physicians.dat")
        };

        /// <summary>
        /// xunit creates a new instance for each test and calls Dispose after it, so calling
        /// Dispose here also clears files left by an earlier run before the test begins.
        /// </summary>
        public ConfigurationTests() => Dispose();

        public void Dispose()
        {
            foreach (var file in Files.Where(File.Exists))
            {
                File.Delete(file);
            }

            // Deleted recursively, so the folder goes even when it holds files.
            if (Directory.Exists(ConfigurationUtil.PatientRepositoryPath))
            {
                Directory.Delete(ConfigurationUtil.PatientRepositoryPath, true);
            }
        }

        [Fact]
        public void EachConfigurationIsSavedOnChangeAndLoadedBack()
        {
            // No Save call follows the changes, so this test passes only if each property setter
            // writes its configuration file straight away.
            var core = new ConfigurationCore();
            // The boolean settings are flipped rather than set, so the check holds whatever their
            // defaults are.
            core.AudiometryConfiguration.ShowPhonemesOverlay = !core.AudiometryConfiguration.ShowPhonemesOverlay;
            core.GeneralConfiguration.PrimaryEar = Ear.Left;
            core.TympanometryConfiguration.DisplayNormativeCurves = !core.TympanometryConfiguration.DisplayNormativeCurves;
            core.CortiConfiguration.Identifier2FieldKey = FieldNames.FirstName.Key;
            core.Brinodor9Configuration.Brinodor9PortName = "COM7";
            // Two serial numbers are set in turn, and the reload expects both, "A1" then "B2", in
            // AudiometerSerialNumbers; setting the serial number adds to that list rather than
            // replacing its entry.
            core.AudiometryConfiguration.AudiometerSerialNumber = new ShortText("A1");
            core.AudiometryConfiguration.AudiometerSerialNumber = new ShortText("B2");
            core.VideoOtoscopeConfiguration.PrimaryCamera = "Otoscope camera";
            core.FlexConfiguration.PairedDeviceAddresses = new[] { new ShortText("00:1A:7D:DA:71:13") };

            // A second core has no shared state with the first, so every value it shows must have
            // come from the files.
            var reloaded = new ConfigurationCore();
            Assert.Equal(core.AudiometryConfiguration.ShowPhonemesOverlay, reloaded.AudiometryConfiguration.ShowPhonemesOverlay);
            Assert.Equal(Ear.Left, reloaded.GeneralConfiguration.PrimaryEar);
            Assert.Equal(core.TympanometryConfiguration.DisplayNormativeCurves, reloaded.TympanometryConfiguration.DisplayNormativeCurves);
            Assert.Equal(FieldNames.FirstName.Key, reloaded.CortiConfiguration.Identifier2FieldKey);
            Assert.Equal("COM7", reloaded.Brinodor9Configuration.Brinodor9PortName);
            Assert.Equal(new[] { "A1", "B2" }, reloaded.AudiometryConfiguration.AudiometerSerialNumbers.Select(n => n.ToString()));
            Assert.Equal("Otoscope camera", reloaded.VideoOtoscopeConfiguration.PrimaryCamera);
            Assert.Equal(new[] { "00:1A:7D:DA:71:13" }, reloaded.FlexConfiguration.PairedDeviceAddresses.Select(a => a.ToString()));
            // The report takes the audiometry settings it draws by.
            Assert.Equal(reloaded.AudiometryConfiguration.AreGraphsFullyConnected, reloaded.ReportConfiguration.AreGraphsFullyConnected);
        }

        [Fact]
        public void AMissingOrBrokenFileGivesTheDefaults()
        {
            // The constructor has removed every file, so this core holds the defaults that the
            // broken files are later compared against.
            var defaults = new ConfigurationCore();
            Assert.Equal(FieldNames.PatientId.Key, defaults.CortiConfiguration.Identifier1FieldKey);
            Assert.Equal(string.Empty, defaults.VideoOtoscopeConfiguration.PrimaryCamera);
            // The default ear is captured rather than written out, so the test does not depend on
            // which ear it is.
            var primaryEar = defaults.GeneralConfiguration.PrimaryEar;

            // Three ways a file can fail: XML that does not parse, a version the loader does not
            // know, and a root element of the wrong name; each factory below must return its
            // defaults for these rather than throw.
            File.WriteAllText(ConfigurationUtil.GeneralConfigurationFilePath, "<GeneralConfiguration><not closed");
            File.WriteAllText(ConfigurationUtil.VideoOtoscopeConfigurationFilePath, "<VideoOtoscopeConfiguration Version=\"9.9\" />");
            File.WriteAllText(ConfigurationUtil.CortiConfigurationFilePath, "<Other />");

            Assert.Equal(primaryEar, GeneralConfiguration.CreateGeneralConfiguration().PrimaryEar);
            Assert.Equal(string.Empty, VideoOtoscopeConfiguration.CreateVideoOtoscopeConfiguration().PrimaryCamera);
            Assert.Equal(FieldNames.PatientId.Key, CortiConfiguration.CreateCortiConfiguration().Identifier1FieldKey);
        }

        [Fact]
        public void AReportConfigurationStoredAsVersion10OrWithoutAVersionKeepsItsSettings()
        {
            // Save writes into the repository folder; CreateDirectory leaves an existing folder as
            // it is.
            Directory.CreateDirectory(ConfigurationUtil.IxtadorSuiteRepositoryPath);
            new ReportConfiguration { ReportFont = "Courier New", ReportBold = true }.Save();
            // The saved XML is loaded once and its Version attribute is rewritten on each pass.
            var stored = XElement.Load(ConfigurationUtil.ReportConfigurationFilePath);

            // Setting an attribute to null with XElement.SetAttributeValue removes it, so the
            // second pass stores the file with no version at all.
            foreach (var version in new[] { "1.0", null })
            {
                stored.SetAttributeValue("Version", version);
                stored.Save(ConfigurationUtil.ReportConfigurationFilePath);
                var loaded = ReportConfiguration.CreateReportConfiguration();
                Assert.Equal(("Courier New", true), (loaded.ReportFont, loaded.ReportBold));
            }
        }

        [Fact]
        public void AnAudiogramTableStoredAsVersion10Or11KeepsItsTransducer()
        {
            // Each tuple gives a stored version, the value of the older Transducer attribute, and
            // the transducer type it must be read as.
            foreach (var (version, transducer, expected) in new[] { ("1.0", "B71HighImpedance", TransducerTypes.BC), ("1.1", "FreeFieldLine", TransducerTypes.Speakers) })
            {
                // A freshly serialized default table supplies every other attribute, so only the
                // version and transducer differ from current output.
                var stored = XElement.Parse(SerializableUtil.Serialize(new AudiogramTableConfiguration()));
                stored.SetAttributeValue("Version", version);
                // The current TransducerType attribute is removed, so the only transducer value
                // left to read is the older Transducer attribute.
                stored.SetAttributeValue("TransducerType", null);
                stored.SetAttributeValue("Transducer", transducer);

                using (var source = new ObjectSource(new XmlDeserializer(stored), SuiteObjectFactory.Instance))
                {
                    // Assert.Same requires the very instance TransducerTypes.BC or
                    // TransducerTypes.Speakers, not just an equal value.
                    Assert.Same(expected, new AudiogramTableConfiguration(source).TransducerType);
                }
            }
        }

        [Fact]
        public void AMultiHzGraphConfigurationLoadedBackKeepsItsTympanometryGraphSettings()
        {
            var saved = new MultiHzTympanometryGraphConfiguration { Layout = Ear.Left, SubTestType = MultiHzSubTestType.Resonance, ProbeTone = ProbeTone.Hz1000, BaselineStatus = OnOff.Off };

            // The round trip goes through SerializableUtil.Serialize and back through the
            // constructor that reads from an ObjectSource, the same path the previous test uses
            // for stored XML.
            using (var source = new ObjectSource(new XmlDeserializer(XElement.Parse(SerializableUtil.Serialize(saved))), SuiteObjectFactory.Instance))
            {
                var loaded = new MultiHzTympanometryGraphConfiguration(source);
                Assert.Equal((Ear.Left, MultiHzSubTestType.Resonance, ProbeTone.Hz1000, OnOff.Off), (loaded.Layout, loaded.SubTestType, loaded.ProbeTone, loaded.BaselineStatus));
            }
        }

        [Fact]
        public void DisposingACopiedScreeningTableConfigurationLeavesTheOriginalsClassification()
        {
            var frequencyResponse = new ScreeningFrequencyResponseTableConfiguration();
            var testDetails = new ScreeningTestDetailsTableConfiguration();
            var hearingRange = new ScreeningHearingRangeTableConfiguration();
            // The originals' classifications are kept, and each is given a one-item AmtasPTAs list
            // to watch.
            var classifications = new[] { frequencyResponse.AudiometryClassification, testDetails.AudiometryClassification, hearingRange.AudiometryClassification };
            foreach (var classification in classifications)
            {
                classification.AmtasPTAs = new[] { new AmtasPTA() };
            }

            // Each copy is made from an original and disposed at once; a single item must remain
            // in every original list afterwards, so disposing a copy must not empty what the
            // original holds.
            new ScreeningFrequencyResponseTableConfiguration(frequencyResponse).Dispose();
            new ScreeningTestDetailsTableConfiguration(testDetails).Dispose();
            new ScreeningHearingRangeTableConfiguration(hearingRange).Dispose();

            Assert.All(classifications, c => Assert.Single(c.AmtasPTAs));
        }

        [Fact]
        public void AnOptionToggledOnACopiedConfigurationLeavesTheOriginalsOption()
        {
            var quickSin = new QuickSinConfiguration();
            var bkbSin = new BkbSinConfiguration();
            var legend = new AudiometryLegendConfiguration();
            var indicators = new AmtasQualityIndicatorsConfiguration();
            // One option is taken from each original before copying, so the asserts read the
            // originals' own option objects.
            var options = new Option[] { quickSin.ShowLabelsOptions.ShowLabels, bkbSin.ShowLabelsOptions.ShowLabels, legend.AudiometryLegendOptions.AcUnmasked, indicators.AmtasQualityIndicatorOptions.FailRates };
            // ToList fixes the selection states before any toggling; a lazy query would read them
            // after the toggles.
            var selected = options.Select(o => o.IsSelected).ToList();

            // The XOR with true flips the option on the copy only.
            new QuickSinConfiguration(quickSin).ShowLabelsOptions.ShowLabels.IsSelected ^= true;
            new BkbSinConfiguration(bkbSin).ShowLabelsOptions.ShowLabels.IsSelected ^= true;
            new AudiometryLegendConfiguration(legend).AudiometryLegendOptions.AcUnmasked.IsSelected ^= true;
            new AmtasQualityIndicatorsConfiguration(indicators).AmtasQualityIndicatorOptions.FailRates.IsSelected ^= true;

            Assert.Equal(selected, options.Select(o => o.IsSelected));
        }
    }
}
