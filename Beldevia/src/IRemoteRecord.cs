namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    /// <summary>
    /// One kind of record the locator receives from the instrument.
    /// </summary>
    public interface IRemoteRecord
    {
        /// <summary>
        /// Handles the record when it is of this kind and returns the number of characters it
        /// took, or 0 when it is not.
        /// </summary>
        int ProcessData(string receivedData);
    }
}
