/*
 * Converts one ear's tympanometry tests to and from an AcousticImpedanceCompleteMeasurement, and
 * turns that measurement into XML bytes and back. GetTests reads a measurement through the
 * NoahToSuiteImpedance extractors and stamps every result with the caller's date and ear.
 * CreateFormat500 works the other way. It collects one ear's tests from a session, converts them
 * with SuiteToNoahImpedance and fills limited tympanogram and reflex slots in a fixed priority
 * order. GetBlob serializes a measurement only when HasTests finds content in it, and Deserialize
 * parses such bytes back. The static tables pair device enums and frequency strings with the
 * suite's enums.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;

namespace ValbeLia.IxtadorSuite.Noah.Impedance
{
    public static class ImpedanceDataConverter
    {
        /// <summary>
        /// Frequencies in hertz written as strings; they are the string keys of ProbeToneMap and
        /// StimulusStringMap below.
        /// </summary>
        private static readonly string String226 = "226";
        private static readonly string String1000 = "1000";
        private static readonly string String678 = "678";
        private static readonly string String250 = "250";
        private static readonly string String500 = "500";
        private static readonly string String2000 = "2000";
        private static readonly string String4000 = "4000";
        /// <summary>
        /// Pairs each signal output side with the screening ear status of the same name; there are
        /// two entries, one for each side.
        /// </summary>
        public static readonly Tuple<SignalOutput_Type, ScreeningStimulusEarStatus>[] ScreeningStimulusEarStatusMap = { new Tuple<SignalOutput_Type, ScreeningStimulusEarStatus>(SignalOutput_Type.Ipsilateral, ScreeningStimulusEarStatus.Ipsilateral), new Tuple<SignalOutput_Type, ScreeningStimulusEarStatus>(SignalOutput_Type.Contralateral, ScreeningStimulusEarStatus.Contralateral) };
        public static readonly Tuple<string, ProbeTone>[] ProbeToneMap = { new Tuple<string, ProbeTone>(String226, ProbeTone.Hz226), new Tuple<string, ProbeTone>(String678, ProbeTone.Hz678), new Tuple<string, ProbeTone>(String1000, ProbeTone.Hz1000) };
        /// <summary>
        /// The SignalType_Type side is not unique: PureTone appears five times, once for each tone
        /// frequency. Only the Stimulus side identifies a single entry, and StimulusStringMap pairs
        /// those same five tones with their frequency strings.
        /// </summary>
        public static readonly List<Tuple<SignalType_Type, Stimulus>> StimulusMap = new List<Tuple<SignalType_Type, Stimulus>>() { new Tuple<SignalType_Type, Stimulus>(SignalType_Type.BroadBandNoise, Stimulus.BroadBandNoise), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.HighPassNoise, Stimulus.HighBandNoise), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.LowPassNoise, Stimulus.LowBandNoise), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.MultiTone, Stimulus.MultiTone), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.NarrowBandNoise, Stimulus.NarrowBandNoise), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.PureTone, Stimulus.Tone250Hz), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.PureTone, Stimulus.Tone500Hz), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.PureTone, Stimulus.Tone1000Hz), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.PureTone, Stimulus.Tone2000Hz), new Tuple<SignalType_Type, Stimulus>(SignalType_Type.PureTone, Stimulus.Tone4000Hz) };
        public static readonly List<Tuple<string, Stimulus>> StimulusStringMap = new List<Tuple<string, Stimulus>>() { new Tuple<string, Stimulus>(String250, Stimulus.Tone250Hz), new Tuple<string, Stimulus>(String500, Stimulus.Tone500Hz), new Tuple<string, Stimulus>(String1000, Stimulus.Tone1000Hz), new Tuple<string, Stimulus>(String2000, Stimulus.Tone2000Hz), new Tuple<string, Stimulus>(String4000, Stimulus.Tone4000Hz) };
        /// <summary>
        /// This mapping collapses several ear statuses into one output. Both ipsilateral statuses
        /// give Ipsilateral, and all three contralateral statuses give Contralateral, so an output
        /// value cannot be mapped back to a single status.
        /// </summary>
        public static readonly List<Tuple<StimulusEarStatus, SignalOutput_Type>> SignalOutputTypeMap = new List<Tuple<StimulusEarStatus, SignalOutput_Type>>() { new Tuple<StimulusEarStatus, SignalOutput_Type>(StimulusEarStatus.Ipsilateral, SignalOutput_Type.Ipsilateral), new Tuple<StimulusEarStatus, SignalOutput_Type>(StimulusEarStatus.IpsilateralNone, SignalOutput_Type.Ipsilateral), new Tuple<StimulusEarStatus, SignalOutput_Type>(StimulusEarStatus.SteadyContralateral, SignalOutput_Type.Contralateral), new Tuple<StimulusEarStatus, SignalOutput_Type>(StimulusEarStatus.PulsedContralateral, SignalOutput_Type.Contralateral), new Tuple<StimulusEarStatus, SignalOutput_Type>(StimulusEarStatus.ContralateralNone, SignalOutput_Type.Contralateral) };
        public static readonly List<Tuple<ScreeningStimulusEarStatus, SignalOutput_Type>> ScreenerSignalOutputTypeMap = new List<Tuple<ScreeningStimulusEarStatus, SignalOutput_Type>>() { new Tuple<ScreeningStimulusEarStatus, SignalOutput_Type>(ScreeningStimulusEarStatus.Ipsilateral, SignalOutput_Type.Ipsilateral), new Tuple<ScreeningStimulusEarStatus, SignalOutput_Type>(ScreeningStimulusEarStatus.Contralateral, SignalOutput_Type.Contralateral) };

        /// <summary>
        /// Results are ordered as tympanograms, reflex growth tests, decay tests, then the intact
        /// and the perforated Eustachian tube test. The tympanogram extractor receives the date and
        /// source flag but not the ear, so the ear is applied only by the loop at the end.
        /// </summary>
        public static List<Tympanometry> GetTests(AcousticImpedanceCompleteMeasurement noahSession, DateTime createDate, Ear ear, bool isFromIxtadorSuite)
        {
            var tests = new List<Tympanometry>();
            tests.AddRange(NoahToSuiteImpedance.ExtractTympanogram(noahSession, createDate, isFromIxtadorSuite));
            tests.AddRange(NoahToSuiteImpedance.ExtractReflexGrowth(noahSession, ear));
            tests.AddRange(NoahToSuiteImpedance.ExtractDecayReflexes(noahSession, ear));

            // Each Eustachian tube extractor yields a single test or null, and null is skipped so
            // the list holds no empty entries.
            var etfIntact = NoahToSuiteImpedance.ExtractEtfIntact(noahSession);
            if (etfIntact != null)
            {
                tests.Add(etfIntact);
            }

            var etfPerforated = NoahToSuiteImpedance.ExtractEtfPerforated(noahSession);
            if (etfPerforated != null)
            {
                tests.Add(etfPerforated);
            }

            // This overwrites the CreationDate and Ear of every test, including any values the
            // extractors set, so all results share the caller's date and ear.
            foreach (var test in tests)
            {
                test.CreationDate = createDate;
                test.Ear = ear;
            }

            return tests;
        }

        /// <summary>
        /// Tympanogram slots are filled with all diagnostic tests first, then wideband tests, then
        /// screening tests, until SuiteToNoahImpedanceHelper.MaxTympanogramTests is reached. The
        /// wideband and screening tests are added only for probe frequencies not yet present.
        /// Reflex slots are filled with growth tests, then new screening reflexes, then decay
        /// tests, up to MaxReflexTests.
        /// </summary>
        public static AcousticImpedanceCompleteMeasurement CreateFormat500(ISession<Test> suiteSession, Ear ear)
        {
            var complete = new AcousticImpedanceCompleteMeasurement();

            var diagTympTests = new List<TympanogramTest_Type>();
            var diagTests = suiteSession.FindTests<DiagnosticTympanometry>(x => Equals(x.Ear, ear));
            if (diagTests.Any())
            {
                diagTympTests = SuiteToNoahImpedance.TympanogramTests(diagTests);
            }

            var wbTympTests = new List<TympanogramTest_Type>();
            var wbTests = suiteSession.FindTests<WideBandTympanometry>(x => Equals(x.Ear, ear));

            var wbTyms = new List<DiagnosticTympanometry>();
            if (wbTests.Any())
            {
                // Only the standard tympanometries of the first wideband test found for the ear
                // are converted.
                var sTym = wbTests[0].WideBandStandardTympanometries.ToList();

                foreach (var sTest in sTym)
                {
                    // Probe tones other than 226, 678 and 1000 Hz are dropped; these are the three
                    // tones listed in ProbeToneMap.
                    if (!Equals(sTest.ProbeTone, ProbeTone.Hz226) &&
                        !Equals(sTest.ProbeTone, ProbeTone.Hz678) &&
                        !Equals(sTest.ProbeTone, ProbeTone.Hz1000))
                    {
                        continue;
                    }
                    // Each wideband curve is rebuilt as a DiagnosticTympanometry so that the same
                    // TympanogramTests conversion used for diagnostic tests can handle it.
                    var newTest = new DiagnosticTympanometry(){
                        CreationDate = sTest.CreationDate,
                        Ear = sTest.Ear,
                        ProbeTone = sTest.ProbeTone,
                        EarCanalVolumeOrC1 = sTest.EarCanalVolumeOrC1,
                        StartPressure = sTest.StartPressure,
                        InstrumentDescription = sTest.InstrumentDescription,
                        InstrumentSerialNumber = sTest.InstrumentSerialNumber,
                        OriginatingDevice = sTest.OriginatingDevice,
                        ProbeSerialNumber = sTest.ProbeSerialNumber,
                        ExaminerName = sTest.ExaminerName,
                        Reliability = sTest.Reliability,
                        InstrumentCalibrationDate = sTest.InstrumentCalibrationDate,
                        GradientStatus = sTest.GradientStatus,
                        AdmittanceStatus = sTest.AdmittanceStatus,
                        BaselineStatus = sTest.BaselineStatus,
                        OrigBaselineStatus = sTest.OrigBaselineStatus,
                        YAxisMinimum = sTest.YAxisMinimum,
                        YAxisMaximum = sTest.YAxisMaximum,
                        BaselineConfiguration = sTest.BaselineConfiguration
                    };

                    // The line list may be null or empty, and in that case the test is still added
                    // with no lines.
                    var line = sTest.Lines?.ToList();
                    if (line != null && line.Count > 0)
                    {
                        for (var i = 0; i < line.Count; i++)
                        {
                            var newLine = new DiagnosticLine()
                            {
                                TestDateTime = line[i].TestDateTime,
                                Volume = line[i].Volume,
                                VolumeGradient = line[i].VolumeGradient,
                                PressureGradient = line[i].PressureGradient,
                                GradientStatus = line[i].GradientStatus,
                                Gradient = line[i].Gradient,
                                AdmittanceStatus = line[i].AdmittanceStatus,
                                PeakCompliance = line[i].PeakCompliance,
                                PeakPressure = line[i].PeakPressure,
                                PressureRange = line[i].PressureRange,
                                PressureRate = line[i].PressureRate,
                                SweepDirection = line[i].SweepDirection,
                                TympanogramTypeY = line[i].TympanogramTypeY,
                                TympanogramSubTypeY = line[i].TympanogramSubTypeY,
                                TympanogramTypeBg = line[i].TympanogramTypeBg
                            };

                            // Peaks are optional on a line, and each peak is copied through the
                            // TympanometryPeak constructor rather than shared.
                            var peaks = line[i]?.Peaks?.ToList();
                            if (peaks != null && peaks.ToList().Count > 0)
                            {
                                foreach (var peak in peaks)
                                {
                                    newLine.Add(new TympanometryPeak(peak));
                                }
                            }
                            
                            // Each curve point is rebuilt from its x, y and phase values and
                            // appended in the original order.
                            var xyPairs = line[i].XyPairs.ToList();
                            foreach (var pair in xyPairs)
                            {
                                var x = pair.X;
                                var y = pair.Y;
                                var phase = pair.Phase;
                                var xyPair = new XyPair(x, y, phase);
                                newLine.Add(xyPair);
                            }

                            newTest.Add(newLine);
                        }
                    }

                    wbTyms.Add(newTest);
                }
                wbTympTests = SuiteToNoahImpedance.TympanogramTests(wbTyms);
            }
            
            // Despite its name, this list holds the converted screening tympanograms, which have
            // the lowest priority. sc500Tests is reused below for the screening reflexes.
            var diagTympTestsFinal = new List<TympanogramTest_Type>();
            var sc500Tests = suiteSession.FindTests<ScreeningTympanometry>(x => Equals(x.Ear, ear));
            if (sc500Tests.Any())
            {
                diagTympTestsFinal = SuiteToNoahImpedance.TympanogramTests(sc500Tests);
            }

            var tympTests = new List<TympanogramTest_Type>();
            tympTests.AddRange(diagTympTests);
            // Diagnostic tests were added without any frequency check. If they already fill every
            // slot, the wideband and screening tests are skipped.
            if (tympTests.Count < SuiteToNoahImpedanceHelper.MaxTympanogramTests)
            {

                // Where is evaluated lazily, so each candidate is checked against the list as it
                // stands at that moment. For example, with a diagnostic 226 Hz test already
                // present and wideband tests at 226 and 1000 Hz, only the 1000 Hz test is added.
                foreach (var x in wbTympTests.Where(x => !tympTests.Any(y => y.MeasurementCondition.ProbeFrequency == x.MeasurementCondition.ProbeFrequency)))
                {
                    tympTests.Add(x);
                    if (tympTests.Count == SuiteToNoahImpedanceHelper.MaxTympanogramTests)
                    {
                        break;
                    }
                }

                foreach (var x in diagTympTestsFinal.Where(x => !tympTests.Any(y => y.MeasurementCondition.ProbeFrequency == x.MeasurementCondition.ProbeFrequency)))
                {
                    tympTests.Add(x);
                    if (tympTests.Count == SuiteToNoahImpedanceHelper.MaxTympanogramTests)
                    {
                        break;
                    }
                }
            }

            // The array stays null when there are no tympanograms, which HasTests treats the same
            // as an empty array.
            if (tympTests.Any())
            {
                complete.TympanogramTest = tympTests.ToArray();
            }

            var reflexTests = new List<ReflexTest_Type>();
            var rtests = SuiteToNoahImpedance.ReflexTests(suiteSession.FindTests<ReflexGrowthTympanometry>(x => Equals(x.Ear, ear)));
            if (rtests != null)
            {
                // TakeWhile checks the count before each element, so enumeration stops as soon as
                // MaxReflexTests growth tests are taken.
                foreach (var test in rtests.TakeWhile(r => reflexTests.Count() < SuiteToNoahImpedanceHelper.MaxReflexTests))
                {
                    reflexTests.Add(test);
                }
            }
            // A screening reflex is added only when no entry already has the same probe frequency,
            // stimulus frequency and signal output. Growth tests therefore win over screening
            // results for identical conditions.
            if (sc500Tests.Any() && reflexTests.Count() < SuiteToNoahImpedanceHelper.MaxReflexTests)
            {
                var sTst = SuiteToNoahImpedance.ReflexTests(sc500Tests);
                foreach (var x in sTst.Where(x => !reflexTests.Any(r => r.ImpedanceMeasurementCondition.ProbeFrequency == x.ImpedanceMeasurementCondition.ProbeFrequency && r.ImpedanceMeasurementCondition.Frequency == x.ImpedanceMeasurementCondition.Frequency && r.ImpedanceMeasurementCondition.SignalOutput == x.ImpedanceMeasurementCondition.SignalOutput)))
                {
                    reflexTests.Add(x);
                    if (reflexTests.Count() == SuiteToNoahImpedanceHelper.MaxReflexTests)
                    {
                        break;
                    }
                }
            }

            // Decay tests take only the slots that remain, and unlike screening reflexes they are
            // not filtered for duplicate conditions.
            if (reflexTests.Count() < SuiteToNoahImpedanceHelper.MaxReflexTests)
            {
                var dtest = SuiteToNoahImpedance.ReflexDecayTests(suiteSession.FindTests<DecayTympanometry>(x => Equals(x.Ear, ear)));
                if (dtest != null)
                {
                    foreach (var d in dtest.TakeWhile(d => reflexTests.Count() < SuiteToNoahImpedanceHelper.MaxReflexTests))
                    {
                        reflexTests.Add(d);
                    }
                }
            }
            if (reflexTests.Any())
            {
                complete.ReflexTest = reflexTests.ToArray();
            }

            // Only the first Eustachian tube test of each kind for the ear is converted, and
            // FirstOrDefault passes null when the session has none.
            var eTfIntactTests = suiteSession.FindTests<EtfIntactTympanometry>(x => Equals(x.Ear, ear));
            complete.EustachianTubeFunctionIntactEarDrumTest =
                SuiteToNoahImpedance.EtfIntactTest(eTfIntactTests.FirstOrDefault());

            var eTfPerfTests = suiteSession.FindTests<EtfPerforatedTympanometry>(x => Equals(x.Ear, ear));
            complete.EustachianTubeFunctionPerforatedEarDrumTest =
                SuiteToNoahImpedance.EtfPerfTest(eTfPerfTests.FirstOrDefault());

            return complete;
        }

        /// <summary>
        /// The XmlWriter from AppendChild writes straight into the document. Disposing it at the
        /// end of the using block commits the written nodes, so the document is read only after
        /// that.
        /// </summary>
        public static XmlDocument Serialize(AcousticImpedanceCompleteMeasurement session)
        {
            var doc = new XmlDocument();
            using (var writer = doc.CreateNavigator().AppendChild())
            {
                var serializer = new XmlSerializer(typeof(AcousticImpedanceCompleteMeasurement));
                serializer.Serialize(writer, session);
            }
            return doc;
        }

        /// <summary>
        /// The bytes are parsed as XML into the measurement type. Malformed XML or an unexpected
        /// root element makes XmlSerializer throw InvalidOperationException, which is not caught
        /// here.
        /// </summary>
        public static AcousticImpedanceCompleteMeasurement Deserialize(byte[] data)
        {
            AcousticImpedanceCompleteMeasurement complete;
            using (var reader = new MemoryStream(data))
            {
                using (var xml = XmlReader.Create(reader))
                {
                    var serializer = new XmlSerializer(typeof(AcousticImpedanceCompleteMeasurement));
                    complete = (AcousticImpedanceCompleteMeasurement)serializer.Deserialize(xml);
                }
            }
            return complete;
        }

        /// <summary>
        /// Returns null rather than an empty document when HasTests finds nothing. Otherwise it
        /// returns the document's OuterXml encoded as UTF-8, which Deserialize can read back.
        /// </summary>
        public static byte[] GetBlob(AcousticImpedanceCompleteMeasurement session)
        {
            if (!HasTests(session))
            {
                return null;
            }
            var doc = Serialize(session);
            return Encoding.UTF8.GetBytes(doc.OuterXml);
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, each test array counts only when it is non-null
        /// and non-empty. Either Eustachian tube test counts as soon as it is not null.
        /// </summary>
        private static bool HasTests(AcousticImpedanceCompleteMeasurement session)
        {
            return session.EustachianTubeFunctionIntactEarDrumTest != null
                   || session.EustachianTubeFunctionPerforatedEarDrumTest != null
                   || session.ReflexTest != null && session.ReflexTest.Any()
                   || session.TympanogramTest != null && session.TympanogramTest.Any();
        }
    }
}
