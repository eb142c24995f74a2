/*
 * Defines a fixed set of hearing measurement kinds as MeasurementType instances built once in the
 * static constructor, each passing two strings to the Enumeration base, with HearingLevel set as
 * the default.
 */
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.GaldaLin.Domain.Model
{
    public sealed class MeasurementType : Enumeration<MeasurementType>
    {
        #region Fields

        /// <summary>
        /// These fields are readonly and assigned only in the static constructor below.
        /// </summary>
        public static readonly MeasurementType HearingLevel;
        public static readonly MeasurementType HearingLevelBilateral;
        public static readonly MeasurementType MostComfortableLevel;
        public static readonly MeasurementType MostComfortableLevelBilateral;
        public static readonly MeasurementType UncomfortableLevel;
        public static readonly MeasurementType UncomfortableLevelBilateral;
        public static readonly MeasurementType Tinnitus;
        public static readonly MeasurementType TinnitusBilateral;
        /// <summary>
        /// Ten and Weber have no bilateral counterpart, and Ten's first string is upper-case "TEN".
        /// </summary>
        public static readonly MeasurementType Ten;
        public static readonly MeasurementType Weber;

        #endregion

        #region Constructors.

        static MeasurementType()
        {
            HearingLevel = new MeasurementType("HearingLevel", "HTL");
            // The first string of each bilateral entry ends in "BoundRouting", not "Bilateral" as
            // the field name does, while its second string is the plain label plus " Bilateral".
            HearingLevelBilateral = new MeasurementType("HearingLevelBoundRouting", "HTL Bilateral");
            MostComfortableLevel = new MeasurementType("MostComfortableLevel", "MCL");
            MostComfortableLevelBilateral = new MeasurementType("MostComfortableLevelBoundRouting", "MCL Bilateral");
            UncomfortableLevel = new MeasurementType("UncomfortableLevel", "UCL");
            UncomfortableLevelBilateral = new MeasurementType("UncomfortableLevelBoundRouting", "UCL Bilateral");
            Tinnitus = new MeasurementType("Tinnitus", "Tinn");
            TinnitusBilateral = new MeasurementType("TinnitusBoundRouting", "Tinn Bilateral");
            Ten = new MeasurementType("TEN", "TEN");
            Weber = new MeasurementType("Weber", "Weber");

            // This must follow the creation of HearingLevel, or the default would be null.
            DefaultValue = HearingLevel;
        }

        /// <summary>
        /// Being private, only this class can create instances, and it creates just the ten above.
        /// </summary>
        private MeasurementType(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }

        #endregion
    }
}
