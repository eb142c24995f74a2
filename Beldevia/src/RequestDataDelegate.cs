namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    /// <summary>
    /// Asks the instrument for its test data.
    /// </summary>
    public delegate void RequestDataDelegate();
}
