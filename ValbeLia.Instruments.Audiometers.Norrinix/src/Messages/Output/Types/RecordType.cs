using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types
{
    /// <summary>
    /// Enumeration of record types that are output by IXTADOR-39 devices.
    /// </summary>
    public class RecordType : Enumeration<RecordType>
    {
        /// <summary>
        /// Audiometry record type.
        /// </summary>
        public static readonly RecordType Audiometry;

        /// <summary>
        /// Tympanometry and reflex at 226 Hz record type.
        /// </summary>
        public static readonly RecordType TympanometryReflex226Hz;

        /// <summary>
        /// Tympanometry and reflex at 1000 Hz record type.
        /// </summary>
        public static readonly RecordType TympanometryReflex1000Hz;

        /// <summary>
        /// Initializes static members of the <see cref="RecordType"/> class.
        /// </summary>
        static RecordType()
        {
            Audiometry = new RecordType("Audiometry");
            TympanometryReflex226Hz = new RecordType("TympanometryReflex226Hz");
            TympanometryReflex1000Hz = new RecordType("TympanometryReflex1000Hz");
            // Audiometry is the fallback when no other record type is chosen.
            DefaultValue = Audiometry;
        }

        /// <summary>
        /// Private so that the three static instances are the only record types.
        /// </summary>
        private RecordType(string moniker)
            : base(moniker)
        {
        }
    }
}
