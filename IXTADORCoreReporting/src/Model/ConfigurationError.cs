namespace ValbeLia.IxtadorCoreReporting.Model
{
  /// <summary>
  /// Contians information about a configuration error details
  /// </summary>
  public class ConfigurationError
  {
    #region Declarations
    /// <summary>
    /// Error message including the reason why the error occured
    /// </summary>
    private readonly string error;
    #endregion

    #region Initialization


    /// <summary>
    /// Creates an object with the given error
    /// </summary>
    /// <param name="error">error message describing configuration failure</param>
    public ConfigurationError(string error)
    {
      // Stored as given; null is accepted.
      this.error = error;
    }
    #endregion

    #region Public methods

    /// <summary>
    /// Get the error message
    /// </summary>
    public string Error
    {
      get { return error; }
    }
     #endregion
  }
}
