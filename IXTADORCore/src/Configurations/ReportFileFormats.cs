/*
 * Fixed set of report output formats, each with a key and a localized display phrase; Pdf is the
 * default.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Properties;

namespace ValbeLia.IxtadorCore.Configurations
{
  public class ReportFileFormats : Enumeration<ReportFileFormats>
  {
        public static readonly ReportFileFormats Pdf = new ReportFileFormats("pdf", Resources.PdfPhrase);
        public static readonly ReportFileFormats Xps = new ReportFileFormats("xps", Resources.XpsPhrase);
        public static readonly ReportFileFormats Jpg = new ReportFileFormats("jpg", Resources.JpgPhrase);
        public static readonly ReportFileFormats Tiff = new ReportFileFormats("tiff", Resources.TiffPhrase);

    /// <summary>
    /// Static field initializers run before this body, so Pdf already exists when it is assigned to
    /// DefaultValue.
    /// </summary>
    static ReportFileFormats()
    {
      DefaultValue = ReportFileFormats.Pdf;
    }

    /// <summary>
    /// The constructor is private, so the four fields above are the only instances.
    /// </summary>
    private ReportFileFormats(string moniker, string linguaFranca) : base(moniker, linguaFranca)
    {
    }
  }
}
