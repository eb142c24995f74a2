namespace ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Encoders
{
    using ValbeLia.Instruments.Audiometers.Norrinix.Messages.Output.Types;
    using ValbeLia.Instruments.Legacy.Messages;

    /// <summary>
    ///     An encoder factory for output messages.
    /// </summary>
    public class OutputEncoderFactory : EncoderFactory
    {
        /// <summary>
        ///     Initializes a new instance of the
        ///     <see cref="OutputEncoderFactory" />
        ///     class.
        /// </summary>
        private OutputEncoderFactory()
        {
            // Each registration pairs a value type with its encoder; RecordTypeEncoder supplies
            // the record type characters.
            this.Add(RecordTypeEncoder.Instance);
            // The type is given explicitly here, unlike the other registrations.
            this.Add<EarHeadphoneAuto>(EarHeadphoneAutoEncoder.Instance);
            this.Add(MeasurementEncoder.Instance);
            this.Add(EarEncoder.Instance);
        }

        /// <summary>
        ///     The singleton instance of this class.
        /// </summary>
        public static OutputEncoderFactory Instance => SingletonHelper.instance;

        /// <summary>
        /// The nested holder delays building the factory until Instance is first read; the CLR type
        /// initializer makes that construction happen once.
        /// </summary>
        private class SingletonHelper
        {
            /// <summary>
            ///     The singleton instance to use within this class.
            /// </summary>
            internal static readonly OutputEncoderFactory instance = new OutputEncoderFactory();
        }
    }
}
