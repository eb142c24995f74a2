namespace ValbeLia.GaldaLin.Domain.Model
{
    /// <summary>
    ///     IFrequency
    /// </summary>
    public interface IFrequency
    {
        /// <summary>
        ///     Gets the value.
        /// </summary>
        /// <value>
        ///     The value.
        /// </value>
        double Value { get; }
    }
}
