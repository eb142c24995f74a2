namespace ValbeLia.Instruments.Common
{
  /// <summary>
  /// Error reported to listeners when communication with an instrument fails; values 0–8 with None
  /// meaning no error.
  /// </summary>
  public enum SpiritInstrumentErrorTypes
  {
    /// <summary>
    /// No error condition exists.
    /// </summary>
    None = 0,

    /// <summary>
    /// The system fails to connect to an instrument.
    /// </summary>
    UnableToConnect = 1,

    /// <summary>
    /// Data is ignored due to this instrument currently processing another session.
    /// </summary>
    Busy = 2,

    /// <summary>
    /// Selected instrument does not support this feature.
    /// </summary>
    NotSupported = 3,

    /// <summary>
    /// The instrument reported an error.
    /// </summary>
    InstrumentError = 4,

    /// <summary>
    /// A data format error occurred.
    /// </summary>
    DataFormatError = 5,

    /// <summary>
    /// Communication with the instrument failed.
    /// </summary>
    SpiritInstrumentComError = 6,

    /// <summary>
    /// The instrument holds no session.
    /// </summary>
    SpiritInstrumentEmptySession = 7,

    /// <summary>
    /// The instrument did not give its patient or session once connected.
    /// </summary>
    SpiritInstrumentInvalidDeviceInSteadyState = 8
  }
}
