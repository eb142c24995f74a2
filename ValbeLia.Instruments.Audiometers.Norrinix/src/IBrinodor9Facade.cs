namespace ValbeLia.Instruments.Audiometers.Norrinix
{
    /// <summary>
    ///     The Norrinix facade.
    /// </summary>
    public interface IBrinodor9Facade
    {
        /// <summary>
        ///     The Norrinix audiometer.
        /// </summary>
        Brinodor9AutoTymp Brinodor9Audiometer { get; }

        /// <summary>
        ///     The Norrinix tympanometer.
        /// </summary>
        Brinodor9AutoTymp Brinodor9Tympanometer { get; }
    }
}
