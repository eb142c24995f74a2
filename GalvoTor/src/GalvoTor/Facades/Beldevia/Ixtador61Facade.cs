/*
 * Answers pushbutton command messages that arrive on an assigned stream, replying with instrument
 * type, short data, most-recent test and test battery messages. The test battery message is filled
 * from the most recent session XML of an attached device source. Setting Stream builds a Server on
 * the stream and subscribes to its messages, and setting AudiogramSource subscribes to the
 * source's property changes. Each incoming command is looked up in the static CommandActions table
 * and handed to a static handler that reads the facade's server and source fields. The test
 * battery command only asks the source to refresh, and the reply is built later, when the source
 * reports a new most recent session.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using ValbeLia.GaldaLin.Domain;
using ValbeLia.GaldaLin.Domain.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.Instruments.Audiometers.Beldevia.Communication;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Input;
using ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output;
using static ValbeLia.Instruments.Audiometers.Beldevia.Messages.Output.TestBatteryDataMessage.TestBattery;
using ValbeLia.Instruments.Common;
using ValbeLia.Instruments.Legacy.Messages.Output;
using NLog;

namespace ValbeLia.GalvoTor.Facades.Beldevia
{
    public class Ixtador61Facade
    {
        /// <summary>
        /// Text values matched against the Earside element of Speech and Tone entries. A "Both"
        /// entry is applied to the left and the right ear alike.
        /// </summary>
        private const string EarsideMoniker = "Earside";
        private const string EarsideRightValue = "Right";
        private const string EarsideLeftValue = "Left";
        private const string EarsideBothValue = "Both";

        /// <summary>
        /// Conduction type texts selected from the ConductionTypes element. HeardValue and
        /// UndefinedValue are compared with the StatusUT and StatusMT texts of each tone point.
        /// </summary>
        private const string AirConductionValue = "AC";
        private const string FreeFieldConductionValue = "FF";
        private const string BoneConductionValue = "BC";
        private const string HeardValue = "Heard";
        private const string UndefinedValue = "Undefined";
        
        /// <summary>
        /// Local element names, always combined with AudiostarXmlNamespace before lookup.
        /// </summary>
        private const string SessionMoniker = "Session";
        private const string ToneMoniker = "Tone";
        private const string FrequencyMoniker = "Frequency";
        private const string StatusUtMoniker = "StatusUT";
        private const string StatusMtMoniker = "StatusMT";
        private const string IntensityMtMoniker = "IntensityMT";
        private const string IntensityUtMoniker = "IntensityUT";
        private const string IntensityMtMaskedMoniker = "IntensityMTMasked";

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps each pushbutton command to its handler; OnMessageReceivedEvent runs the first entry
        /// whose key the message matches. Both short data commands share one handler. The test
        /// battery command is routed to RefreshTestBatteryDataRecord, not to
        /// TransferTestBatteryDataRecord, so its reply is not sent from within the dispatch.
        /// </summary>
        private static readonly Dictionary<PushbuttonCodeMessage.Command, Action<Ixtador61Facade>> CommandActions = new Dictionary<PushbuttonCodeMessage.Command, Action<Ixtador61Facade>>
            {
                { PushbuttonCodeMessage.Command.TransferUnitIdRecord, TransferUnitIdRecord },
                { PushbuttonCodeMessage.Command.TransferShortDataRecord16, TransferShortDataRecord },
                { PushbuttonCodeMessage.Command.TransferShortDataRecord61, TransferShortDataRecord },
                { PushbuttonCodeMessage.Command.TransferTestBatteryDataRecord, RefreshTestBatteryDataRecord },
                { PushbuttonCodeMessage.Command.TransferMostRecentDataRecord, TransferMostRecentDataRecord },
                { PushbuttonCodeMessage.Command.Save, Save },
                { PushbuttonCodeMessage.Command.QuasarDataErase, QuasarDataErase }
            };

        /// <summary>
        /// Every element lookup in the parsing methods prefixes this namespace. Elements in any
        /// other namespace, or in none, are not found and read as absent.
        /// </summary>
        private static readonly System.Xml.Linq.XNamespace AudiostarXmlNamespace = XNamespace.Get("uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab");

        /// <summary>
        /// Non-null only while a stream is assigned. Every handler checks it, so commands received
        /// after the stream is cleared get no reply.
        /// </summary>
        private Server server;
        private Stream stream;
        private IDeviceSource audiogramSource;

        /// <summary>
        /// Replacing the stream closes and disposes the previous one and detaches the old server's
        /// event handler before the new server is created. This keeps a stale server from
        /// dispatching into this facade. Assigning null leaves the facade with no server.
        /// </summary>
        public Stream Stream
        {
            set
            {
                if (stream != null)
                {
                    stream.Close();
                    stream.Dispose();
                }

                if (server != null)
                {
                    server.MessageReceivedEvent -= OnMessageReceivedEvent;
                    server = null;
                }

                stream = value;
                if (stream == null)
                {
                    return;
                }

                // The server is built around the new stream and only then subscribed, so messages
                // are handled only for the current stream.
                server = new Server(stream);
                server.MessageReceivedEvent += OnMessageReceivedEvent;
            }
            get { return stream; }
        }

        public IDeviceSource AudiogramSource
        {
            get => audiogramSource;
            // Detaching from the old source first means a source assigned twice, or swapped, never
            // triggers two transfers for one session change.
            set
            {
                if (audiogramSource != null)
                {
                    audiogramSource.PropertyChanged -= OnAudiogramSourcePropertyChangedEvent;
                    audiogramSource = null;
                }

                audiogramSource = value;
                if (audiogramSource != null)
                {
                    audiogramSource.PropertyChanged += OnAudiogramSourcePropertyChangedEvent;
                }
            }
        }

        /// <summary>
        /// This is the only path that sends the test battery message. It fires whenever the source
        /// reports that its MostRecentSession property changed, whether or not a pushbutton command
        /// asked for it.
        /// </summary>
        private void OnAudiogramSourcePropertyChangedEvent(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == DeviceSource.MostRecentSessionPropertyName)
            {
                TransferTestBatteryDataRecord(this);
            }
        }

        /// <summary>
        /// The server null check covers a message raised after the stream was cleared. Anything
        /// that is not a pushbutton message is refused with Nack.
        /// </summary>
        private void OnMessageReceivedEvent(ValbeLia.IxtadorCore.Domain.Communication.IMessage message)
        {
            if (server == null)
            {
                return;
            }
            if (!(message is PushbuttonCodeMessage pushbuttonCodeMessage))
            {
                server.SendMessage(ErrorMessage.Nack);
                return;
            }
            // The first matching entry runs and ends the search. If no entry matches the command,
            // Nack is sent below.
            foreach (KeyValuePair<PushbuttonCodeMessage.Command, Action<Ixtador61Facade>> pair in CommandActions)
            {
                if (pushbuttonCodeMessage.IsCommand(pair.Key))
                {
                    pair.Value(this);
                    return;
                }
            }
            server.SendMessage(ErrorMessage.Nack);            
        }

        /// <summary>
        /// Sends nothing unless both a source and a server are attached, even though only the
        /// server is used to send the reply.
        /// </summary>
        private static void TransferUnitIdRecord(Ixtador61Facade facade)
        {
            logger.Debug("In TransferUnitIdRecord");
            if (facade?.audiogramSource == null || facade?.server == null)
            {
                return;
            }
            facade.server.SendMessage(new InstrumentTypeMessage());
            return;
        }

        /// <summary>
        /// Replies with a ShortDataMessage whenever a server is attached; no session data is read.
        /// </summary>
        private static void TransferShortDataRecord(Ixtador61Facade facade)
        {
            logger.Debug("In TransferShortDataRecord");
            if (facade == null)
            {
                return;
            }
            Server server = facade.server;
            if (server == null)
            {
                return;
            }
            server.SendMessage(new ShortDataMessage());
        }

        /// <summary>
        /// Each missing piece (facade, source or server) ends the call silently, so a session
        /// change with no stream assigned is dropped, not queued.
        /// </summary>
        private static void TransferTestBatteryDataRecord(Ixtador61Facade facade)
        {
            logger.Debug("In TransferTestBatteryDataRecord");
            if (facade == null)
            {
                return;
            }
            IDeviceSource audiogramSource = facade.audiogramSource;
            if (audiogramSource == null)
            {
                return;
            }
            Server server = facade.server;
            if (server == null)
            {
                return;
            }
            // Second-generation (Spirit II) sessions are first converted to the Spirit1 layout, since
            // the parsing below reads only the Audiostar namespace and element names.
            XElement xElement = audiogramSource.Instrument >= (int)ValbeLia.PublicInterface.LanmeDex.AudioStarPro_2 ? audiogramSource.ConvertMostRecentSessionToSpirit1Format() : audiogramSource.MostRecentSession;
            server.SendMessage(CreateTestBatteryDataMessage(xElement));
            return;
        }

        /// <summary>
        /// The parts are filled in a fixed order: pure tone (which also decides whether
        /// high-frequency tones may fill low-frequency slots), then speech, then SISI. Returns null
        /// when the source has no session.
        /// </summary>
        private static TestBatteryDataMessage CreateTestBatteryDataMessage(XElement xElement)
        {
            if (xElement == null)
            {
                return null;
            }
            TestBatteryDataMessage testBatteryDataMessage = new TestBatteryDataMessage();
            PopulatePureTonePart(xElement, testBatteryDataMessage);
            PopulateSpeechPart(xElement, testBatteryDataMessage);
            PopulateSisiPart(xElement, testBatteryDataMessage);
            return testBatteryDataMessage;
        }

        /// <summary>
        /// Sends no reply itself. The resulting test battery message depends on the source raising
        /// PropertyChanged for its most recent session, which OnAudiogramSourcePropertyChangedEvent
        /// handles.
        /// </summary>
        private static void RefreshTestBatteryDataRecord(Ixtador61Facade facade)
        {
            if (facade?.audiogramSource == null)
            {
                return;
            }
            facade.audiogramSource.RefreshMostRecentSession();
        }

        /// <summary>
        /// Replies with an empty MostRecentTestMessage; it is not filled from the session.
        /// </summary>
        private static void TransferMostRecentDataRecord(Ixtador61Facade facade)
        {
            logger.Debug("In TransferMostRecentDataRecord");
            if (facade == null)
            {
                return;
            }
            Server server = facade.server;
            if (server == null)
            {
                return;
            }
            var mostRecentTestMessage = new MostRecentTestMessage();
            server.SendMessage(mostRecentTestMessage);
        }

        private static void Save(Ixtador61Facade facade)
        {
            logger.Debug("In Save");
        }

        private static void QuasarDataErase(Ixtador61Facade facade)
        {
            logger.Debug("In QuasarDataErase");
            facade.server.SendMessage(Server.AckMessage);
        }

        /// <summary>
        /// Only the last Speech entry under SpeechData is used as the primary result. When it
        /// covers a single ear, the other ear is taken from the last Speech entry for that ear with
        /// the same MeasurementType. If the primary entry has no Earside, it fills nothing and the
        /// search below looks for a Right entry.
        /// </summary>
        private static void PopulateSpeechPart(XElement xElement, TestBatteryDataMessage testBatteryDataMessage)
        {
            var session = xElement.Element(AudiostarXmlNamespace + SessionMoniker);
            var speechData = session?.Element(AudiostarXmlNamespace + "SpeechData");
            var speech = speechData?.Descendants(AudiostarXmlNamespace + "Speech").LastOrDefault();

            if (speech == null) return;

            PopulateSpeechEarPart(speech, testBatteryDataMessage);

            var earSide = speech.Element(AudiostarXmlNamespace + EarsideMoniker)?.Value;

            // A "Both" entry has already filled both ears, so no other-ear lookup is needed.
            if (earSide == EarsideBothValue) return;

            var otherEarSideValue = earSide == EarsideRightValue ? EarsideLeftValue : EarsideRightValue;

            // Matching on MeasurementType keeps the two ears to the same kind of speech test. If
            // no such entry exists, the call below returns at once on null.
            var otherEarSpeech = speechData.Descendants(AudiostarXmlNamespace + "Speech")
                .Where(speech2 => speech2.Element(AudiostarXmlNamespace + EarsideMoniker)?.Value == otherEarSideValue && speech2.Element(AudiostarXmlNamespace + "MeasurementType")?.Value == speech.Element(AudiostarXmlNamespace + "MeasurementType")?.Value)
                .LastOrDefault();

            PopulateSpeechEarPart(otherEarSpeech, testBatteryDataMessage);
        }


        /// <summary>
        /// Routes one Speech entry into the right, left or both speech test parts by its Earside
        /// text. Any other value, or a missing Earside, writes nothing.
        /// </summary>
        private static void PopulateSpeechEarPart(XElement speechElement, TestBatteryDataMessage testBatteryDataMessage)
        {
            if (speechElement == null) return;

            var earSide = speechElement.Element(AudiostarXmlNamespace + EarsideMoniker)?.Value;

            if (earSide == EarsideBothValue)
            {
                PopulateSpeechTest(speechElement, testBatteryDataMessage.RightEarTestBattery.SpeechTestPart);
                PopulateSpeechTest(speechElement, testBatteryDataMessage.LeftEarTestBattery.SpeechTestPart);
            }
            else if (earSide == EarsideRightValue)
            {
                PopulateSpeechTest(speechElement, testBatteryDataMessage.RightEarTestBattery.SpeechTestPart);
            }
            else if (earSide == EarsideLeftValue)
            {
                PopulateSpeechTest(speechElement, testBatteryDataMessage.LeftEarTestBattery.SpeechTestPart);
            }
        }

        /// <summary>
        /// Reads the entry's SpeechPoint; without one the speech test is left unchanged.
        /// </summary>
        private static void PopulateSpeechTest(XElement speechElement, SpeechTest speechTest)
        {
            if (speechElement == null) return;

            var speechPoint = speechElement.Element(AudiostarXmlNamespace + "SpeechPoint");
            if (speechPoint == null) return;

            speechTest.TestEarThreshold = Measurement.CreateMeasurement(speechPoint.Element(AudiostarXmlNamespace + "Intensity1")?.Value);

            speechTest.MaskingingEarThreshold = Measurement.CreateMeasurement(speechPoint.Element(AudiostarXmlNamespace + "Intensity1Masked")?.Value);

            Int16 numberCorrect;
            // TryParse leaves zero when the text is missing or not a valid Int16, so such entries
            // count as zero correct.
            Int16.TryParse(speechPoint.Element(AudiostarXmlNamespace + "WordsRepeatedCorrect")?.Value, out numberCorrect);
            speechTest.NumberCorrect = numberCorrect;

            Int16 scorePercentage;
            Int16.TryParse(speechPoint.Element(AudiostarXmlNamespace + "Score")?.Value, out scorePercentage);

            // NumberPresented is recovered from the correct count and the percentage score. For
            // example, 18 correct at a score of 90 gives 18 / 0.9 = 20. The cast truncates any
            // fraction, and a zero, negative or unparsable score gives 0, which also avoids
            // dividing by zero.
            speechTest.NumberPresented = scorePercentage <= 0 ? 0 : (short) (numberCorrect / (scorePercentage / 100.0));

            // The masking signal type is read from the Speech element itself, not from its
            // SpeechPoint. Undefined and any unrecognised text both leave MaskingType null.
            var signalTypeMasking = speechElement.Element(AudiostarXmlNamespace + "SignalTypeMasking")?.Value;

            if(UndefinedValue.Equals(signalTypeMasking))
            {
                speechTest.MaskingType = null;
            }
            else if ("WN".Equals(signalTypeMasking))
            {
                speechTest.MaskingType = Stimulus.WhiteNoise;
            }
            else if ("SN".Equals(signalTypeMasking))
            {
                speechTest.MaskingType = Stimulus.SpeechNoise;
            }
            else if ("Wavefile".Equals(signalTypeMasking))
            {
                speechTest.MaskingType = Stimulus.ExtA;
            }
            else if ("CD".Equals(signalTypeMasking))
            {
                speechTest.MaskingType = Stimulus.ExtB;
            }
            else
            {
                speechTest.MaskingType = null;
            }
        }

        /// <summary>
        /// Every Measured entry under SisiData writes one low-frequency SISI slot, chosen by its
        /// frequency and ear. A later entry for the same ear and frequency overwrites an earlier
        /// one.
        /// </summary>
        private static void PopulateSisiPart(XElement xElement, TestBatteryDataMessage testBatteryDataMessage)
        {
            if (xElement == null) return;

            var session = xElement.Element(AudiostarXmlNamespace + SessionMoniker);
            var sisiData = session?.Element(AudiostarXmlNamespace + "SisiData");

            if (sisiData == null) return;

            foreach (var measured in sisiData.Descendants(AudiostarXmlNamespace + "Measured"))
            {
                var sisi = measured.Element(AudiostarXmlNamespace + "SISI");
                var sisiFreq = FrequencyUtil.Convert(sisi?.Element(AudiostarXmlNamespace + FrequencyMoniker)?.Value);
                // Only an EarSide of exactly "Left" goes to the left ear. Everything else,
                // including "Both" or a missing element, is written to the right ear.
                var testBattery = sisi?.Element(AudiostarXmlNamespace + "EarSide")?.Value == EarsideLeftValue ? 
                    testBatteryDataMessage.LeftEarTestBattery : testBatteryDataMessage.RightEarTestBattery;

                testBattery.SisiTestPart.LowFrequencyMeasurement(sisiFreq).TestEarThresholdField = Measurement.Convert(sisi?.Element(AudiostarXmlNamespace + "Intensity")?.Value);
                testBattery.SisiTestPart.LowFrequencyMeasurement(sisiFreq).PulseHeightField = Decibel.Convert(sisi?.Element(AudiostarXmlNamespace + "SISIStep")?.Value);

                // Convert.ToInt16 turns a missing (null) value into 0, but throws FormatException
                // on text that is not a number.
                var responses = Convert.ToInt16(sisi?.Element(AudiostarXmlNamespace + "NumberOfResponses")?.Value);
                testBattery.SisiTestPart.LowFrequencyMeasurement(sisiFreq).NumberOfResponses = responses;

                var numPresented = Convert.ToInt16(sisi?.Element(AudiostarXmlNamespace + "NumberPresented")?.Value);
                testBattery.SisiTestPart.LowFrequencyMeasurement(sisiFreq).NumberPresented = numPresented;
            }
        }

        /// <summary>
        /// Low-frequency slots may be filled from the HighFrequency section only when the PureTone
        /// section filled none, hence the negation passed as the last argument.
        /// </summary>
        private static void PopulatePureTonePart(XElement xElement, TestBatteryDataMessage testBatteryDataMessage)
        {
            var shouldCaptureLowFrequencyData = ProcessPureToneElement(xElement, testBatteryDataMessage);

            ProcessHighFrequencyElement(xElement, testBatteryDataMessage, !shouldCaptureLowFrequencyData);
        }

        /// <summary>
        /// Uses the same ear and conduction loops as ProcessPureToneElement, without the TEN noise
        /// filter. Each Tone's set of frequencies decides whether it writes to the low- or the
        /// high-frequency slots.
        /// </summary>
        private static void ProcessHighFrequencyElement(XElement xElement, TestBatteryDataMessage testBatteryDataMessage, bool shouldCaptureLowFrequencyData)
        {
            var session = xElement.Element(AudiostarXmlNamespace + SessionMoniker);
            var highFrequency = session?.Element(AudiostarXmlNamespace + "HighFrequency");

            if (highFrequency == null) return;

            foreach (var earsideValue in new[] { EarsideLeftValue, EarsideRightValue })
            {
                foreach (var conductionType in new []{ AirConductionValue, FreeFieldConductionValue, BoneConductionValue })
                {
                    // Each Tone must carry Earside, ConductionTypes, MeasurementType and
                    // THCondidtion children, because .Value is read without a null check. Only
                    // unaided HL tones for this ear, or for both ears, are kept.
                    var toneTypes = highFrequency.Descendants(AudiostarXmlNamespace + ToneMoniker)
                        .Where(tone => (tone.Element(AudiostarXmlNamespace + EarsideMoniker).Value == earsideValue || tone.Element(AudiostarXmlNamespace + EarsideMoniker).Value == EarsideBothValue)
                                       && tone.Element(AudiostarXmlNamespace + "ConductionTypes").Value == conductionType
                                       && tone.Element(AudiostarXmlNamespace + "MeasurementType").Value == "HL"
                                       && tone.Element(AudiostarXmlNamespace + "THCondidtion").Value == "Unaided")
                        .Select(tone => tone.Elements(AudiostarXmlNamespace + "TonePoint"));
                    if (!toneTypes.Any()) continue;

                    var testBattery = earsideValue == EarsideLeftValue ? testBatteryDataMessage.LeftEarTestBattery : testBatteryDataMessage.RightEarTestBattery;

                    foreach (var tonePoints in toneTypes)
                    {
                        // The category comes from every frequency of the tone together, so one
                        // tone goes wholly to one set of slots.
                        var frequencyCatagory = GetFrequencyCatagory(tonePoints);

                        // Low tones are skipped when the PureTone section already filled
                        // low-frequency slots, so those results are not overwritten.
                        if (frequencyCatagory == FrequencyCategory.Low && !shouldCaptureLowFrequencyData) continue;

                        var pureToneGetter = (frequencyCatagory == FrequencyCategory.Low ? new Func<Hertz, PureToneData>(testBattery.PureToneTestPart.LowFrequencyMeasurement) : testBattery.PureToneTestPart.HighFrequencyMeasurement);

                        foreach (var measured in tonePoints)
                        {
                            var frequency = Hertz.Convert(measured.Element(AudiostarXmlNamespace + FrequencyMoniker).Value);
                            if (frequency == null) continue;

                            // High-category tone points outside the listed high frequencies are
                            // dropped.
                            if (frequencyCatagory == FrequencyCategory.High && !FrequencyUtil.SortedHighFrequencies.Contains(frequency))
                            {
                                continue;
                            }

                            var pureToneData = pureToneGetter(frequency);
                            // The getter can return null for a frequency that has no slot; such
                            // points are skipped.
                            if (pureToneData == null) continue;
                            {
                                var statusUt = measured.Element(AudiostarXmlNamespace + StatusUtMoniker).Value;
                                // The unmasked result is written first. A masked result at the
                                // same point, handled below, replaces the test-ear value.
                                if (statusUt != UndefinedValue)
                                {
                                    // The second Measurement argument is true for any status other
                                    // than Heard.
                                    var measurement = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityUtMoniker).Value), statusUt != HeardValue);
                                    if (conductionType == AirConductionValue)
                                    {
                                        pureToneData.AirConductionTestEar = measurement;
                                    }
                                    else if (conductionType == FreeFieldConductionValue)
                                    {
                                        pureToneData.SoundField = measurement;
                                    }
                                    else
                                    {
                                       pureToneData.BoneConductionTestEar = measurement;
                                    }
                                }

                                var statusMt = measured.Element(AudiostarXmlNamespace + StatusMtMoniker).Value;
                                if (statusMt != UndefinedValue)
                                {
                                    var maskedMeasurement = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityMtMoniker).Value), statusMt != HeardValue);
                                    var masking = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityMtMaskedMoniker).Value), statusMt != HeardValue);
                                    if (conductionType == AirConductionValue)
                                    {
                                        pureToneData.AirConductionTestEar = maskedMeasurement;
                                        pureToneData.AirConductionMaskingEar = masking;
                                    }
                                    else
                                    {
                                        pureToneData.BoneConductionTestEar = maskedMeasurement;
                                        pureToneData.BoneConductionMaskingEar = masking;
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the PureTone section once per ear and conduction type, writing each accepted tone
        /// point into a low-frequency slot. Returns whether any point found a slot, which then
        /// gates the high-frequency pass.
        /// </summary>
        private static bool ProcessPureToneElement(XElement xElement, TestBatteryDataMessage testBatteryDataMessage)
        {
            var session = xElement.Element(AudiostarXmlNamespace + SessionMoniker);
            var pureTone = session?.Element(AudiostarXmlNamespace + "PureTone");

            if (pureTone == null) return false;

            var capturedLowFrequency = false;

            foreach (var earsideValue in new[] { EarsideLeftValue, EarsideRightValue })
            {
                foreach (var conductionType in new[] { AirConductionValue, FreeFieldConductionValue, BoneConductionValue })
                {
                    // Keeps unaided HL tones for this ear or for both ears, except those masked
                    // with TEN noise. A "Both" tone is picked up in the left and the right pass,
                    // so it is written to both ears. Each listed child element must be present,
                    // since .Value is read directly.
                    var toneTypes = pureTone.Descendants(AudiostarXmlNamespace + ToneMoniker)
                        .Where(tone => (tone.Element(AudiostarXmlNamespace + EarsideMoniker).Value == earsideValue || tone.Element(AudiostarXmlNamespace + EarsideMoniker).Value == EarsideBothValue)
                                       && tone.Element(AudiostarXmlNamespace + "ConductionTypes").Value == conductionType
                                       && tone.Element(AudiostarXmlNamespace + "MeasurementType").Value == "HL"
                                       && tone.Element(AudiostarXmlNamespace + "SignalTypeMasking").Value != "TEN_Noise"
                                       && tone.Element(AudiostarXmlNamespace + "THCondidtion").Value == "Unaided")
                        .Select(tone => tone.Elements(AudiostarXmlNamespace + "TonePoint"));
                    if (!toneTypes.Any()) continue;

                    var testBattery = earsideValue == EarsideLeftValue ? testBatteryDataMessage.LeftEarTestBattery : testBatteryDataMessage.RightEarTestBattery;

                    foreach (var tonePoints in toneTypes)
                    {
                        var pureToneGetter = new Func<Hertz, PureToneData>(testBattery.PureToneTestPart.LowFrequencyMeasurement);
                        foreach (var measured in tonePoints)
                        {
                            var frequency = Hertz.Convert(measured.Element(AudiostarXmlNamespace + FrequencyMoniker).Value);
                            // Frequencies outside the full frequency list are skipped before any
                            // slot is looked up.
                            if (frequency == null || !FrequencyUtil.SortedFullFrequencies.Contains(frequency))
                            {
                                continue;
                            }

                            var pureToneData = pureToneGetter(frequency);
                            if (pureToneData == null) continue;
                            {
                                // Set as soon as one point has a slot, even if both its statuses
                                // are Undefined and nothing is written.
                                capturedLowFrequency = true;

                                var statusUt = measured.Element(AudiostarXmlNamespace + StatusUtMoniker).Value;
                                if (statusUt != UndefinedValue)
                                {
                                    var measurement = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityUtMoniker).Value), statusUt != HeardValue);
                                    if (conductionType == AirConductionValue)
                                    {
                                        pureToneData.AirConductionTestEar = measurement;
                                    }
                                    else if (conductionType == FreeFieldConductionValue)
                                    {
                                        pureToneData.SoundField = measurement;
                                    }
                                    else
                                    {
                                        pureToneData.BoneConductionTestEar = measurement;
                                    }
                                }

                                var statusMt = measured.Element(AudiostarXmlNamespace + StatusMtMoniker).Value;
                                // A masked result overrides the test-ear value written just above
                                // and also records the masking level. Both values share the flag
                                // derived from StatusMT.
                                if (statusMt != UndefinedValue)
                                {
                                    var maskedMeasurement = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityMtMoniker).Value), statusMt != HeardValue);
                                    var masking = new Measurement(Decibel.Convert(measured.Element(AudiostarXmlNamespace + IntensityMtMaskedMoniker).Value), statusMt != HeardValue);
                                    if (conductionType == AirConductionValue)
                                    {
                                        pureToneData.AirConductionTestEar = maskedMeasurement;
                                        pureToneData.AirConductionMaskingEar = masking;
                                    }
                                    else
                                    {
                                        pureToneData.BoneConductionTestEar = maskedMeasurement;
                                        pureToneData.BoneConductionMaskingEar = masking;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return capturedLowFrequency;
        }

        /// <summary>
        /// Collects each tone point's converted frequency into a set, dropping the ones that do not
        /// convert, and asks FrequencyUtil to classify the set.
        /// </summary>
        private static FrequencyCategory GetFrequencyCatagory(IEnumerable<XElement> tonePoints)
        {
            var hertzes = new HashSet<Hertz>();
            tonePoints.Select(tonePoint => FrequencyUtil.Convert(tonePoint.Element(AudiostarXmlNamespace + FrequencyMoniker).Value)).Where(freq => freq != null).ToList().ForEach(freq => hertzes.Add(freq));
            return FrequencyUtil.GetFrequencyCategory(hertzes);
        }
    }
}
