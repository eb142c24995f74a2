namespace ValbeLia.IxtadorTympanometry.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ValbeLia.IxtadorTympanometry.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ABSPhrase {
            get {
                return ResourceManager.GetString("ABSPhrase", resourceCulture);
            }
        }
        
        public static string Adult {
            get {
                return ResourceManager.GetString("Adult", resourceCulture);
            }
        }
        
        public static string AllegroPhrase {
            get {
                return ResourceManager.GetString("AllegroPhrase", resourceCulture);
            }
        }
        
        public static string Blocking {
            get {
                return ResourceManager.GetString("Blocking", resourceCulture);
            }
        }
        
        public static string Both {
            get {
                return ResourceManager.GetString("Both", resourceCulture);
            }
        }
        
        public static string BroadBandNoise {
            get {
                return ResourceManager.GetString("BroadBandNoise", resourceCulture);
            }
        }
        
        public static string BufferOverflow {
            get {
                return ResourceManager.GetString("BufferOverflow", resourceCulture);
            }
        }
        
        public static string C1 {
            get {
                return ResourceManager.GetString("C1", resourceCulture);
            }
        }
        
        public static string C1Phrase {
            get {
                return ResourceManager.GetString("C1Phrase", resourceCulture);
            }
        }
        
        public static string Click {
            get {
                return ResourceManager.GetString("Click", resourceCulture);
            }
        }
        
        public static string ContralateralNone {
            get {
                return ResourceManager.GetString("ContralateralNone", resourceCulture);
            }
        }
        
        public static string ContralateralPhrase {
            get {
                return ResourceManager.GetString("ContralateralPhrase", resourceCulture);
            }
        }
        
        public static string CouldnotTestIntensityTooHighPhrase {
            get {
                return ResourceManager.GetString("CouldnotTestIntensityTooHighPhrase", resourceCulture);
            }
        }
        
        public static string CouldNotTestThresholdNotFoundPhrase {
            get {
                return ResourceManager.GetString("CouldNotTestThresholdNotFoundPhrase", resourceCulture);
            }
        }
        
        public static string Db {
            get {
                return ResourceManager.GetString("Db", resourceCulture);
            }
        }
        
        public static string Decay {
            get {
                return ResourceManager.GetString("Decay", resourceCulture);
            }
        }
        
        public static string DidNotTestPhrase {
            get {
                return ResourceManager.GetString("DidNotTestPhrase", resourceCulture);
            }
        }
        
        public static string DiffPhrase {
            get {
                return ResourceManager.GetString("DiffPhrase", resourceCulture);
            }
        }
        
        public static string EarCanalVol {
            get {
                return ResourceManager.GetString("EarCanalVol", resourceCulture);
            }
        }
        
        public static string EarCanalVolume {
            get {
                return ResourceManager.GetString("EarCanalVolume", resourceCulture);
            }
        }
        
        public static string EcvPhrase {
            get {
                return ResourceManager.GetString("EcvPhrase", resourceCulture);
            }
        }
        
        public static string EtfPerforatedTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("EtfPerforatedTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string EtfTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("EtfTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string External {
            get {
                return ResourceManager.GetString("External", resourceCulture);
            }
        }
        
        public static string FailedToDeletePatient {
            get {
                return ResourceManager.GetString("FailedToDeletePatient", resourceCulture);
            }
        }
        
        public static string FailedToLoadPatient {
            get {
                return ResourceManager.GetString("FailedToLoadPatient", resourceCulture);
            }
        }
        
        public static string FailedToSavePatient {
            get {
                return ResourceManager.GetString("FailedToSavePatient", resourceCulture);
            }
        }
        
        public static string FallLabel {
            get {
                return ResourceManager.GetString("FallLabel", resourceCulture);
            }
        }
        
        public static string FallPhrase {
            get {
                return ResourceManager.GetString("FallPhrase", resourceCulture);
            }
        }
        
        public static string Norrinix {
            get {
                return ResourceManager.GetString("Norrinix", resourceCulture);
            }
        }
        
        public static string HearingLevelAsteriskPhrase {
            get {
                return ResourceManager.GetString("HearingLevelAsteriskPhrase", resourceCulture);
            }
        }
        
        public static string HearingLevelPhrase {
            get {
                return ResourceManager.GetString("HearingLevelPhrase", resourceCulture);
            }
        }
        
        public static string HighBandNoise {
            get {
                return ResourceManager.GetString("HighBandNoise", resourceCulture);
            }
        }
        
        public static string Hz1000 {
            get {
                return ResourceManager.GetString("Hz1000", resourceCulture);
            }
        }
        
        public static string Hz1050 {
            get {
                return ResourceManager.GetString("Hz1050", resourceCulture);
            }
        }
        
        public static string Hz1100 {
            get {
                return ResourceManager.GetString("Hz1100", resourceCulture);
            }
        }
        
        public static string Hz1150 {
            get {
                return ResourceManager.GetString("Hz1150", resourceCulture);
            }
        }
        
        public static string Hz1200 {
            get {
                return ResourceManager.GetString("Hz1200", resourceCulture);
            }
        }
        
        public static string Hz1250 {
            get {
                return ResourceManager.GetString("Hz1250", resourceCulture);
            }
        }
        
        public static string Hz1300 {
            get {
                return ResourceManager.GetString("Hz1300", resourceCulture);
            }
        }
        
        public static string Hz1350 {
            get {
                return ResourceManager.GetString("Hz1350", resourceCulture);
            }
        }
        
        public static string Hz1400 {
            get {
                return ResourceManager.GetString("Hz1400", resourceCulture);
            }
        }
        
        public static string Hz1450 {
            get {
                return ResourceManager.GetString("Hz1450", resourceCulture);
            }
        }
        
        public static string Hz1500 {
            get {
                return ResourceManager.GetString("Hz1500", resourceCulture);
            }
        }
        
        public static string Hz1550 {
            get {
                return ResourceManager.GetString("Hz1550", resourceCulture);
            }
        }
        
        public static string Hz1600 {
            get {
                return ResourceManager.GetString("Hz1600", resourceCulture);
            }
        }
        
        public static string Hz1650 {
            get {
                return ResourceManager.GetString("Hz1650", resourceCulture);
            }
        }
        
        public static string Hz1700 {
            get {
                return ResourceManager.GetString("Hz1700", resourceCulture);
            }
        }
        
        public static string Hz1750 {
            get {
                return ResourceManager.GetString("Hz1750", resourceCulture);
            }
        }
        
        public static string Hz1800 {
            get {
                return ResourceManager.GetString("Hz1800", resourceCulture);
            }
        }
        
        public static string Hz1850 {
            get {
                return ResourceManager.GetString("Hz1850", resourceCulture);
            }
        }
        
        public static string Hz1900 {
            get {
                return ResourceManager.GetString("Hz1900", resourceCulture);
            }
        }
        
        public static string Hz1950 {
            get {
                return ResourceManager.GetString("Hz1950", resourceCulture);
            }
        }
        
        public static string Hz2000 {
            get {
                return ResourceManager.GetString("Hz2000", resourceCulture);
            }
        }
        
        public static string Hz226 {
            get {
                return ResourceManager.GetString("Hz226", resourceCulture);
            }
        }
        
        public static string Hz250 {
            get {
                return ResourceManager.GetString("Hz250", resourceCulture);
            }
        }
        
        public static string Hz300 {
            get {
                return ResourceManager.GetString("Hz300", resourceCulture);
            }
        }
        
        public static string Hz350 {
            get {
                return ResourceManager.GetString("Hz350", resourceCulture);
            }
        }
        
        public static string Hz400 {
            get {
                return ResourceManager.GetString("Hz400", resourceCulture);
            }
        }
        
        public static string Hz450 {
            get {
                return ResourceManager.GetString("Hz450", resourceCulture);
            }
        }
        
        public static string Hz500 {
            get {
                return ResourceManager.GetString("Hz500", resourceCulture);
            }
        }
        
        public static string Hz550 {
            get {
                return ResourceManager.GetString("Hz550", resourceCulture);
            }
        }
        
        public static string Hz600 {
            get {
                return ResourceManager.GetString("Hz600", resourceCulture);
            }
        }
        
        public static string Hz650 {
            get {
                return ResourceManager.GetString("Hz650", resourceCulture);
            }
        }
        
        public static string Hz678 {
            get {
                return ResourceManager.GetString("Hz678", resourceCulture);
            }
        }
        
        public static string Hz700 {
            get {
                return ResourceManager.GetString("Hz700", resourceCulture);
            }
        }
        
        public static string Hz750 {
            get {
                return ResourceManager.GetString("Hz750", resourceCulture);
            }
        }
        
        public static string Hz800 {
            get {
                return ResourceManager.GetString("Hz800", resourceCulture);
            }
        }
        
        public static string Hz850 {
            get {
                return ResourceManager.GetString("Hz850", resourceCulture);
            }
        }
        
        public static string Hz900 {
            get {
                return ResourceManager.GetString("Hz900", resourceCulture);
            }
        }
        
        public static string Hz950 {
            get {
                return ResourceManager.GetString("Hz950", resourceCulture);
            }
        }
        
        public static string Infant {
            get {
                return ResourceManager.GetString("Infant", resourceCulture);
            }
        }
        
        public static string InvalidMultiHzProbeTone {
            get {
                return ResourceManager.GetString("InvalidMultiHzProbeTone", resourceCulture);
            }
        }
        
        public static string InvalidWideBandFrequency {
            get {
                return ResourceManager.GetString("InvalidWideBandFrequency", resourceCulture);
            }
        }
        
        public static string IpsiAndContralateralPhrase {
            get {
                return ResourceManager.GetString("IpsiAndContralateralPhrase", resourceCulture);
            }
        }
        
        public static string Ipsilateral {
            get {
                return ResourceManager.GetString("Ipsilateral", resourceCulture);
            }
        }
        
        public static string IpsilateralNone {
            get {
                return ResourceManager.GetString("IpsilateralNone", resourceCulture);
            }
        }
        
        public static string Left {
            get {
                return ResourceManager.GetString("Left", resourceCulture);
            }
        }
        
        public static string LevelTooHigh {
            get {
                return ResourceManager.GetString("LevelTooHigh", resourceCulture);
            }
        }
        
        public static string Live {
            get {
                return ResourceManager.GetString("Live", resourceCulture);
            }
        }
        
        public static string LowBandNoise {
            get {
                return ResourceManager.GetString("LowBandNoise", resourceCulture);
            }
        }
        
        public static string MaximumLengthViolation {
            get {
                return ResourceManager.GetString("MaximumLengthViolation", resourceCulture);
            }
        }
        
        public static string MaximumLineCountViolation {
            get {
                return ResourceManager.GetString("MaximumLineCountViolation", resourceCulture);
            }
        }
        
        public static string MaximumLineLengthViolation {
            get {
                return ResourceManager.GetString("MaximumLineLengthViolation", resourceCulture);
            }
        }
        
        public static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }
        
        public static string MinimumLengthViolation {
            get {
                return ResourceManager.GetString("MinimumLengthViolation", resourceCulture);
            }
        }
        
        public static string MissingPatientIdPhrase {
            get {
                return ResourceManager.GetString("MissingPatientIdPhrase", resourceCulture);
            }
        }
        
        public static string MonthPhrase {
            get {
                return ResourceManager.GetString("MonthPhrase", resourceCulture);
            }
        }
        
        public static string MonthsPhrase {
            get {
                return ResourceManager.GetString("MonthsPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzDeltaPhrase {
            get {
                return ResourceManager.GetString("MultiHzDeltaPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzDeltaTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("MultiHzDeltaTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzLiveTympPhrase {
            get {
                return ResourceManager.GetString("MultiHzLiveTympPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzRawTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("MultiHzRawTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzRawTympPhrase {
            get {
                return ResourceManager.GetString("MultiHzRawTympPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzResonancePhrase {
            get {
                return ResourceManager.GetString("MultiHzResonancePhrase", resourceCulture);
            }
        }
        
        public static string MultiHzResonanceTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("MultiHzResonanceTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzSavedTymp1Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTymp1Phrase", resourceCulture);
            }
        }
        
        public static string MultiHzSavedTymp2Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTymp2Phrase", resourceCulture);
            }
        }
        
        public static string MultiHzSavedTymp3Phrase {
            get {
                return ResourceManager.GetString("MultiHzSavedTymp3Phrase", resourceCulture);
            }
        }
        
        public static string MultiHzStandardPhrase {
            get {
                return ResourceManager.GetString("MultiHzStandardPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzStandardTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("MultiHzStandardTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string MultiHzTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("MultiHzTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string MultiTonePhrase {
            get {
                return ResourceManager.GetString("MultiTonePhrase", resourceCulture);
            }
        }
        
        public static string NarrowBandNoisePhrase {
            get {
                return ResourceManager.GetString("NarrowBandNoisePhrase", resourceCulture);
            }
        }
        
        public static string NewerDataPhrase {
            get {
                return ResourceManager.GetString("NewerDataPhrase", resourceCulture);
            }
        }
        
        public static string NoDataPhrase {
            get {
                return ResourceManager.GetString("NoDataPhrase", resourceCulture);
            }
        }
        
        public static string NoError {
            get {
                return ResourceManager.GetString("NoError", resourceCulture);
            }
        }
        
        public static string NonAcoustic {
            get {
                return ResourceManager.GetString("NonAcoustic", resourceCulture);
            }
        }
        
        public static string NoReflexPhrase {
            get {
                return ResourceManager.GetString("NoReflexPhrase", resourceCulture);
            }
        }
        
        public static string NotAvailablePhrase {
            get {
                return ResourceManager.GetString("NotAvailablePhrase", resourceCulture);
            }
        }
        
        public static string NotConfiguredPhrase {
            get {
                return ResourceManager.GetString("NotConfiguredPhrase", resourceCulture);
            }
        }
        
        public static string NotSetPhrase {
            get {
                return ResourceManager.GetString("NotSetPhrase", resourceCulture);
            }
        }
        
        public static string NotTestedPhrase {
            get {
                return ResourceManager.GetString("NotTestedPhrase", resourceCulture);
            }
        }
        
        public static string NotUsed {
            get {
                return ResourceManager.GetString("NotUsed", resourceCulture);
            }
        }
        
        public static string NtCalPhrase {
            get {
                return ResourceManager.GetString("NtCalPhrase", resourceCulture);
            }
        }
        
        public static string OffPhase {
            get {
                return ResourceManager.GetString("OffPhase", resourceCulture);
            }
        }
        
        public static string OffPhrase {
            get {
                return ResourceManager.GetString("OffPhrase", resourceCulture);
            }
        }
        
        public static string OnPhase {
            get {
                return ResourceManager.GetString("OnPhase", resourceCulture);
            }
        }
        
        public static string OnPhrase {
            get {
                return ResourceManager.GetString("OnPhrase", resourceCulture);
            }
        }
        
        public static string P1Label {
            get {
                return ResourceManager.GetString("P1Label", resourceCulture);
            }
        }
        
        public static string P2Label {
            get {
                return ResourceManager.GetString("P2Label", resourceCulture);
            }
        }
        
        public static string P3Label {
            get {
                return ResourceManager.GetString("P3Label", resourceCulture);
            }
        }
        
        public static string P4Label {
            get {
                return ResourceManager.GetString("P4Label", resourceCulture);
            }
        }
        
        public static string PatientIdentifierMustBeUnique {
            get {
                return ResourceManager.GetString("PatientIdentifierMustBeUnique", resourceCulture);
            }
        }
        
        public static string PatulousETFTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("PatulousETFTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string PercentOfMaxAmpitudePhrase {
            get {
                return ResourceManager.GetString("PercentOfMaxAmpitudePhrase", resourceCulture);
            }
        }
        
        public static string PercentSymbol {
            get {
                return ResourceManager.GetString("PercentSymbol", resourceCulture);
            }
        }
        
        public static string PressureCalibrationLevelOutOfRange {
            get {
                return ResourceManager.GetString("PressureCalibrationLevelOutOfRange", resourceCulture);
            }
        }
        
        public static string ProbeNotCalibrated {
            get {
                return ResourceManager.GetString("ProbeNotCalibrated", resourceCulture);
            }
        }
        
        public static string ProbeNotConnected {
            get {
                return ResourceManager.GetString("ProbeNotConnected", resourceCulture);
            }
        }
        
        public static string ProbeNotWbtCalibrated {
            get {
                return ResourceManager.GetString("ProbeNotWbtCalibrated", resourceCulture);
            }
        }
        
        public static string ProbeRemovedFromEarUnderTest {
            get {
                return ResourceManager.GetString("ProbeRemovedFromEarUnderTest", resourceCulture);
            }
        }
        
        public static string PulsedContralateral {
            get {
                return ResourceManager.GetString("PulsedContralateral", resourceCulture);
            }
        }
        
        public static string PumpLeakingError {
            get {
                return ResourceManager.GetString("PumpLeakingError", resourceCulture);
            }
        }
        
        public static string Recorded {
            get {
                return ResourceManager.GetString("Recorded", resourceCulture);
            }
        }
        
        public static string ReflexDecayPhrase {
            get {
                return ResourceManager.GetString("ReflexDecayPhrase", resourceCulture);
            }
        }
        
        public static string ReflexDecayTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("ReflexDecayTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string ReflexDetectedPhrase {
            get {
                return ResourceManager.GetString("ReflexDetectedPhrase", resourceCulture);
            }
        }
        
        public static string ReflexLevelNotFound {
            get {
                return ResourceManager.GetString("ReflexLevelNotFound", resourceCulture);
            }
        }
        
        public static string ReflexThresholdPhrase {
            get {
                return ResourceManager.GetString("ReflexThresholdPhrase", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RiseLabel {
            get {
                return ResourceManager.GetString("RiseLabel", resourceCulture);
            }
        }
        
        public static string RisePhrase {
            get {
                return ResourceManager.GetString("RisePhrase", resourceCulture);
            }
        }
        
        public static string ShoulderBoxNotConected {
            get {
                return ResourceManager.GetString("ShoulderBoxNotConected", resourceCulture);
            }
        }
        
        public static string SoundPressureLevelPhrase {
            get {
                return ResourceManager.GetString("SoundPressureLevelPhrase", resourceCulture);
            }
        }
        
        public static string SteadyContralateral {
            get {
                return ResourceManager.GetString("SteadyContralateral", resourceCulture);
            }
        }
        
        public static string TestDescriptionPhrase {
            get {
                return ResourceManager.GetString("TestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string TimeFromStimulusPhrase {
            get {
                return ResourceManager.GetString("TimeFromStimulusPhrase", resourceCulture);
            }
        }
        
        public static string TimeUnitPhrase {
            get {
                return ResourceManager.GetString("TimeUnitPhrase", resourceCulture);
            }
        }
        
        public static string Tone1000Hz {
            get {
                return ResourceManager.GetString("Tone1000Hz", resourceCulture);
            }
        }
        
        public static string Tone2000Hz {
            get {
                return ResourceManager.GetString("Tone2000Hz", resourceCulture);
            }
        }
        
        public static string Tone250Hz {
            get {
                return ResourceManager.GetString("Tone250Hz", resourceCulture);
            }
        }
        
        public static string Tone4000Hz {
            get {
                return ResourceManager.GetString("Tone4000Hz", resourceCulture);
            }
        }
        
        public static string Tone500Hz {
            get {
                return ResourceManager.GetString("Tone500Hz", resourceCulture);
            }
        }
        
        public static string TotolLabel {
            get {
                return ResourceManager.GetString("TotolLabel", resourceCulture);
            }
        }
        
        public static string TSPReflexResultErrorPhrase {
            get {
                return ResourceManager.GetString("TSPReflexResultErrorPhrase", resourceCulture);
            }
        }
        
        public static string TympStar {
            get {
                return ResourceManager.GetString("TympStar", resourceCulture);
            }
        }
        
        public static string TympStarPro2Phrase {
            get {
                return ResourceManager.GetString("TympStarPro2Phrase", resourceCulture);
            }
        }
        
        public static string TympStarProPhrase {
            get {
                return ResourceManager.GetString("TympStarProPhrase", resourceCulture);
            }
        }
        
        public static string UndefinedError {
            get {
                return ResourceManager.GetString("UndefinedError", resourceCulture);
            }
        }
        
        public static string VeaCm3Phrase {
            get {
                return ResourceManager.GetString("VeaCm3Phrase", resourceCulture);
            }
        }
        
        public static string violationMessage {
            get {
                return ResourceManager.GetString("violationMessage", resourceCulture);
            }
        }
        
        public static string ViolationPhrase {
            get {
                return ResourceManager.GetString("ViolationPhrase", resourceCulture);
            }
        }
        
        public static string WBAbsorbanceCalculatedPhrase {
            get {
                return ResourceManager.GetString("WBAbsorbanceCalculatedPhrase", resourceCulture);
            }
        }
        
        public static string WBAbsorbanceMeasuredPhrase {
            get {
                return ResourceManager.GetString("WBAbsorbanceMeasuredPhrase", resourceCulture);
            }
        }
        
        public static string WBTPhrase {
            get {
                return ResourceManager.GetString("WBTPhrase", resourceCulture);
            }
        }
        
        public static string WBUserTab1Phrase {
            get {
                return ResourceManager.GetString("WBUserTab1Phrase", resourceCulture);
            }
        }
        
        public static string WBUserTab2Phrase {
            get {
                return ResourceManager.GetString("WBUserTab2Phrase", resourceCulture);
            }
        }
        
        public static string WBUserTab3Phrase {
            get {
                return ResourceManager.GetString("WBUserTab3Phrase", resourceCulture);
            }
        }
        
        public static string WBUserTabPhrase {
            get {
                return ResourceManager.GetString("WBUserTabPhrase", resourceCulture);
            }
        }
        
        public static string WideBandStandard1000Phrase {
            get {
                return ResourceManager.GetString("WideBandStandard1000Phrase", resourceCulture);
            }
        }
        
        public static string WideBandStandard226Phrase {
            get {
                return ResourceManager.GetString("WideBandStandard226Phrase", resourceCulture);
            }
        }
        
        public static string WideBandStandard678Phrase {
            get {
                return ResourceManager.GetString("WideBandStandard678Phrase", resourceCulture);
            }
        }
        
        public static string WideBandStandard800Phrase {
            get {
                return ResourceManager.GetString("WideBandStandard800Phrase", resourceCulture);
            }
        }
        
        public static string WideBandStandardPhrase {
            get {
                return ResourceManager.GetString("WideBandStandardPhrase", resourceCulture);
            }
        }
        
        public static string WideBandTestDescriptionPhrase {
            get {
                return ResourceManager.GetString("WideBandTestDescriptionPhrase", resourceCulture);
            }
        }
        
        public static string YearPhrase {
            get {
                return ResourceManager.GetString("YearPhrase", resourceCulture);
            }
        }
        
        public static string YearsPhrase {
            get {
                return ResourceManager.GetString("YearsPhrase", resourceCulture);
            }
        }
        
        public static string Yes {
            get {
                return ResourceManager.GetString("Yes", resourceCulture);
            }
        }
    }
}
