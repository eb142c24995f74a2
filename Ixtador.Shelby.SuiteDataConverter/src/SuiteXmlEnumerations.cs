/*
 * Declares the enumerations for values found in suite XML, with each member taking an implicit
 * integer from 0 upward in declaration order. Utilities.ToEnum parses text into any of them
 * through Enum.Parse and ignores case, so a member's name is the text it accepts. A string that
 * matches no member is written to the console and the exception is rethrown.
 */
namespace SuiteDataConverter
{
    /// <summary>
    /// Suite SymbolSets
    /// </summary>
    public enum SuiteSymbolSets
    {
        USA,
        Australia,
        China,
        HongKong,
        UK,
        Israel
    }
    /// <summary>
    /// Suite GenderType
    /// </summary>
    public enum SuiteGender
    {
        Male,
        Female,
        Unknown,
        Unspecified
    }

    /// <summary>
    /// Suite Ear
    /// </summary>
    public enum SuiteEar
    {
        /// <summary>
        /// Both is 0, Left is 1 and Right is 2. Enum.Parse also accepts numeric text, so ToEnum on
        /// "2" yields Right, and inserting a member above would shift these numbers.
        /// </summary>
        Both,
        Left,
        Right
    }
    public enum SuiteAssist
    {
        Aided,
        Unaided,
        HearingAid,
        CochlearImplant
    }
    public enum SuiteSignalType
    {
        WhiteNoise,
        SpeechNoise,
        ExtA,
        ExtB,
        Tone,
        NarrowbandNoise,
        Mic,
        Recorded,
        WarbleTone,
        TenNoise,
        CompactDisc,
        PedNoise,
        Undefined,
        NoSignalApplied
    }
    public enum SuiteConductionType
    {
        Air,
        Bone,
        SoundField,
        Forehead
    }
    public enum SuiteTestType
    {
        Alternate,
        PureToneLowFrequency,
        PureToneHighFrequency,
        Sisi,
        Speech,
        QuickSin,
        Bkb,
        Stenger,
        AutomatedAudiometry
    }
    public enum SuiteSyllabic
    {
        Single,
        Multiple
    }
    public enum SuiteBoneVibrator
    {
        Mastoid,
        Forehead,
    }
    public enum SuiteStenger
    {
        Negative,
        Positive
    }
    public enum SuiteSpeechMaterial
    {
        Words,
        Numbers,
        Sentences
    }
    public enum SuiteSpeechMeasurement
    {
        SRT,
        SDT,
        WRS,
        SRS,
        SRSA,
        WRSM,
        WRSS,
        UCL,
        MCL
    }

    public enum SuiteMeasurementType
    {
        HearingLevel,
        HearingLevelBoundRouting,
        MostComfortableLevel,
        MostComfortableLevelBoundRouting,
        UncomfortableLevel,
        UncomfortableLevelBoundRouting,
        Tinnitus,
        TinnitusBoundRouting
    }
    public enum SuiteSpeechSubMeasurement
    {
        /// <summary>
        /// ToEnum on "MCL" gives 8 as SuiteSpeechMeasurement but 1 here, and "UCL" gives 7 there
        /// but 2 here, so the target type decides the number.
        /// </summary>
        HL, MCL, UCL
    }
    public enum SuiteCompletionStatus
    {
        Successful,
        NoResponse,
        NotTested
    }
    public enum SuiteSentenceType
    {
        Basic,
        Hfe,
        HfeLp
    }
    public enum SuiteAgeGroup { Child56, Child710, Child1018, Adult }
}
