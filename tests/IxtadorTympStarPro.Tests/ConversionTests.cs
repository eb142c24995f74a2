/*
 * Checks that session files of every schema version convert into the suite's test objects with the
 * expected values. Each test takes XML text from SessionFiles and sometimes edits it with string
 * or regex replacements to build an edge case. It deserializes the text into the version's Client
 * and, for older versions, lifts it step by step through ClientConverter (1.0 to 1.1 to 1.2.1 to
 * 2.0) before calling the converter's finders. The Assert helpers at the end hold the expectations
 * every version must meet, so a lifted file passes the same checks as a native 2.0 file.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using TestSupport;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;
using Xunit;
using One_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Zero;
using One_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_One;
using One_Two_One = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.One_Two_One;
using Two_Zero = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;

namespace IxtadorTympStarPro.Tests
{
    /// <summary>
    /// A session file of each schema version is read and converted the way the suite's tympanometer
    /// watcher does it: older versions are lifted to 2.0 first, then the finders build the tests.
    /// </summary>
    public class ConversionTests
    {
        /// <summary>
        /// The static constructor runs once, before the first test of the class touches the
        /// converter.
        /// </summary>
        static ConversionTests() => MonoWpfTypes.Register();

        [Fact]
        public void TwoZeroFileGivesDiagnosticReflexMultiHzAndWideBandTests()
        {
            // The 2.0 file holds every kind of test, so the finder for each kind runs over the
            // same client.
            var client = SessionFiles.Read<Two_Zero.Client>(SessionFiles.TwoZero());

            AssertDiagnostic(client);
            AssertReflexes(client);
            AssertMultiHz(client);
            // The contralateral ear side comes from the settings element that files from 1.1 on
            // carry.
            Assert.Equal(ContralateralEarSide.Stimulus, TympStarProConverter.FindGrowthReflex(client).Single().ContralateralEarSide);

            var wideBand = Assert.Single(TympStarProConverter.FindWideBandTympanometries(client));
            Assert.Equal(Ear.Right, wideBand.Ear);
            // The ear canal volume 1.1 is the volume of the wide band group's 226 Hz tympanogram.
            Assert.Equal(1.1, wideBand.StandardTympanometry226.EarCanalVolumeOrC1);
            // The frequency list follows the group's Frequencies element: 226, 1000 and 2000.
            Assert.Equal(new[] { 226, 1000, 2000 }, wideBand.FrequencyList);
            Assert.Equal(-20, wideBand.WbtAveragePeak.Pressure);
            Assert.Equal(0.62, wideBand.WbtAveragePeak.Absorbance);
            // These are the pressures of the two calculated absorbance blocks, 0 and -20 daPa, in
            // file order.
            Assert.Equal(new[] { 0.0, -20.0 }, wideBand.PressureList);
            // The absorbance line at 0 daPa plots the second value of each frequency.
            var mainLine = wideBand.WBAbsData.WideBandGraphLines.First(l => Equals(l.WbAbsGraphLineType, WbAbsGraphLineType.MainAbsLine));
            // The second values at 0 daPa are 0.3, 0.6 and 0.9; they are plotted as 30, 60 and 90
            // and compared after rounding to six places.
            Assert.Equal(new[] { 30.0, 60.0, 90.0 }, mainLine.XyPairs.Select(p => Math.Round(p.Y, 6)));
            // There are two norm lines, matching the two values each norm frequency holds.
            Assert.Equal(2, wideBand.WBAbsData.NormLines.Count());
            // The group's AbsData names the norm by the same id the norm element carries.
            Assert.Equal("Adult norm", wideBand.NormDatas.Single().Title);

            // 2.0 latency measurements use attributes and Argument lists, which is the layout this
            // finder reads.
            var arlt = Assert.Single(TympStarProConverter.FindArltFromRoadRunner(client));
            Assert.Equal(LatencyMeasurementType.Norris, arlt.MeasurementType);
            Assert.Equal(8, arlt.NumberAveraged);
            var latency = Assert.Single(arlt.LatencyResults);
            // P1's Time of 60 is kept, not its absolute time of 100.
            Assert.Equal(60, latency.Time);
            // The ResponseSide argument On becomes StimulusEvent.On.
            Assert.Equal(StimulusEvent.On, latency.TimeFrom);
            // The Rise value of 140 becomes the single calculated result.
            Assert.Equal(140, Assert.Single(arlt.CalculatedResults).Time);

            var patient = TympStarProConverter.FindPatientDemographics(client);
            Assert.Equal("Lovelace", (string)patient.LastName);
            // Unspecified comes straight from the 2.0 file's Gender element.
            Assert.Equal(Gender.Unspecified, patient.Gender);
            // The report is written with surrounding spaces and comes back trimmed.
            Assert.Equal("Good seal", TympStarProConverter.FindSessionInfo(client).Comments);
        }

        [Fact]
        public void TwoZeroFileGivesScreeningAndEustachianTubeTests()
        {
            var client = SessionFiles.Read<Two_Zero.Client>(SessionFiles.TwoZero());

            // The screening comes from the screener data set, which only 2.0 files carry.
            var screening = Assert.Single(TympStarProConverter.FindScreenings(client));
            Assert.Equal(Ear.Left, screening.Ear);
            // The screener's volume of 0.88 is kept as written, with no rounding.
            Assert.Equal(0.88, screening.EarCanalVolumeOrC1);
            // Files from 1.2.1 on set the screener's gradient to TympWidth, which shows as
            // TympWithDaPa, while diagnostic tympanograms use Ratio.
            Assert.Equal(GradientStatus.TympWithDaPa, screening.GradientStatus);
            // The peak pressure -50 is the first field of the screener tympanogram's peak.
            Assert.Equal(-50, screening.Lines.Single().PeakPressure.Value);
            // One reflex per group, at the level of its first reading.
            var screeningReflex = screening.ScreeningReflexs.Single();
            Assert.Equal("90", screeningReflex.Intensity);
            // The screener's reflex group is the growth group with Contra in place of Ipsi, which
            // gives Contralateral.
            Assert.Equal(ScreeningStimulusEarStatus.Contralateral, screeningReflex.StimulusEarStatus);
            Assert.Equal(Stimulus.Tone1000Hz, screeningReflex.ReflexFrequency);

            var intact = Assert.Single(TympStarProConverter.FindEtfIntact(client));
            // The volume 0.96 is rounded to one decimal, giving 1.0.
            Assert.Equal(1.0, intact.EarCanalVolumeOrC1);
            var intactLine = intact.Lines.Single();
            Assert.Equal(SweepDirection.NegativeToPositive, intactLine.SweepDirection);
            // The volume gradient of 2.6 is expected as 2 here.
            Assert.Equal(2, intactLine.Gradient);
            // The shift of -35.7 daPa is expected as -35.
            Assert.Equal(-35, intactLine.EtfShifts.Single().Pressure.Value);

            var perforated = Assert.Single(TympStarProConverter.FindEtfPerforated(client));
            Assert.Equal(Ear.Left, perforated.Ear);
            // A duration of 30 seconds becomes a timebase of 30000 ms.
            Assert.Equal(30000, perforated.Timebase.Value);
            Assert.Equal(400, perforated.MaximumPressure.Value);
            // Point times of 1500 and 3000 ms are plotted in seconds. Skip(1) leaves out the first
            // point, at 0.
            Assert.Equal(new[] { 1.5, 3.0 }, perforated.XyPairs.Skip(1).Select(p => p.X));
            // Open and close values come from OpenPoints and ClosedPoints: the first opening at
            // 1500 ms, the second opening at 280 daPa and the first closing at 150 daPa.
            Assert.Equal(1500, perforated.OpenTime1.Value);
            Assert.Equal(280, perforated.OpenPressure2.Value);
            Assert.Equal(150, perforated.ClosePressure1.Value);

            var patulous = Assert.Single(TympStarProConverter.FindEtfPatulous(client));
            // The Yes result is the patulous group's ReflexResult.
            Assert.Equal(ReflexTestResults.Yes, patulous.ReflexTestResult);
            // Points up to 1000 ms are shown in seconds, as 0, 0.5 and 1.0, on an axis that ends
            // at 30.
            Assert.Equal(30, patulous.XAxisMaximum);
            var patulousData = patulous.EtfPatulousData.Single();
            // The test condition's abbreviated label is read from its attribute.
            Assert.Equal("NB", patulousData.PatulousTestConditionType.AbbreviatedLabel);
            Assert.Equal(new[] { 0.0, 0.5, 1.0 }, patulousData.Points.Select(p => p.Time));
        }

        [Fact]
        public void OneTwoOneFileIsLiftedToTwoZero()
        {
            var clientOne = SessionFiles.Read<One_Two_One.Client>(SessionFiles.OneTwoOne());
            // ConvertToTwoZero lifts the 1.2.1 client so the same 2.0 finders and helpers apply.
            var client = ClientConverter.ConvertToTwoZero(clientOne);

            AssertDiagnostic(client);
            AssertReflexes(client);
            AssertMultiHz(client);
            Assert.Equal(ContralateralEarSide.Stimulus, TympStarProConverter.FindGrowthReflex(client).Single().ContralateralEarSide);

            // Latency is read from the 1.2.1 client itself, whose measurements use the element
            // layout with Time and TimeFromStimulus. Its values match the 2.0 case.
            var arlt = Assert.Single(TympStarProConverter.FindArltFromTSP1(clientOne));
            Assert.Equal(LatencyMeasurementType.Norris, arlt.MeasurementType);
            Assert.Equal(60, Assert.Single(arlt.LatencyResults).Time);
            Assert.Equal(140, Assert.Single(arlt.CalculatedResults).Time);
        }

        [Fact]
        public void OneOneFileIsLiftedThroughOneTwoOne()
        {
            // A 1.1 file has no multi-frequency set, so AssertMultiHz is not called.
            var clientOne = ClientConverter.ConvertToOneTwoOne(SessionFiles.Read<One_One.Client>(SessionFiles.OneOne()));
            var client = ClientConverter.ConvertToTwoZero(clientOne);

            AssertDiagnostic(client);
            AssertReflexes(client);
        }

        [Fact]
        public void OneZeroFileIsLiftedStepByStep()
        {
            // A 1.0 file is lifted through each version in turn. It has neither latency nor
            // multi-frequency data, so only diagnostic and reflex checks apply.
            var clientOne = ClientConverter.ConvertToOneTwoOne(ClientConverter.ConvertToOneOne(SessionFiles.Read<One_Zero.Client>(SessionFiles.OneZero())));
            var client = ClientConverter.ConvertToTwoZero(clientOne);

            AssertDiagnostic(client);
            AssertReflexes(client);
            // The gender is carried unchanged through three conversions.
            Assert.Equal("Female", client.Gender.ToString());
        }

        [Fact]
        public void ReflexThatFailedWithoutReadingsKeepsItsRecord()
        {
            // Only the first growth group's Items are emptied. IndexOf finds the first
            // ReflexDataGroup, which sits in the test data set ahead of the screener's copy.
            var xml = SessionFiles.TwoZero();
            var items = xml.IndexOf("<Items>", xml.IndexOf("<ReflexDataGroup "));
            // Keeps the text before <Items> and after the matching </Items>, with an empty Items
            // element between them.
            xml = xml.Substring(0, items) + "<Items />" + xml.Substring(xml.IndexOf("</Items>", items) + "</Items>".Length);
            // This string appears only where ReflexTiming follows, that is, in growth groups.
            // Replace changes every copy, including the screener's, to Error.
            xml = xml.Replace("<ReflexResult>Yes</ReflexResult><AutoSequence>false</AutoSequence><ReflexTiming>", "<ReflexResult>Error</ReflexResult><AutoSequence>false</AutoSequence><ReflexTiming>");

            var growth = Assert.Single(TympStarProConverter.FindGrowthReflex(SessionFiles.Read<Two_Zero.Client>(xml)));

            // With no readings, the group still yields one marked threshold with the Error result
            // and no traces.
            var threshold = Assert.Single(growth.Reflexes);
            Assert.True(threshold.Marked);
            Assert.Equal(ReflexTestResults.ERROR, threshold.ReflexResult);
            Assert.Empty(threshold.Traces);
            // No reading supplies a pressure, so the pressure stays 0.
            Assert.Equal(0, growth.Pressure.Value);
        }

        [Fact]
        public void ReflexWithAThreeFieldPeakKeepsItsRecord()
        {
            // Drops the intensity field from the threshold reading's peak; the reading's points
            // keep their four fields.
            var xml = SessionFiles.TwoZero().Replace("<Peak>500,0.05,3,95</Peak>", "<Peak>500,0.05,3</Peak>");

            var growth = Assert.Single(TympStarProConverter.FindGrowthReflex(SessionFiles.Read<Two_Zero.Client>(xml)));

            // The unreadable peak adds no trace; the curve stays.
            var threshold = growth.Reflexes.Single(r => r.Marked);
            Assert.Empty(threshold.Traces);
            // The reading's three points remain.
            Assert.Equal(3, threshold.XyPairs.Count());
        }

        [Fact]
        public void DecayRecordingPastSixtySecondsGetsATimeBaseThatCoversIt()
        {
            // Moves the decay reading's last point from 10000 to 61000 ms; the reading's OnTime
            // stays 10000.
            var xml = SessionFiles.TwoZero().Replace("10000,0.05,1,100</Points>", "61000,0.05,1,100</Points>");

            // A recording that ends at 61000 ms is expected to get a 75000 ms timebase.
            Assert.Equal(75000, Assert.Single(TympStarProConverter.FindDecayReflex(SessionFiles.Read<Two_Zero.Client>(xml))).Timebase.Value);
        }

        [Fact]
        public void FlatTympanogramsWithoutPeaksKeepTheirTests()
        {
            // The non-greedy match removes each Peaks element on its own and leaves every Points
            // list intact. The text has no line breaks, so . spans each element.
            var client = SessionFiles.Read<Two_Zero.Client>(Regex.Replace(SessionFiles.TwoZero(), "<Peaks>.*?</Peaks>", "<Peaks />"));

            // Each test keeps its curve, with no summary peak.
            var line = Assert.Single(TympStarProConverter.FindDiagnosticTympanometries(client)).Lines.Single();
            Assert.Null(line.PeakPressure);
            // All six readable points remain without a peak.
            Assert.Equal(6, line.XyPairs.Count());
            Assert.Null(Assert.Single(TympStarProConverter.FindScreenings(client)).Lines.Single().PeakPressure);
            Assert.Null(Assert.Single(TympStarProConverter.FindEtfIntact(client)).Lines.Single().PeakPressure);
            Assert.Null(Assert.Single(TympStarProConverter.FindWideBandTympanometries(client)).StandardTympanometry226.Lines.Single().PeakPressure);
            var multiHz = Assert.Single(TympStarProConverter.FindMultiHzTympanometries(client));
            Assert.Null(multiHz.StandardTympanometry.Lines.Single().PeakPressure);
            // Resonance and saved tympanograms still take their tone from their Frequency
            // elements, not from a peak.
            Assert.Equal(MultiHzProbeTone.Hz700, multiHz.ResonanceTympanometry.MultiHzProbeTone);
            Assert.Equal(MultiHzProbeTone.Hz700, multiHz.SavedTympanometries.Single().MultiHzProbeTone);
        }

        [Fact]
        public void WideBandGroupWithOnlyAnInfantProbeToneAndNoNormsConverts()
        {
            // Moves the wide band group's only tympanogram from 226 Hz to 1000 Hz. WideBandSet
            // renamed its TestType, so this string matches nowhere else.
            var xml = SessionFiles.TwoZero().Replace("226Hz</ProbeToneFrequency><TestType>WideBand", "1000Hz</ProbeToneFrequency><TestType>WideBand");
            // Removing TympData and WbNorms leaves the group without its 226 Hz display setting
            // and without norms.
            xml = Regex.Replace(Regex.Replace(xml, "<TympData>.*?</TympData>", ""), "<WbNorms>.*?</WbNorms>", "");

            var wideBand = Assert.Single(TympStarProConverter.FindWideBandTympanometries(SessionFiles.Read<Two_Zero.Client>(xml)));
            // Without a 226 Hz tympanogram there is no standard tympanometry.
            Assert.Null(wideBand.StandardTympanometry226);
            // The average peak's volume is 0 once the 226 Hz tympanogram is gone.
            Assert.Equal(0, wideBand.WbtAveragePeak.EarCanalVolumeOrC1);
            Assert.Empty(wideBand.NormDatas);
        }

        [Fact]
        public void TympanogramWidthGradientTakesThePressureGradient()
        {
            // Ratio in the tympanometry settings and Off in the wide band set both become
            // TympWidth, matching the screener setting already in the file.
            var xml = SessionFiles.TwoZero().Replace("<Gradient>Ratio</Gradient>", "<Gradient>TympWidth</Gradient>").Replace("<Gradient>Off</Gradient>", "<Gradient>TympWidth</Gradient>");
            var client = SessionFiles.Read<Two_Zero.Client>(xml);

            // Under TympWidth the gradient is the PressureGradient field: 85 for the tympanograms
            // TympGroup writes, 90 for ETF intact and 80 for the wide band tympanogram.
            Assert.Equal(85, Assert.Single(TympStarProConverter.FindDiagnosticTympanometries(client)).Lines.Single().Gradient);
            Assert.Equal(85, Assert.Single(TympStarProConverter.FindScreenings(client)).Lines.Single().Gradient);
            Assert.Equal(90, Assert.Single(TympStarProConverter.FindEtfIntact(client)).Lines.Single().Gradient);
            Assert.Equal(80, Assert.Single(TympStarProConverter.FindWideBandTympanometries(client)).StandardTympanometry226.Lines.Single().Gradient);
        }

        /// <summary>
        /// Checks the marked right-ear diagnostic group, which every version carries.
        /// </summary>
        private static void AssertDiagnostic(Two_Zero.Client client)
        {
            // Of two groups only the marked one is imported.
            var tymp = Assert.Single(TympStarProConverter.FindDiagnosticTympanometries(client));
            Assert.Equal(Ear.Right, tymp.Ear);
            Assert.Equal(ProbeTone.Hz226, tymp.ProbeTone);
            // The volume 1.24 is rounded to one decimal.
            Assert.Equal(1.2, tymp.EarCanalVolumeOrC1);
            // The axis limits come from DataScaling: x runs from -400 to 200 and y up to 1.5, with
            // ticks 200 apart at -400, -200, 0 and 200.
            Assert.Equal(-400, tymp.XAxisMinimum);
            Assert.Equal(1.5, tymp.YAxisMaximum);
            Assert.Equal(200, tymp.XAxisTickInterval);
            Assert.Equal(GradientStatus.RatioMl, tymp.GradientStatus);
            Assert.Equal("Dr Quinn", tymp.ExaminerName);
            var line = Assert.Single(tymp.Lines);
            // The peak -20,0.82,12 gives a pressure of -20 daPa and a compliance of 0.82.
            Assert.Equal(0.82, line.PeakCompliance);
            Assert.Equal(-20, line.PeakPressure.Value);
            // Under the Ratio setting the gradient is the VolumeGradient, 0.31.
            Assert.Equal(0.31, line.Gradient);
            // A SweepRate of 200 gives 200 daPa per second.
            Assert.Equal(PressureRate._200DaPaSec, line.PressureRate);
            Assert.Equal("A", line.TympanogramTypeY);
            Assert.Equal("d", line.TympanogramSubTypeY);
            Assert.Equal("1B1G", line.TympanogramTypeBg);
            // The unreadable last point is dropped.
            Assert.Equal(6, line.XyPairs.Count());
        }

        /// <summary>
        /// Checks the growth and decay groups, which every version carries.
        /// </summary>
        private static void AssertReflexes(Two_Zero.Client client)
        {
            var growth = Assert.Single(TympStarProConverter.FindGrowthReflex(client));
            Assert.Equal(Ear.Right, growth.Ear);
            Assert.Equal(ReflexTestResults.Yes, growth.ReflexResult);
            // Both readings become reflexes. The marked one is the reading whose Guid the group
            // names as its Threshold.
            Assert.Equal(2, growth.Reflexes.Count());
            var threshold = growth.Reflexes.Single(r => r.Marked);
            // The trace intensity 95 is the fourth field of the threshold's peak.
            Assert.Equal(95, threshold.Traces.Single().Intensity.Value);
            Assert.Equal(Stimulus.Tone1000Hz, threshold.Activator);
            // An Ipsi stimulus ear with a Pulsed type gives PulsedIpsilateral.
            Assert.Equal(StimulusEarStatus.PulsedIpsilateral, threshold.StimulusEarStatus);
            // The axis maxima come from the reflex settings' 226 Hz scalings, 30000 and 0.32.
            Assert.Equal(30000, threshold.XAxisMaximum);
            Assert.Equal(0.32, threshold.YAxisMaximum);
            Assert.Equal(3, threshold.XyPairs.Count());
            // The growth pressure is the readings' -20 daPa.
            Assert.Equal(-20, growth.Pressure.Value);

            var decay = Assert.Single(TympStarProConverter.FindDecayReflex(client));
            Assert.Equal(Ear.Left, decay.Ear);
            // The 50% decay time is the first field of the Decay element, 6500.
            Assert.Equal(6500, decay.FiftyPercentDecayTime.Value);
            Assert.Equal(100, decay.Traces.Single().Intensity.Value);
            // A Contra stimulus ear with no StimulusType element gives SteadyContralateral.
            Assert.Equal(StimulusEarStatus.SteadyContralateral, decay.StimulusEarStatus);
        }

        /// <summary>
        /// Checks the multi-frequency group, which files carry from 1.2.1 on.
        /// </summary>
        private static void AssertMultiHz(Two_Zero.Client client)
        {
            var multiHz = Assert.Single(TympStarProConverter.FindMultiHzTympanometries(client));
            Assert.Equal(SuiteClientAge.Infant, multiHz.ClientAge);
            // Raw tympanograms keep file order: 226 Hz, then 700 Hz.
            Assert.Equal(new[] { MultiHzProbeTone.Hz226, MultiHzProbeTone.Hz700 }, multiHz.MultiHzRawTympanometries.Select(r => r.MultiHzProbeTone));
            Assert.Equal(0.8, multiHz.StandardTympanometry.Lines.Single().PeakCompliance);
            // Resonance and saved tympanograms take their probe tone from their Frequency element,
            // 700.
            Assert.Equal(MultiHzProbeTone.Hz700, multiHz.ResonanceTympanometry.MultiHzProbeTone);
            Assert.Equal(MultiHzProbeTone.Hz700, multiHz.SavedTympanometries.Single().MultiHzProbeTone);
            // The delta line holds the peak minus the first point per probe tone: 0.5 and 1.1.
            Assert.Equal(new[] { 0.5, 1.1 }, multiHz.Delta.Lines.First().XyPairs.Select(p => Math.Round(p.Y, 6)));
            // The phase delta line plots each tone at its own frequency too.
            Assert.Equal(new[] { 226.0, 700.0 }, multiHz.Delta.Lines.ElementAt(1).XyPairs.Select(p => p.X));
        }
    }
}
