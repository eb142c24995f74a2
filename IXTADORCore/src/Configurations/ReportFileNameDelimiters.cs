/*
 * Fixed set of delimiters for joining the parts of a report file name: underscore, space or dash,
 * each with a localized phrase. Underscore is the default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class ReportFileNameDelimiters : Enumeration<ReportFileNameDelimiters>
  {
    public static readonly ReportFileNameDelimiters Underscore = new ReportFileNameDelimiters("_", Resources.UnderscorePhrase);
    public static readonly ReportFileNameDelimiters Space = new ReportFileNameDelimiters(" ", Resources.SpacePhrase);
    public static readonly ReportFileNameDelimiters Dash = new ReportFileNameDelimiters("-", Resources.DashPhrase);

    static ReportFileNameDelimiters()
    {
      DefaultValue = ReportFileNameDelimiters.Underscore;
    }


    /// <summary>
    /// The constructor is private, so these three are the only instances; each key is the delimiter
    /// character itself.
    /// </summary>
    private ReportFileNameDelimiters( string moniker, string linguaFranca ) : base( moniker, linguaFranca )
    {
    }
  }
}
