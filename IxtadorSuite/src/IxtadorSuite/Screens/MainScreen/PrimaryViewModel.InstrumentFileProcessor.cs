/*
 * Reads an exported instrument XML file and turns its test results into a test battery that it
 * hands to the main office. It also holds a few view-model helpers for busy state, disposal and
 * the compare-audiogram control. InstrumentFileProcessor loads the whole file into an XDocument
 * and tries two layouts in turn. The first is a namespaced Session/Module layout, where the module
 * name picks an audiometer or tympanometer path. The second is an un-namespaced
 * Sessions/AudSession/DeviceInfo layout, where the device name and firmware version pick an
 * audiometer type. Audiometries go through AudData2Converter, while tympanometer sessions are
 * deserialized with XmlSerializer, upgraded through ClientConverter to the Two_Zero client and
 * split by TympStarProConverter into tympanometry lists. The processor keeps no state beyond the
 * office and namespace it is built with.
 */
namespace ValbeLia.IxtadorSuite.Screens.MainScreen
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Security.Permissions;
    using System.Windows;
    using System.Windows.Threading;
    using System.Xml;
    using System.Xml.Linq;

    using ValbeLia.GaldaLin.Domain.Model;
    using ValbeLia.GaldaLin.Domain.ModelEntities;
    using ValbeLia.IxtadorCore;
    using ValbeLia.IxtadorCore.Domain.Model;
    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Framework;
    using ValbeLia.IxtadorCore.Framework.Property;
    using ValbeLia.IxtadorOtoscopy.Domain.ModelEntities;
    using ValbeLia.BrisaLor.Services;
    using ValbeLia.IxtadorSuite.Domain.ModelEntities;
    using ValbeLia.IxtadorSuite.Properties;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.InformationPanel;
    using ValbeLia.IxtadorSuite.Screens.MainScreen.WideBand;
    using ValbeLia.IxtadorSuiteCore.Domain.Audiometry.Xml;
    using ValbeLia.IxtadorSuiteCore.Domain.ModelEntities;
    using ValbeLia.IxtadorTympanometry.Domain.ModelEntities;
    using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml;
    using ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero;
    using ValbeLia.Source.Instruments.Tympanometers.TympStarPro.Xml;

    using Ixtador.Wpf;
    using Ixtador.Wpf.Services;

    using NLog;

    using EvnoVik;
    using Client = ValbeLia.Instruments.Tympanometers.TympStarPro.Xml.Two_Zero.Client;
    using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;


    public partial class PrimaryViewModel : IxtadorCore.Framework.ViewModel
	{
		#region Begin Class Methods
        #region Begin Internal Methods

        /// <summary>
        /// process instrument file which has been selected
        /// </summary>
        private class InstrumentFileProcessor : IDisposable
	        {
	            /// <summary>
	            /// Element and attribute names looked up in the file. Session and Module are
	            /// qualified with instrumentXmlNamespace where used, while Sessions, AudSession,
	            /// DeviceInfo, AutomatedAudiometry, DeviceName and FirmwareVersion, and the
	            /// ModuleName and ModuleVersion attributes, are matched with no namespace.
	            /// </summary>
	            private const string SessionMoniker = "Session";
	            private const string SessionsMoniker = "Sessions";
	            private const string AudSessionMoniker = "AudSession";
	            private const string DeviceInfoMoniker = "DeviceInfo";
	            private const string AutomatedAudiometryMoniker = "AutomatedAudiometry";
	            private const string TestDataSetMoniker = "TestDataSet";
	            private const string ModuleMoniker = "Module";
	            private const string ModuleNameMoniker = "ModuleName";
	            private const string DeviceNameMoniker = "DeviceName";
	            private const string ModuleVersionMoniker = "ModuleVersion";
	            private const string FirmwareVersionMoniker = "FirmwareVersion";
	            
	            /// <summary>
	            /// Device and module names are compared by exact, case-sensitive string equality,
	            /// both in the module-name switch and against the DeviceInfo's DeviceName element,
	            /// so a name that differs in case or spacing counts as unknown.
	            /// </summary>
	            private const string AudioStarPro = "AudioStar Pro";
	            private const string AudioStarPro2 = "AudioStar Pro2";
	            private const string Pello = "Pello";
	            private const string TympStarPro = "TympStar Pro";

	            /// <summary>
	            /// Version keys for the tympanometer deserializer switches. ProcessInstrumentFile
	            /// keeps only the first MajorMinorVersionLength characters of the ModuleVersion
	            /// attribute, so "1.2.1" becomes "1.2" and "2.0.4" becomes "2.0" before reaching
	            /// those switches.
	            /// </summary>
	            private const string TympStarProVersion10 = "1.0";
	            private const string TympStarProVersion11 = "1.1";
	            private const int MajorMinorVersionLength = 3;
	            private const int RoadRunnerMajorMinorVersionLength = 5;
	            private const string TympStarProVersion120 = "1.2.0";
	            private const string TympStarProVersion12 = "1.2";
	            private const string TympStarProVersion121 = "1.2.1";
	            private const string TympStarProVersion20 = "2.0";

	            /// <summary>
	            /// Names used by the TympStarPro cleanup, which drops an empty Admittance element
	            /// under TestDataSettings/EtfPatulousDataSettings before the session is
	            /// deserialized.
	            /// </summary>
	            private const string TestDataSettings = "TestDataSettings";
	            private const string EtfPatulousDataSettings = "EtfPatulousDataSettings";
	            private const string ModuleVersion = "ModuleVersion";
	            private const string Admittance = "Admittance";

	            /// <summary>
	            /// Receives every converted battery. The processor only calls
	            /// SetAudiometryTestBattery or SetTympanometerTestBattery on it and never reads
	            /// from it.
	            /// </summary>
	            private readonly MainOffice mainOffice;

	            /// <summary>
	            /// Namespace of the first layout. It is prepended to element names in that branch,
	            /// and its string form is compared with the value of the root's first attribute.
	            /// </summary>
	            private readonly XNamespace instrumentXmlNamespace = XNamespace.Get("uuid:ee2fbfd9-47a5-4dc8-a9eb-42d9995802ab");

	            /// <summary>
	            /// Initializes a new instance of the Instrument File Processor class.
	            /// </summary>
	            public InstrumentFileProcessor(MainOffice mainOffice)
	            {
	                // Stored as given with no null check, so a null office fails only when a
	                // battery is delivered.
	                this.mainOffice = mainOffice;
	            }

	            /// <summary>
	            /// takes path to xml file of instruments tests
	            /// -> deserialize file contents to objects
	            /// -> sends objects to office
	            /// </summary>
	            /// <param name="instrumentFileName"></param>
	            public void ProcessInstrumentFile(string instrumentFileName)
	            {
	                // The whole file is read into memory and parsed from a string. A missing or
	                // unreadable file throws from File.ReadAllText, and nothing here catches it.
	                using (var stringReader = new StringReader(File.ReadAllText(instrumentFileName)))
	                {
	                    ProcessInstrumentFile(stringReader, instrumentFileName);
	                }
	            }

	            /// <summary>
	            /// Reads the file to get the most recent AudSession element.  With that element it then uses AudData2 to deserialize the audiometries.
	            /// </summary>
	            /// <param name="stringReader"></param>
	            private void ProcessInstrumentFile(TextReader stringReader, string instrumentFileName)
	            {
	                // Uses default reader settings. Malformed XML throws from XDocument.Load and
	                // propagates to the caller, since this method has no catch.
	                using (var reader = XmlReader.Create(stringReader))
	                {
	                    var instrumentXmlDoc = XDocument.Load(reader);
	                    XElement root = instrumentXmlDoc.Root;

	                    var versionInfoString = root?.FirstAttribute.Value;
	                    var isVersionOk = string.Equals(this.instrumentXmlNamespace.ToString(), versionInfoString);

	                    // Get the list of Sessions
	                    XElement session = root?.Element(instrumentXmlNamespace + SessionMoniker);
                        // The DateOfBirth cleanup runs only when the root has at least one child
                        // element. Removing the empty element edits the in-memory tree, so
                        // anything that later deserializes this root no longer sees an empty
                        // DateOfBirth value.
                        if (root?.Elements().ToList() is List<XElement> results)
	                    {
                            if (results.Count > 0)
	                        {
	                            // Remove null date of birth element to avoid converting issues.
                                if (string.IsNullOrEmpty(root?.Element(instrumentXmlNamespace + "DateOfBirth")?.Value))
                                {
                                    root?.Element(instrumentXmlNamespace + "DateOfBirth")?.Remove();
                                }
	                        }
	                    }

	                    var isSessionFound = session != null;
	                    var isModuleNameValid = true;
	                    var isModuleVersionValid = true;
	                    // The first layout needs a namespaced Session under the root, a namespaced
	                    // Module under it, and non-blank ModuleName and ModuleVersion attributes.
	                    // Only then does the module-name switch run; otherwise control falls
	                    // through to the second layout.
	                    XElement module = session?.Element(instrumentXmlNamespace + ModuleMoniker);
                        var moduleName = module?.Attribute(ModuleNameMoniker)?.Value;
	                    if (string.IsNullOrWhiteSpace(moduleName))
	                    {
	                        isModuleNameValid = false;
	                    }
	                    // Keeps the first three characters of ModuleVersion, so "1.2.1" gives
	                    // "1.2". A missing Module or attribute yields null, which marks the
	                    // version invalid.
	                    var moduleVersion = module?.Attribute(ModuleVersionMoniker)?.Value.Substring(0, MajorMinorVersionLength);
	                    if (string.IsNullOrWhiteSpace(moduleVersion))
	                    {
	                        isModuleVersionValid = false;
	                    }

	                    // Returning here means a file that matches the first layout is never
	                    // checked against the second, even when its module name is none of the
	                    // handled constants.
	                    if (isSessionFound && isModuleNameValid && isModuleVersionValid)
	                    {
	                        this.ConvertInstrumentFileToTestBattery(root, moduleName, moduleVersion, session, module);
	                        return;
	                    }

	                    // New Shelby 3.9 data files.
	                    XElement sessions = root?.Element(SessionsMoniker);
	                    var isSessionsFound = sessions != null;
	                    XElement deviceAudSession = sessions?.Element(AudSessionMoniker);
	                    var isAudSessionFound = deviceAudSession != null;
	                    XElement deviceInfo = deviceAudSession?.Element(DeviceInfoMoniker);
	                    var isDeviceInfoFound = deviceInfo != null;
	                    XElement automatedAudiometry = deviceAudSession?.Element(AutomatedAudiometryMoniker);

	                    // If Sessions, AudSession or DeviceInfo is missing, neither layout
	                    // matched, so the user is warned and nothing reaches the office.
	                    if(!isSessionsFound || !isAudSessionFound || !isDeviceInfoFound)
	                    {
	                        HandleUnrecognizedInstrumentFile();
	                        return;
	                    }

	                    // A missing DeviceName gives null, which equals neither device constant. A
	                    // missing or blank FirmwareVersion is logged with the file name and
	                    // rejected before any parsing.
	                    var deviceName = deviceInfo?.Element(DeviceNameMoniker)?.Value;
	                    var firmwareVersion = deviceInfo?.Element(FirmwareVersionMoniker)?.Value;
	                    if (string.IsNullOrEmpty(firmwareVersion) || string.IsNullOrWhiteSpace(firmwareVersion))
	                    {
                            Logger logger = LogManager.GetCurrentClassLogger();
	                        logger.Error("The file " + instrumentFileName + " does not have suppported firmware version. The firmware version number is either null or empty or white space");

	                        HandleUnrecognizedInstrumentFile();
	                        return;
	                    }

	                    // Major and minor are the single characters at positions 0 and 2, so
	                    // "2.5.3" gives major 2 and minor 5. This requires a one-digit major, one
	                    // separator character and a one-digit minor; a non-digit at either
	                    // position makes Convert.ToInt16 throw.
	                    var firmwareMajorVersion = Convert.ToInt16(firmwareVersion.Substring(0, 1));
	                    var firmwareMinorVersion = Convert.ToInt16(firmwareVersion.Substring(2, 1));
	                    var isAudiostarPro = string.Equals(deviceName, AudioStarPro);
	                    // Because && binds tighter than ||, this reads major > 2 or (major == 2
	                    // and minor >= 1). Firmware 2.0 fails, 2.1 and 2.9 pass, and 3.0 passes
	                    // whatever its minor.
	                    var isAudiostarProSupportedVersion = firmwareMajorVersion > 2 || firmwareMajorVersion == 2 && firmwareMinorVersion >= 1;
	                    var isAudiostarProCompatible = isAudiostarPro && isAudiostarProSupportedVersion;

	                    var isPello = string.Equals(deviceName, Pello);
	                    // Same shape with a floor of 2.5: 2.4 fails, 2.5 passes, and 3.0 passes.
	                    var isPelloSupportedVersion = firmwareMajorVersion > 2 || firmwareMajorVersion == 2 && firmwareMinorVersion >= 5;
	                    var isPelloCompatible = isPello && isPelloSupportedVersion;

	                    // A device name matching neither constant is not rejected. The type stays
	                    // AudiometerType.Unknown, and the file is still converted and sent to the
	                    // office with that type.
	                    var audiometerType = AudiometerType.Unknown;
	                    if (isAudiostarPro)
	                    {
	                        // An AudioStarPro device below its firmware floor is logged with the
	                        // parsed version and reported as unrecognized before any conversion
	                        // runs.
	                        if (!isAudiostarProCompatible)
	                        {
	                            Logger logger = LogManager.GetCurrentClassLogger();
	                            logger.Error($"The supported firmware version for ASP2 is v2.1 or greater. The firmware version number from the file {instrumentFileName} is: {firmwareMajorVersion}.{firmwareMinorVersion}.");

	                            HandleUnrecognizedInstrumentFile();
	                            return;
	                        }

	                        audiometerType = AudiometerType.AudioStarPro2;
	                    }

	                    if (isPello)
	                    {
	                        // Same gate for Pello, with its own 2.5 floor and the Pello2 type on
	                        // success.
	                        if (!isPelloCompatible)
	                        {
	                            Logger logger = LogManager.GetCurrentClassLogger();
	                            logger.Error($"The supported firmware version for Pello2 is v2.5 or greater. The firmware version number from the file {instrumentFileName} is: {firmwareMajorVersion}.{firmwareMinorVersion}.");

	                            HandleUnrecognizedInstrumentFile();
	                            return;
	                        }

	                        audiometerType = AudiometerType.Pello2;
	                    }

	                    // The converter result is null when no audiometries are found. That null
	                    // is passed to the office unchanged, together with the AudSession the
	                    // converter produced.
	                    var topLevelTestBattery = ConvertEvnoVikToTopLevelTestBattery(instrumentFileName, automatedAudiometry, audiometerType, out var audSession);

	                    mainOffice.SetAudiometryTestBattery(topLevelTestBattery, audiometerType, audSession);
	                }
	            }

	            /// <summary>
	            /// Shared end point for rejected files. It logs the localized phrase and shows it
	            /// as a warning owned by Application.Current.MainWindow, a WPF property that may
	            /// only be read on the application's UI thread.
	            /// </summary>
	            private void HandleUnrecognizedInstrumentFile()
	            {
	                Logger logger = LogManager.GetCurrentClassLogger();
	                logger.Error(IxtadorSuite.Properties.Resources.UnrecognizedInstrumentFilePhrase);

	                MessageBoxUtil.ShowWarning(IxtadorSuite.Properties.Resources.UnrecognizedInstrumentFilePhrase, Application.Current.MainWindow, IxtadorSuite.Properties.Resources.SingleFileTransferErrorTitle);
	            }

	            /// <summary>
	            /// Dispatches on the module name. The first parameter receives the document root
	            /// from ProcessInstrumentFile, so the conversions read the whole document, while
	            /// session and module are the elements already found; only the TympStarPro branch
	            /// uses those two.
	            /// </summary>
	            private void ConvertInstrumentFileToTestBattery(XElement mostRecentSession, string instrument, string instrumentVersion, XElement session, XElement module)
	            {
	                switch (instrument)
	                {
	                    case Pello:
	                        // The first layout maps to AudiometerType.Pello and
	                        // AudiometerType.Audiostar, unlike the Pello2 and AudioStarPro2 types
	                        // chosen in the second layout.
	                        var pelloTestBattery = ConvertAudiometerFileToTestBattery(mostRecentSession, instrument, AudiometerType.Pello);
	                        this.mainOffice.SetAudiometryTestBattery(pelloTestBattery, AudiometerType.Pello);
	                        break;
	                    case AudioStarPro:
	                        var audioStarTestBattery = ConvertAudiometerFileToTestBattery(mostRecentSession, instrument, AudiometerType.Audiostar);
                            this.mainOffice.SetAudiometryTestBattery(audioStarTestBattery, AudiometerType.Audiostar);
	                        break;
	                    case TympStarPro:
	                        // Read again as an XAttribute rather than the truncated string, so the
	                        // cleanup and the isFromTSP1 test see the full version, such as
	                        // "1.2.1".
	                        var moduleVersion = module?.Attribute(ModuleVersion);
	                        var etfPatulousDataSettings = session?.Element(instrumentXmlNamespace + TestDataSettings)?.Element(instrumentXmlNamespace + EtfPatulousDataSettings);
                            if (moduleVersion != null)
	                        {
	                            // Remove the empty Admittance element if present.
	                            if ((moduleVersion.Value.StartsWith(TympStarProVersion121) || moduleVersion.Value.StartsWith(TympStarProVersion20)))
	                            {
                                    var admittanceElement = etfPatulousDataSettings?.Element(instrumentXmlNamespace + Admittance);
                                    if (string.IsNullOrEmpty(admittanceElement?.Value.Trim()))
                                    {
                                        admittanceElement?.Remove();
                                    }
                                }
	                        }

	                        // A full version starting with "1" sets the flag, so "1.2.1" gives
	                        // true and "2.0.4" gives false. With no ModuleVersion attribute the
	                        // flag is false.
	                        var isFromTSP1 = moduleVersion != null && moduleVersion.Value.Substring(0, 1) == "1";
	                        var tympanometerTestBattery = ConvertTympanometerFileToTestBattery(mostRecentSession, instrumentVersion, isFromTSP1);
	                        if (tympanometerTestBattery != null)
	                        {
	                            this.mainOffice.SetTympanometerTestBattery(tympanometerTestBattery);
                            }
	                        break;
	                    // An unknown module name is only logged at Info level, so the user sees no
	                    // warning and the office gets no battery.
	                    default:
                            Logger logger = LogManager.GetCurrentClassLogger();
                            logger.Info("Unhandled instrument file of type " + instrument);
	                        break;
	                }
	            }

	            /// <summary>
	            /// Wraps the converter's out values in a test battery. audSession is set to null
	            /// first and then overwritten by the converter, so the caller receives the
	            /// converter's value even when this method returns null.
	            /// </summary>
	            private static TestBattery<GaldaLin.Domain.ModelEntities.Audiometry> ConvertEvnoVikToTopLevelTestBattery(string instrumentFileName, XElement automatedAudiometryElement, AudiometerType audiometerType, out AudSession audSession)
	            {
	                var legacyAudiometerTest = string.Empty;
	                IxtadorCore.Domain.ModelEntities.PatientDemographics patientDemographics = null;
	                AudiometrySessionInfo sessionInfo = null;
	                var sessionGuid = Guid.Empty;
	                audSession = null;

	                var audiometries = AudData2Converter.FindShelbyAudiometriesFromFile(instrumentFileName, automatedAudiometryElement, audiometerType, out legacyAudiometerTest, out patientDemographics, out sessionInfo, out sessionGuid, out audSession);

	                // A null list returns null rather than an empty battery, while an empty but
	                // non-null list still produces a battery.
	                if (audiometries == null)
	                {
	                    Logger logger = LogManager.GetCurrentClassLogger();
	                    logger.Info("Didn't find any audiometry test from file " + instrumentFileName);

	                    return null;
	                }

	                return new TestBattery<GaldaLin.Domain.ModelEntities.Audiometry>(audiometries, sessionInfo, patientDemographics, sessionGuid);
	            }

	            /// <summary>
	            /// uses AudData2 to deserialize the audiometries.
	            /// </summary>
	            /// <param name="mostRecentSession"></param>
	            /// <param name="instrument"></param>
	            /// <param name="audiometerType"></param>
	            /// <returns></returns>
	            private static TestBattery<GaldaLin.Domain.ModelEntities.Audiometry> ConvertAudiometerFileToTestBattery(XElement mostRecentSession, string instrument, AudiometerType audiometerType)
	            {
	                // The converter's sequence is copied into a new list so that RemoveAll and the
	                // loop below can edit it. Every remaining audiometry is tagged with the module
	                // name and the audiometer type chosen by the caller.
	                var audiometriesList = new List<GaldaLin.Domain.ModelEntities.Audiometry>(AudData2Converter.FindAudiometries(mostRecentSession));

	                // remove any "empty" audiometries
	                audiometriesList.RemoveAll(audiometry => audiometry.IsEmpty);

	                foreach (GaldaLin.Domain.ModelEntities.Audiometry audiometry in audiometriesList)
	                {
	                    audiometry.InstrumentDescription = new IxtadorCore.Domain.ModelProperties.ShortText(instrument);
	                    audiometry.OriginatingAudiometer = audiometerType;
	                }

	                // Demographics, session GUID and session info are read from the same element
	                // as the audiometries.
	                IPatientDemographics patientDemographics = AudData2Converter.FindPatientDemographics(mostRecentSession);

	                Guid sessionGuid = AudData2Converter.FindSessionGuid(mostRecentSession);
	                AudiometrySessionInfo sessionInfo = AudData2Converter.FindSessionInfo(mostRecentSession);

	                var testBattery = new TestBattery<GaldaLin.Domain.ModelEntities.Audiometry>(
	                    audiometriesList,
	                    sessionInfo,
	                    patientDemographics,
	                    sessionGuid);

	                return testBattery;
	            }

	            /// <summary>
	            /// takes node of xml file
	            /// -> determines version
	            /// -> deserializes the file based on IT version
	            /// -> passes object to converter
	            /// -> converter takes object and creates matching tympanometry objects
	            /// -> objects are packaged up in test battery and sent to mainoffice
	            /// </summary>
	            /// <param name="mostRecentSession"></param>
	            /// <param name="instrumentVersion"></param>
	            /// <param name="isFromTSP1"></param>
	            /// <returns></returns>
	            private static TestBattery<IxtadorTympanometry.Domain.ModelEntities.Tympanometry> ConvertTympanometerFileToTestBattery(XNode mostRecentSession, string instrumentVersion, bool isFromTSP1)
	            {
	                // The One_Two_One client is built only when isFromTSP1 is set, and only ARLT
	                // results come from it. Every other category comes from the Two_Zero client,
	                // so such a session is deserialized twice.
	                Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client tympanometerClientTsp1 = null;
	                if (isFromTSP1)
	                {
	                    tympanometerClientTsp1 = FindTympanometerClientFromTSP1(mostRecentSession, instrumentVersion);
	                }

	                // If deserialization fails this is null, and the TympStarProConverter finders
	                // below receive null.
	                Client tympanometerClient = FindTympanometerClient(mostRecentSession, instrumentVersion);

	                // Results are appended in a fixed category order: diagnostic, ETF intact, ETF
	                // perforated, reflex growth, reflex decay, screening, ARLT, MultiHz, wide-band
	                // and ETF patulous. Each null result is skipped rather than treated as an
	                // error.
	                var tympanometries = new List<IxtadorTympanometry.Domain.ModelEntities.Tympanometry>();

	                IEnumerable<DiagnosticTympanometry> diagnosticTympanometries = TympStarProConverter.FindDiagnosticTympanometries(tympanometerClient);
	                if (diagnosticTympanometries != null)
	                {
	                    tympanometries.AddRange(diagnosticTympanometries);
	                }

	                IEnumerable<EtfIntactTympanometry> etfIntactTympanometries = TympStarProConverter.FindEtfIntact(tympanometerClient);
	                if (etfIntactTympanometries != null)
	                {
	                    tympanometries.AddRange(etfIntactTympanometries);
	                }

	                IEnumerable<EtfPerforatedTympanometry> etfPerforatedTympanometries = TympStarProConverter.FindEtfPerforated(tympanometerClient);
	                if (etfPerforatedTympanometries != null)
	                {
	                    tympanometries.AddRange(etfPerforatedTympanometries);
	                }

	                IEnumerable<ReflexGrowthTympanometry> reflexGrowthTympanometries = TympStarProConverter.FindGrowthReflex(tympanometerClient);
	                if (reflexGrowthTympanometries != null)
	                {
	                    tympanometries.AddRange(reflexGrowthTympanometries);
	                }

	                IEnumerable<DecayTympanometry> decayTympanometries = TympStarProConverter.FindDecayReflex(tympanometerClient);
	                if (decayTympanometries != null)
	                {
	                    tympanometries.AddRange(decayTympanometries);
	                }

	                IEnumerable<ScreeningTympanometry> screeningTympanometries = TympStarProConverter.FindScreenings(tympanometerClient);
	                if (screeningTympanometries != null)
	                {
	                    tympanometries.AddRange(screeningTympanometries);
	                }
	                
	                // ARLT comes from the One_Two_One client when isFromTSP1 is set and from the
	                // Two_Zero client otherwise. If that client could not be built, ARLT results
	                // are left out while the other categories are still filled.
	                IEnumerable<ArltTympanometry> arltTympanometries = null;
                    if (isFromTSP1)
	                {
	                    if (tympanometerClientTsp1 != null)
	                    {
	                        arltTympanometries = TympStarProConverter.FindArltFromTSP1(tympanometerClientTsp1);
	                    }
	                }
	                else
	                {
                        arltTympanometries = TympStarProConverter.FindArltFromRoadRunner(tympanometerClient);
                    }

                    if (arltTympanometries != null)
	                {
	                    tympanometries.AddRange(arltTympanometries);
	                }

	                IEnumerable<MultiHzTympanometry> multiHzTympanometries = TympStarProConverter.FindMultiHzTympanometries(tympanometerClient);
	                if (multiHzTympanometries != null)
	                {
	                    tympanometries.AddRange(multiHzTympanometries);
	                }

	                IEnumerable<WideBandTympanometry> wideBandTympanometries = TympStarProConverter.FindWideBandTympanometries(tympanometerClient);
	                if (wideBandTympanometries != null)
	                {
	                    tympanometries.AddRange(wideBandTympanometries);
	                }

                    IEnumerable<EtfPatulousTympanometry> etfPatulousTympanometries = TympStarProConverter.FindEtfPatulous(tympanometerClient);
                    if (etfPatulousTympanometries != null)
	                {
                        tympanometries.AddRange(etfPatulousTympanometries);
                    }

	                // The GUID is parsed from the client's session when one exists, otherwise
	                // Guid.Empty is used. A battery is returned even when every category came back
	                // empty.
	                ClinicalSessionInfo sessionInfo = TympStarProConverter.FindSessionInfo(tympanometerClient);
	                IPatientDemographics patientDemographics = TympStarProConverter.FindPatientDemographics(tympanometerClient);
	                var testBattery = new TestBattery<IxtadorTympanometry.Domain.ModelEntities.Tympanometry>(
	                    tympanometries,
	                    sessionInfo,
	                    patientDemographics,
	                    tympanometerClient?.Session != null ? new Guid(tympanometerClient.Session.Guid) : Guid.Empty);


	                return testBattery;
	            }

	            /// <summary>
	            /// takes a node of the xml file containing the tests
	            /// </summary>
	            /// <param name="mostRecentSession"></param>
	            /// <param name="instrumentVersion"></param>
	            /// <returns></returns>
	            private static Client FindTympanometerClient(XNode mostRecentSession, string instrumentVersion)
	            {
                    Client tympanometerClient;
	                // This reader is created up front so that a null node returns null early. The
	                // 1.0 and 1.1 branches deserialize from it, while the other branches open a
	                // fresh reader on the same node.
	                XmlReader mostRecentSessionXmlReader = mostRecentSession?.CreateReader();

	                if (mostRecentSessionXmlReader == null)
	                {
	                    return null;
	                }

	                try
	                {
	                    //Converts older versions of the data into the most recent.
	                    switch (instrumentVersion)
	                    {
	                        // Older schemas are deserialized with their own type and then upgraded
	                        // one step per ClientConverter call: 1.0 to 1.1, then to 1.2.1, then
	                        // to 2.0.
	                        case TympStarProVersion10:
	                            var serializerTSP101 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client));
	                            var oneOneClientTSP101 = ClientConverter.ConvertToOneOne((Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client)serializerTSP101.Deserialize(mostRecentSessionXmlReader));
	                            var oneTwoOneClientTSP101 = ClientConverter.ConvertToOneTwoOne(oneOneClientTSP101);
	                            tympanometerClient = ClientConverter.ConvertToTwoZero(oneTwoOneClientTSP101);
	                            break;
	                        case TympStarProVersion11:
	                            var serializerTSP111 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_One.Client));
	                            var oneTwoOneClientTSP111 = ClientConverter.ConvertToOneTwoOne((Instruments.Tympanometers.TympStarPro.Xml.One_One.Client)serializerTSP111.Deserialize(mostRecentSessionXmlReader));
	                            tympanometerClient = ClientConverter.ConvertToTwoZero(oneTwoOneClientTSP111);
	                            break;
	                        // "1.2.0" and "1.2.1" share the One_Two_One schema and a single
	                        // conversion to Two_Zero.
	                        case TympStarProVersion120: // Road Runner 2.0
                            case TympStarProVersion121: // Road Runner 2.1
	                            var serializerTSP121 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client));
	                            tympanometerClient = ClientConverter.ConvertToTwoZero((Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client)serializerTSP121.Deserialize(mostRecentSession.CreateReader()));
	                            break;
	                        case TympStarProVersion20: // Road Runner 2.2 and onward
	                            var serializerTSP20 = new System.Xml.Serialization.XmlSerializer(typeof(Client));
	                            tympanometerClient = (Client)serializerTSP20.Deserialize(mostRecentSession.CreateReader());
	                            break;
	                        // Unlisted versions are read exactly as the "2.0" case reads them,
	                        // directly into the Two_Zero client with no conversion.
	                        default:
	                            var serializerDefault = new System.Xml.Serialization.XmlSerializer(typeof(Client));
	                            tympanometerClient = (Client)serializerDefault.Deserialize(mostRecentSession.CreateReader());
	                            break;
	                    }

	                    return tympanometerClient;
	                }
	                catch (Exception e)
	                {
	                    // Any failure, such as XmlSerializer's InvalidOperationException for a
	                    // mismatched document, is logged with its own and its inner exception's
	                    // message and turned into a null client instead of being rethrown.
	                    Logger logger = LogManager.GetCurrentClassLogger();
	                    logger.Error(e.Message);
	                    logger.Error(e.InnerException?.Message);

	                    return null;
	                }
	            }

	            /// <summary>
	            /// Find Tympanometer (tsp1) from node of xml file containing test
	            /// </summary>
	            /// <param name="mostRecentSession"></param>
	            /// <param name="instrumentVersion"></param>
	            /// <returns></returns>
	            private static Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client FindTympanometerClientFromTSP1(XNode mostRecentSession, string instrumentVersion)
	            {
                    // Mirrors FindTympanometerClient, but the upgrade chain stops at the
                    // One_Two_One client, which is the form the ARLT lookup takes.
                    Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client tympanometerClient = null;
	                XmlReader mostRecentSessionXmlReader = mostRecentSession?.CreateReader();

	                if (mostRecentSessionXmlReader == null)
	                {
	                    return null;
	                }

	                try
	                {
	                    //Converts older versions of the data into the most recent.
	                    switch (instrumentVersion)
	                    {
	                        case TympStarProVersion10:
	                            var serializerTSP101 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client));
	                            var oneOneClientTSP101 = ClientConverter.ConvertToOneOne((Instruments.Tympanometers.TympStarPro.Xml.One_Zero.Client)serializerTSP101.Deserialize(mostRecentSessionXmlReader));
	                            tympanometerClient = ClientConverter.ConvertToOneTwoOne(oneOneClientTSP101);
	                            break;
	                        case TympStarProVersion11:
	                            var serializerTSP111 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_One.Client));
	                            tympanometerClient = ClientConverter.ConvertToOneTwoOne((Instruments.Tympanometers.TympStarPro.Xml.One_One.Client)serializerTSP111.Deserialize(mostRecentSessionXmlReader));
	                            break;
	                        // Three version strings share the One_Two_One schema, including the
	                        // short "1.2" form.
	                        case TympStarProVersion120: // Road Runner 2.0
	                        case TympStarProVersion121:
	                        case TympStarProVersion12: // Road Runner 2.1
	                            var serializerTSP121 = new System.Xml.Serialization.XmlSerializer(typeof(Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client));
	                            tympanometerClient = (Instruments.Tympanometers.TympStarPro.Xml.One_Two_One.Client)serializerTSP121.Deserialize(mostRecentSession.CreateReader());
	                            break;
	                    }

	                    // There is no default branch, so a version outside the listed cases leaves
	                    // the client null and returns it without logging anything.
	                    return tympanometerClient;
	                }
	                catch (Exception e)
	                {
	                    // Errors are logged and swallowed as in FindTympanometerClient, so the
	                    // caller sees only a null client.
	                    Logger logger = LogManager.GetCurrentClassLogger();
	                    logger.Error(e.Message);
	                    logger.Error(e.InnerException?.Message);

	                    return null;
	                }
	            }

	            #region IDisposable Members

	            /// <summary>
	            /// Ensure that all resources are disposed
	            /// </summary>
	            public void Dispose()
	            {
	            }

	            #endregion
	        }

        #endregion End Internal Methods

        /// <summary>
        /// Shows the compare-audiogram control only when the current test family is Audiometry, the
        /// patient has more than one session, and the selected session is not merged and has no
        /// pending changes according to IsChanged. Its pure-tone flag must also be true through the
        /// whole null-conditional chain; any failing or null step collapses the control.
        /// </summary>
        private void UpdateCompareAudiogramVisibility()
        {
            Session selectedSession = sessionHolder.Principal;

            Patient patient = patientHolder.Principal;
            
            // With two sessions, an unchanged selected session and pure-tone data, the result is
            // Visible. With one session, or after the session is edited, it is Collapsed. The ==
            // true comparison turns a null anywhere in the SpiritIIAudData chain into false.
            Visibility compareAudiogramVisibility =
                Equals(mainOffice.CurrentTestFamily, TestFamily.Audiometry)
                    && patient != null
                    && patient.Sessions.Count() > 1
                    && selectedSession != null
                    && !selectedSession.IsChanged()
                    && selectedSession.SpiritIIAudData?.DeviceAudSession?.AudData?.HasPureToneData == true && !sessionHolder.Principal.IsMergedSession
                    ? Visibility.Visible
                    : Visibility.Collapsed;

            // Returning early when nothing changed skips the write and the collapse step below, so
            // an expanded compare view stays as it is while visibility remains Visible.
            if (informationPanelViewModelProperty.Value.CompareAudiogramVisibility == compareAudiogramVisibility)
            {
                return;
            }

            informationPanelViewModelProperty.Value.CompareAudiogramVisibility = compareAudiogramVisibility;

			// Special condition if the compare audiogram goes away, hide it.
			if (!Equals(compareAudiogramVisibility, Visibility.Visible))
			{
				// Collapsing the control also clears IsExpanded, so the compare view is not still
				// marked expanded when the control next becomes visible.
				informationPanelViewModelProperty.Value.CompareAudiogramViewModel.IsExpanded = false;
			}
        }


        #endregion End Class Methods

        /// <summary>
        /// Detaches both handlers from the wide-band view model so it no longer calls into this
        /// one. The template service is then asked to dispose its editor and manager windows along
        /// with their view models.
        /// </summary>
        public override void Dispose()
        {
            mainWideBandTympViewModelProperty.Value.DisplayWideBandProbeToneCombobox -= Value_DisplayWideBandProbeToneCombobox;
            mainWideBandTympViewModelProperty.Value.HideWideBandProbeToneCombobox -= Value_HideWideBandProbeToneCombobox;

            templateService.DisposeTemplateEditorWindowAndViewModel();
            templateService.DisposeTemplateManagerWindowAndViewModel();
        }

		/// <summary>
		/// StartBusy and StopBusy set isBusy and the UI-refresh property together. There is no
		/// counter, so nested StartBusy calls end the busy state at the first StopBusy.
		/// </summary>
		private void StartBusy()
		{
			isBusy = true;
			uIRefreshProperty.Value = true;
		}

		private void StopBusy()
		{
			isBusy = false;
			uIRefreshProperty.Value = false;
		}

		/// <summary>
		/// The IO-activity flag is independent of the busy flag and can be on while the view model
		/// is not busy, or off while it is.
		/// </summary>
		private void StartIOActivity()
		{
			ioActivityProperty.Value = true;
		}

		private void StopIOActivity()
		{
			ioActivityProperty.Value = false;
		}
    }
}
