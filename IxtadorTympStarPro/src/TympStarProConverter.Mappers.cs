/*
 * Holds fixed lookup tables that pair values read from two instrument XML schemas, the Two_Zero
 * and One_Two_One namespaces, with the enums of the domain model. Each table is an array of Tuple
 * rows. Item1 holds the schema-side key (an enum, an int or a string) and the last item holds the
 * domain value. StimulusEarStatusMapper is the one table that needs a pair of keys to pick its
 * result. The tables suffixed TSP1 repeat a Two_Zero table for the matching One_Two_One types and
 * land on the same domain values, so data from either schema gives identical domain results. Every
 * table is built once, by the static initializer, when the class is first touched, and nothing
 * here changes it afterwards.
 */
using System;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorTympanometry.Domain.Model;
using NLog;
namespace ValbeLia.Instruments.Tympanometers.TympStarPro.Xml
{
    public partial class TympStarProConverter
    {
        #region Static Fields/Properties

        /// <summary>
        /// Four rows, one for each admittance value, and each domain value appears once, so a
        /// search from either side finds at most one row. The schema member BG pairs with Bg, whose
        /// casing differs, so a case-sensitive match by member name would miss this pair; the
        /// explicit row covers it. The readonly modifier fixes only the array reference, so slots
        /// could still be overwritten, while each Tuple itself is immutable. That holds for every
        /// table below.
        /// </summary>
        private static readonly Tuple<Two_Zero.Admittance, AdmittanceStatus>[] AdmittanceMapper =
            {
                new Tuple<Two_Zero.Admittance, AdmittanceStatus>(Two_Zero.Admittance.Y, AdmittanceStatus.Y),
                new Tuple<Two_Zero.Admittance, AdmittanceStatus>(Two_Zero.Admittance.B, AdmittanceStatus.B),
                new Tuple<Two_Zero.Admittance, AdmittanceStatus>(Two_Zero.Admittance.G, AdmittanceStatus.G),
                new Tuple<Two_Zero.Admittance, AdmittanceStatus>(Two_Zero.Admittance.BG, AdmittanceStatus.Bg)
            };

        /// <summary>
        /// Mirrors AdmittanceMapper for the One_Two_One enum, row for row and in the same order,
        /// including BG to Bg. The Item2 values match those of AdmittanceMapper, so an admittance
        /// read from either schema becomes the same AdmittanceStatus. A change to one of these two
        /// tables needs the same change in the other, or the two schema versions will convert
        /// differently.
        /// </summary>
        private static readonly Tuple<One_Two_One.Admittance, AdmittanceStatus>[] AdmittanceMapperTSP1 =
            {
                new Tuple<One_Two_One.Admittance, AdmittanceStatus>(One_Two_One.Admittance.Y, AdmittanceStatus.Y),
                new Tuple<One_Two_One.Admittance, AdmittanceStatus>(One_Two_One.Admittance.B, AdmittanceStatus.B),
                new Tuple<One_Two_One.Admittance, AdmittanceStatus>(One_Two_One.Admittance.G, AdmittanceStatus.G),
                new Tuple<One_Two_One.Admittance, AdmittanceStatus>(One_Two_One.Admittance.BG, AdmittanceStatus.Bg)
            };

        /// <summary>
        /// Two rows, Normal and Wide, paired by identical member names. A Two_Zero.PressureRange
        /// value outside these two has no row and matches nothing.
        /// </summary>
        private static readonly Tuple<Two_Zero.PressureRange, PressureRange>[] PressureRangeMapper =
            {
                new Tuple<Two_Zero.PressureRange, PressureRange>(Two_Zero.PressureRange.Normal, PressureRange.Normal),
                new Tuple<Two_Zero.PressureRange, PressureRange>(Two_Zero.PressureRange.Wide, PressureRange.Wide)
            };

        /// <summary>
        /// Keys are plain ints rather than an enum, and they are not sorted (50, 12, 200, 0, -1),
        /// so the table can only be read by scanning in array order. The pairings are exactly as
        /// written: 12 goes with _12Point5DaPaSec, 0 with _600DaPaSec and -1 with Manual. For
        /// example, key 200 matches the row at index 2 and yields _200DaPaSec, while a key such as
        /// 100 matches no row at all. All five keys and all five domain values are distinct, so no
        /// search finds two rows.
        /// </summary>
        private static readonly Tuple<int, PressureRate>[] SweepRateMapper =
            {
                new Tuple<int, PressureRate>(50, PressureRate._50DaPaSec),
                new Tuple<int, PressureRate>(12, PressureRate._12Point5DaPaSec),
                new Tuple<int, PressureRate>(200, PressureRate._200DaPaSec),
                new Tuple<int, PressureRate>(0, PressureRate._600DaPaSec),
                new Tuple<int, PressureRate>(-1, PressureRate.Manual),
            };

