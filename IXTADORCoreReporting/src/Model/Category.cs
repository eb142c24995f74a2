using ValbeLia.IxtadorCoreReporting.Interfaces;

namespace ValbeLia.IxtadorCoreReporting.Model
{
  /// <summary>
    /// Represents a particular type of print component
    /// </summary>
  public abstract class Category : IReportComponentCategory
  {
    #region Declarations

    /// <summary>
    /// Display name of this category item
    /// </summary>
    private string _name;

    /// <summary>
    /// Gets/sets print component category name
    /// </summary>
    public string Name
    {
      // No validation; null and empty names are accepted.
      get { return this._name; }
      set { this._name = value; }
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets/sets display order
    /// </summary>
    public int DisplayOrder { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Creates an object for the given print component type.  NOTE:  This is an abstract base class.
    /// </summary>
    protected Category()
    {
    }
    #endregion
  }
}
