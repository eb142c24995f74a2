/*
 * A closed set of three intensity units. Each one pairs a fixed moniker with display text that is
 * read from the project's resources when the type is first initialized.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorTympanometry.Properties;

namespace ValbeLia.IxtadorTympanometry.Domain.Model
{
    /// <summary>
    /// IntensityUnit values for controlling units output and units display.
    /// </summary>
    public sealed class IntensityUnit : Enumeration<IntensityUnit>
    {
        /// <summary>
        /// HearingLevel is the default unit.
        /// </summary>
        static IntensityUnit()
        {
            // The field initializers below run before this static constructor body, so
            // HearingLevel already exists when it is assigned.
            DefaultValue = HearingLevel;
        }

        public static readonly IntensityUnit HearingLevel = new IntensityUnit("HearingLevel", Resources.HearingLevelPhrase);
        public static readonly IntensityUnit HearingLevelAsterisk = new IntensityUnit("HearingLevelAsterisk", Resources.HearingLevelAsteriskPhrase);
        public static readonly IntensityUnit SoundPressureLevel = new IntensityUnit("SoundPressureLevel", Resources.SoundPressureLevelPhrase);
        
        /// <summary>
        /// The constructor is private, so only the three fields above create instances. The
        /// linguaFranca argument carries the resource phrase to the base.
        /// </summary>
        private IntensityUnit(string moniker, string linguaFranca)
            : base(moniker, linguaFranca)
        {
        }
    }
}