        /// <summary>
        /// Seven rows with one domain value each. Error pairs with ERROR, whose casing differs, so
        /// this pair exists only through the explicit row. The remaining six rows share member
        /// names across both sides.
        /// </summary>
        private static readonly Tuple<Two_Zero.ReflexResult, ReflexTestResults>[] ReflexResultMapper =
        {
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.DNT,
                ReflexTestResults.DNT),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.NR,
                ReflexTestResults.NR),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.Yes,
                ReflexTestResults.Yes),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.NS,
                ReflexTestResults.NS),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.CNTITH,
                ReflexTestResults.CNTITH),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.CNTTNF,
                ReflexTestResults.CNTTNF),
            new Tuple<Two_Zero.ReflexResult, ReflexTestResults>(Two_Zero.ReflexResult.Error,
                ReflexTestResults.ERROR)
        };

        /// <summary>
        /// Three rows, Right, Left and Both. Both is a value of its own on each side rather than a
        /// combination of Right and Left.
        /// </summary>
        private static readonly Tuple<Two_Zero.EarSide, Ear>[] EarMapper =
        {
            new Tuple<Two_Zero.EarSide, Ear>(Two_Zero.EarSide.Right, Ear.Right),
            new Tuple<Two_Zero.EarSide, Ear>(Two_Zero.EarSide.Left, Ear.Left),
            new Tuple<Two_Zero.EarSide, Ear>(Two_Zero.EarSide.Both, Ear.Both),
        };

        /// <summary>
        /// Mirrors EarMapper for One_Two_One.EarSide, with the same three domain values in the same
        /// order. Ear data from either schema therefore converges on identical Ear values.
        /// </summary>
        private static readonly Tuple<One_Two_One.EarSide, Ear>[] EarMapperTSP1 =
        {
            new Tuple<One_Two_One.EarSide, Ear>(One_Two_One.EarSide.Right, Ear.Right),
            new Tuple<One_Two_One.EarSide, Ear>(One_Two_One.EarSide.Left, Ear.Left),
            new Tuple<One_Two_One.EarSide, Ear>(One_Two_One.EarSide.Both, Ear.Both),
        };

        /// <summary>
        /// Two rows, On and Off, pairing the schema's TimeFromStimulus with the domain's
        /// StimulusEvent.
        /// </summary>
        private static readonly Tuple<Two_Zero.TimeFromStimulus, StimulusEvent>[] EventMapper =
        {
            new Tuple<Two_Zero.TimeFromStimulus, StimulusEvent>(Two_Zero.TimeFromStimulus.On, StimulusEvent.On),
            new Tuple<Two_Zero.TimeFromStimulus, StimulusEvent>(Two_Zero.TimeFromStimulus.Off, StimulusEvent.Off),
        };

        /// <summary>
        /// Mirrors EventMapper for One_Two_One.TimeFromStimulus, with the same two rows producing
        /// the same StimulusEvent values.
        /// </summary>
        private static readonly Tuple<One_Two_One.TimeFromStimulus, StimulusEvent>[] EventMapperTSP1 =
        {
            new Tuple<One_Two_One.TimeFromStimulus, StimulusEvent>(One_Two_One.TimeFromStimulus.On,
                StimulusEvent.On),
            new Tuple<One_Two_One.TimeFromStimulus, StimulusEvent>(One_Two_One.TimeFromStimulus.Off,
                StimulusEvent.Off),
        };

        /// <summary>
        /// Seven rows: the four labels P1 to P4, then Rise, Fall and Total. Every row pairs
        /// identically named members, and no domain value repeats. The table reads
        /// One_Two_One.Label values and produces LatencyLabel values.
        /// </summary>
        private static readonly Tuple<One_Two_One.Label, LatencyLabel>[] LatencyLabelMapperTSP1 =
        {
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.P1, LatencyLabel.P1),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.P2, LatencyLabel.P2),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.P3, LatencyLabel.P3),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.P4, LatencyLabel.P4),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.Rise, LatencyLabel.Rise),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.Fall, LatencyLabel.Fall),
            new Tuple<One_Two_One.Label, LatencyLabel>(One_Two_One.Label.Total, LatencyLabel.Total)
        };

        /// <summary>
        /// Twelve rows but only eleven distinct domain values, because both NonAcoustic (index 10)
        /// and None (index 11) map to Stimulus.NonAcoustic. Reading schema to domain is
        /// unambiguous. Searching from Stimulus.NonAcoustic back to the schema finds two rows, and
        /// a first-match scan returns NonAcoustic because it comes earlier. Several names change on
        /// the way: BroadBand becomes BroadBandNoise, HighPass becomes HighBandNoise, LowPass
        /// becomes LowBandNoise, and PureTone500 becomes Tone500Hz. The pure tones are ordered as
        /// text (1000, 2000, 250, 4000, 500), not numerically; order matters only for that
        /// duplicate.
        /// </summary>
        private static readonly Tuple<Two_Zero.Stimulus, Stimulus>[] StimulusMapper =
        {
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.BroadBand, Stimulus.BroadBandNoise),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.External, Stimulus.External),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.HighPass, Stimulus.HighBandNoise),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.LowPass, Stimulus.LowBandNoise),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.PureTone1000, Stimulus.Tone1000Hz),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.PureTone2000, Stimulus.Tone2000Hz),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.PureTone250, Stimulus.Tone250Hz),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.PureTone4000, Stimulus.Tone4000Hz),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.PureTone500, Stimulus.Tone500Hz),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.Click, Stimulus.Click),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.NonAcoustic, Stimulus.NonAcoustic),
            new Tuple<Two_Zero.Stimulus, Stimulus>(Two_Zero.Stimulus.None, Stimulus.NonAcoustic)
        };

        /// <summary>
        /// Mirrors StimulusMapper for One_Two_One.Stimulus, with the same twelve rows in the same
        /// order. It also maps both None and NonAcoustic onto Stimulus.NonAcoustic, so the reverse
        /// direction has the same two-row ambiguity and the same first-match result.
        /// </summary>
        private static readonly Tuple<One_Two_One.Stimulus, Stimulus>[] StimulusMapperTSP1 =
        {
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.BroadBand,
                Stimulus.BroadBandNoise),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.External, Stimulus.External),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.HighPass,
                Stimulus.HighBandNoise),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.LowPass,
                Stimulus.LowBandNoise),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.PureTone1000,
                Stimulus.Tone1000Hz),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.PureTone2000,
                Stimulus.Tone2000Hz),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.PureTone250, Stimulus.Tone250Hz),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.PureTone4000,
                Stimulus.Tone4000Hz),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.PureTone500, Stimulus.Tone500Hz),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.Click, Stimulus.Click),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.NonAcoustic, Stimulus.NonAcoustic),
            new Tuple<One_Two_One.Stimulus, Stimulus>(One_Two_One.Stimulus.None, Stimulus.NonAcoustic)
        };

        /// <summary>
        /// The only three-item table. A row is picked by the pair (Item1 ear, Item2 type), and
        /// Item3 is the result. For example, Contra with Steady matches the fifth row and yields
        /// SteadyContralateral. The six rows cover exactly Ipsi and Contra, each with Pulsed,
        /// Steady and None. Two_Zero.StimulusEar.None, which StimulusEarMapper does list, has no
        /// row here, so any pair containing it matches nothing.
        /// </summary>
        private static readonly
            Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>[]
            StimulusEarStatusMapper =
            {
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Ipsi, Two_Zero.StimulusType.Pulsed,
                    StimulusEarStatus.PulsedIpsilateral),
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Ipsi, Two_Zero.StimulusType.Steady,
                    StimulusEarStatus.SteadyIpsilateral),
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Ipsi, Two_Zero.StimulusType.None,
                    StimulusEarStatus.IpsilateralNone),
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Contra, Two_Zero.StimulusType.Pulsed,
                    StimulusEarStatus.PulsedContralateral),
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Contra, Two_Zero.StimulusType.Steady,
                    StimulusEarStatus.SteadyContralateral),
                new Tuple<Two_Zero.StimulusEar, Two_Zero.StimulusType, StimulusEarStatus>(
                    Two_Zero.StimulusEar.Contra, Two_Zero.StimulusType.None,
                    StimulusEarStatus.ContralateralNone)
            };

        /// <summary>
        /// Mirrors StimulusEarStatusMapper for the One_Two_One ear and type enums, with the same
        /// six (ear, type) combinations giving the same StimulusEarStatus values. Like the Two_Zero
        /// table, it needs both keys to match before a row applies. A type match alone never
        /// selects a row.
        /// </summary>
        private static readonly
            Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>[]
            StimulusEarStatusMapperTSP1 =
            {
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Ipsi, One_Two_One.StimulusType.Pulsed,
                    StimulusEarStatus.PulsedIpsilateral),
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Ipsi, One_Two_One.StimulusType.Steady,
                    StimulusEarStatus.SteadyIpsilateral),
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Ipsi, One_Two_One.StimulusType.None,
                    StimulusEarStatus.IpsilateralNone),
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Contra, One_Two_One.StimulusType.Pulsed,
                    StimulusEarStatus.PulsedContralateral),
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Contra, One_Two_One.StimulusType.Steady,
                    StimulusEarStatus.SteadyContralateral),
                new Tuple<One_Two_One.StimulusEar, One_Two_One.StimulusType, StimulusEarStatus>(
                    One_Two_One.StimulusEar.Contra, One_Two_One.StimulusType.None,
                    StimulusEarStatus.ContralateralNone)
            };

        /// <summary>
        /// Four rows, Threshold, Growth, Decay and Latency, each pairing identically named members
        /// one to one.
        /// </summary>
        private static readonly Tuple<Two_Zero.ReflexType, ReflexTypes>[] ReflexTypeMapper =
        {
            new Tuple<Two_Zero.ReflexType, ReflexTypes>(Two_Zero.ReflexType.Threshold, ReflexTypes.Threshold),
            new Tuple<Two_Zero.ReflexType, ReflexTypes>(Two_Zero.ReflexType.Growth, ReflexTypes.Growth),
            new Tuple<Two_Zero.ReflexType, ReflexTypes>(Two_Zero.ReflexType.Decay, ReflexTypes.Decay),
            new Tuple<Two_Zero.ReflexType, ReflexTypes>(Two_Zero.ReflexType.Latency, ReflexTypes.Latency)
        };


        /// <summary>
        /// Four rows. Unknown and Unspecified stay separate on both sides, so the distinction
        /// between them survives the mapping instead of collapsing into one domain value.
        /// </summary>
        private static readonly Tuple<Two_Zero.Gender, Gender>[] GenderMapper =
        {
            new Tuple<Two_Zero.Gender, Gender>(Two_Zero.Gender.Female, Gender.Female),
            new Tuple<Two_Zero.Gender, Gender>(Two_Zero.Gender.Male, Gender.Male),
            new Tuple<Two_Zero.Gender, Gender>(Two_Zero.Gender.Unknown, Gender.Unknown),
            new Tuple<Two_Zero.Gender, Gender>(Two_Zero.Gender.Unspecified, Gender.Unspecified)
        };

        /// <summary>
        /// Three rows that turn the schema's Item-prefixed frequency members into the domain
        /// ProbeTone members, for example Item678Hz into Hz678. The domain type is written with its
        /// full namespace in every row.
        /// </summary>
        private static readonly Tuple<Two_Zero.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>[]
            ProbeToneMapper =
            {
                new Tuple<Two_Zero.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    Two_Zero.ProbeToneFrequency.Item226Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz226),
                new Tuple<Two_Zero.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    Two_Zero.ProbeToneFrequency.Item678Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz678),
                new Tuple<Two_Zero.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    Two_Zero.ProbeToneFrequency.Item1000Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000)
            };

        /// <summary>
        /// Mirrors ProbeToneMapper for One_Two_One.ProbeToneFrequency, with the same three
        /// frequencies in the same order. Both tables give the same ProbeTone values.
        /// </summary>
        private static readonly Tuple<One_Two_One.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>[]
            ProbeToneMapperTSP1 =
            {
                new Tuple<One_Two_One.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    One_Two_One.ProbeToneFrequency.Item226Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz226),
                new Tuple<One_Two_One.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    One_Two_One.ProbeToneFrequency.Item678Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz678),
                new Tuple<One_Two_One.ProbeToneFrequency, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    One_Two_One.ProbeToneFrequency.Item1000Hz, IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000)
            };
        /// <summary>
        /// Keyed by literal strings instead of an enum, with the number and unit written together
        /// and no space, such as "226Hz". Under plain string equality, text like "226 Hz" or
        /// "226hz" matches none of these rows. It has four rows, so it adds an "800Hz" row mapping
        /// to ProbeTone.Hz800, which the enum-keyed ProbeToneMapper does not have.
        /// </summary>
        private static readonly Tuple<string, IxtadorTympanometry.Domain.Model.ProbeTone>[]
            WideBandProbeToneMapper =
            {
                new Tuple<string, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    "226Hz",
                    IxtadorTympanometry.Domain.Model.ProbeTone.Hz226),
                new Tuple<string, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    "678Hz",
                    IxtadorTympanometry.Domain.Model.ProbeTone.Hz678),
                new Tuple<string, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    "800Hz",
                    IxtadorTympanometry.Domain.Model.ProbeTone.Hz800),
                new Tuple<string, IxtadorTympanometry.Domain.Model.ProbeTone>(
                    "1000Hz",
                    IxtadorTympanometry.Domain.Model.ProbeTone.Hz1000)
            };

        /// <summary>
        /// Each key comes from the domain value's own LinguaFranca text. Replace(" ", string.Empty)
        /// deletes every ordinary space, but tabs and other whitespace stay in the key. The text is
        /// read while the static initializer runs, so if LinguaFranca returned null here, the
        /// Replace call would throw. That failure would then surface as a
        /// TypeInitializationException the first time the class is used. There are 37 rows: Hz226,
        /// then Hz250 to Hz2000 in steps of 50. If two labels became equal once their spaces were
        /// removed, a text search would only ever find the earlier row.
        /// </summary>
        private static readonly Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>[]
            MultiHzProbeToneMapper =
            {
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz226.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz226),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz250.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz250),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz300.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz300),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz350.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz350),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz400.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz400),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz450.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz450),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz500.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz500),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz550.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz550),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz600.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz600),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz650.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz650),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz700.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz700),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz750.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz750),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz800.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz800),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz850.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz850),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz900.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz900),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz950.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz950),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1000.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1000),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1050.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1050),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1100.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1100),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1150.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1150),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1200.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1200),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1250.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1250),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1300.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1300),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1350.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1350),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1400.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1400),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1450.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1450),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1500.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1500),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1550.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1550),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1600.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1600),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1650.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1650),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1700.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1700),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1750.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1750),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1800.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1800),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1850.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1850),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1900.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1900),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1950.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz1950),
                new Tuple<string, IxtadorTympanometry.Domain.Model.MultiHzProbeTone>(
                    IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz2000.LinguaFranca.Replace(" ",
                        string.Empty), IxtadorTympanometry.Domain.Model.MultiHzProbeTone.Hz2000)
            };

        /// <summary>
        /// Three rows. Ratio pairs with RatioMl and TympWidth with TympWithDaPa, so these two pairs
        /// exist only through their explicit rows and cannot be found by comparing names. Off pairs
        /// with Off.
        /// </summary>
        private static readonly Tuple<Two_Zero.Gradient, GradientStatus>[] GradientMapper =
        {
            new Tuple<Two_Zero.Gradient, GradientStatus>(Two_Zero.Gradient.Off, GradientStatus.Off),
            new Tuple<Two_Zero.Gradient, GradientStatus>(Two_Zero.Gradient.Ratio, GradientStatus.RatioMl),
            new Tuple<Two_Zero.Gradient, GradientStatus>(Two_Zero.Gradient.TympWidth,
                GradientStatus.TympWithDaPa)
        };

        /// <summary>
        /// Two rows, Probe and Stimulus, pairing the schema's TestDataContralateralEarSide with the
        /// domain ContralateralEarSide.
        /// </summary>
        private static readonly Tuple<Two_Zero.TestDataContralateralEarSide, ContralateralEarSide>[]
            ContralateralEarSideMapper =
            {
                new Tuple<Two_Zero.TestDataContralateralEarSide, ContralateralEarSide>(
                    Two_Zero.TestDataContralateralEarSide.Probe, ContralateralEarSide.Probe),
                new Tuple<Two_Zero.TestDataContralateralEarSide, ContralateralEarSide>(
                    Two_Zero.TestDataContralateralEarSide.Stimulus, ContralateralEarSide.Stimulus)
            };

        /// <summary>
        /// Mirrors ContralateralEarSideMapper for One_Two_One.TestDataContralateralEarSide, with
        /// the same two rows giving the same domain values.
        /// </summary>
        private static readonly Tuple<One_Two_One.TestDataContralateralEarSide, ContralateralEarSide>[]
            ContralateralEarSideMapperTSP1 =
            {
                new Tuple<One_Two_One.TestDataContralateralEarSide, ContralateralEarSide>(
                    One_Two_One.TestDataContralateralEarSide.Probe, ContralateralEarSide.Probe),
                new Tuple<One_Two_One.TestDataContralateralEarSide, ContralateralEarSide>(
                    One_Two_One.TestDataContralateralEarSide.Stimulus, ContralateralEarSide.Stimulus)
            };

        /// <summary>
        /// Two rows, Infant and Adult, pairing the schema's ClientAge with SuiteClientAge. The
        /// trailing comma and blank line add no row, so a Two_Zero.ClientAge value other than these
        /// two matches nothing.
        /// </summary>
        private static readonly Tuple<Two_Zero.ClientAge, SuiteClientAge>[] ClientAgeMapper =
        {
            new Tuple<Two_Zero.ClientAge, SuiteClientAge>(Two_Zero.ClientAge.Infant, SuiteClientAge.Infant),
            new Tuple<Two_Zero.ClientAge, SuiteClientAge>(Two_Zero.ClientAge.Adult, SuiteClientAge.Adult),

        };

        /// <summary>
        /// Thirteen rows, each pairing identically named members one to one. NoError is one of the
        /// rows, so "no error" is carried across as a domain value of its own rather than as the
        /// lack of a row. The order is alphabetical by name and has no effect on results, because
        /// no key or domain value repeats.
        /// </summary>
        private static readonly Tuple<Two_Zero.TestErrorCode, TestErrorCode>[] TestErrorCodeMapper =
        {
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.Blocking,
                TestErrorCode.Blocking),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.BufferOverflow,
                TestErrorCode.BufferOverflow),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.LevelTooHigh,
                TestErrorCode.LevelTooHigh),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.NoError,
                TestErrorCode.NoError),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(
                Two_Zero.TestErrorCode.PressureCalibrationLevelOutOfRange,
                TestErrorCode.PressureCalibrationLevelOutOfRange),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.ProbeNotCalibrated,
                TestErrorCode.ProbeNotCalibrated),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.ProbeNotConnected,
                TestErrorCode.ProbeNotConnected),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.ProbeNotWbtCalibrated,
                TestErrorCode.ProbeNotWbtCalibrated),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(
                Two_Zero.TestErrorCode.ProbeRemovedFromEarUnderTest,
                TestErrorCode.ProbeRemovedFromEarUnderTest),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.PumpLeakingError,
                TestErrorCode.PumpLeakingError),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.ReflexLevelNotFound,
                TestErrorCode.ReflexLevelNotFound),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.ShoulderBoxNotConected,
                TestErrorCode.ShoulderBoxNotConected),
            new Tuple<Two_Zero.TestErrorCode, TestErrorCode>(Two_Zero.TestErrorCode.UndefinedError,
                TestErrorCode.UndefinedError)
        };

        /// <summary>
        /// Three rows, Ipsi, Contra and None. Unlike StimulusEarStatusMapper, this table does give
        /// StimulusEar.None a row, so an ear value that has no status row still has a row here.
        /// </summary>
        private static readonly Tuple<Two_Zero.StimulusEar, StimulusEar>[] StimulusEarMapper =
        {
            new Tuple<Two_Zero.StimulusEar, StimulusEar>(Two_Zero.StimulusEar.Ipsi, StimulusEar.Ipsi),
            new Tuple<Two_Zero.StimulusEar, StimulusEar>(Two_Zero.StimulusEar.Contra, StimulusEar.Contra),
            new Tuple<Two_Zero.StimulusEar, StimulusEar>(Two_Zero.StimulusEar.None, StimulusEar.None)
        };

        /// <summary>
        /// Three rows, None, Absorbance and Reflectance, pairing the schema's WbGraphType with
        /// WbAbsGraphType. None is a mapped value on both sides.
        /// </summary>
        private static readonly Tuple<Two_Zero.WbGraphType, WbAbsGraphType>[] WbGraphTypeMapper =
        {
            new Tuple<Two_Zero.WbGraphType, WbAbsGraphType>(Two_Zero.WbGraphType.None, WbAbsGraphType.None),
            new Tuple<Two_Zero.WbGraphType, WbAbsGraphType>(Two_Zero.WbGraphType.Absorbance,
                WbAbsGraphType.Absorbance),
            new Tuple<Two_Zero.WbGraphType, WbAbsGraphType>(Two_Zero.WbGraphType.Reflectance,
                WbAbsGraphType.Reflectance)
        };


        /// <summary>
        /// Five levels in ascending order, 90 to 110 in steps of 5. Unlike the tables above, this
        /// field lacks readonly, so the array reference itself can be reassigned as well as its
        /// slots overwritten.
        /// </summary>
        private static int[] MaxDbLevels = { 90, 95, 100, 105, 110 };

        #endregion

    }
}
