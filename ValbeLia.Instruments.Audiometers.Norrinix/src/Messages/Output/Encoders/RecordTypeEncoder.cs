namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
    using ValbeLia.Instruments.Legacy.Messages.Encoders;

    /// <summary>
    ///     An encoder for record types.
    /// </summary>
    public class RecordTypeEncoder : OneCharEncoder<RecordType>
    {
        /// <summary>
        ///     The singleton instance of this class.
        /// </summary>
        public static readonly RecordTypeEncoder Instance;

        /// <summary>
        /// The static constructor fills the map before any caller can reach Instance, so lookups
        /// never see a partially filled encoder.
        /// </summary>
        static RecordTypeEncoder()
        {
            Instance = new RecordTypeEncoder();
            // These characters are the only record types recognized; any other character is left
            // to OneCharEncoder.
            Instance.Add('x', RecordType.TympanometryReflex226Hz);
            Instance.Add('z', RecordType.TympanometryReflex1000Hz);
            Instance.Add('y', RecordType.Audiometry);
        }
    }
}
