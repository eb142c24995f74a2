/*
 * Renders report templates to report files, PNG thumbnails and base64 XPS strings. One static
 * WpfCustomDocument is shared by all calls, and each render disposes whatever document the
 * previous call left before creating its own. The asynchronous path runs in order:
 * RenderCustomReportAsync builds the pages and starts the paginator. Its completion callback,
 * RenderCustomReportAsyncComplete, then writes the file and passes each resulting page file to the
 * handler. Last, it disposes the document and raises ReportRenderingCompleted.
 * ConvertCustomReportToBase64String does the same work synchronously against the default template.
 */
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Views;
using NLog;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCoreReporting.Properties;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
  public class CustomReportUtil
  {
    #region Private Members
    /// <summary>
    /// The single document in progress, shared by the async start and its completion callback; null
    /// between renders.
    /// </summary>
    private static WpfCustomDocument customDocument;
    private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
    #endregion

    /// <summary>
    /// Creates a document with the provided data source providers and the container document and output directory.
    /// </summary>
    /// <param name="template">The container document.</param>
    /// <param name="configuration">Report configuration options</param>
    /// <param name="reportRenderedHandler">The event that is raised when a report (or report page) is generated</param>
    /// <param name="reportFileName">The file name of the rendered report, or null if a temp file should be used</param>
    public static void RenderCustomReportAsync(ITemplate template, IReportConfiguration configuration, Action<ITemplate, string> reportRenderedHandler, string reportFileName = null)
    {
      IDataProvider dataProvider = ReportingFactory.Instance.DataProvider;
      // The generation time is stamped on the shared data provider before the document is built
      // and rendered.
      dataProvider.ReportDataProvider.ReportGenerationTime = DateTime.Now;
      DisposeCustomDocument();
      customDocument = new WpfCustomDocument(template, configuration, dataProvider);
      customDocument.BuildPages();
      // The lambda captures the handler, template and file name so that the completion step, which
      // runs only after every block has delivered its pages, still has them.
      customDocument.RenderAsync(ReportUtil.LookupPageSize(configuration.PaperSize), template.Configuration.MarginSettings, () => { RenderCustomReportAsyncComplete(reportRenderedHandler, template, reportFileName); });
    }

    public static event Action ReportRenderingCompleted;

    public static void RenderCustomReportAsyncComplete(Action<ITemplate, string> reportRenderedHandler, ITemplate template, string reportFileName = null)
    {
      // Render returns the path it wrote, with an extension that depends on the resolved file
      // format.
      string renderedReportName = customDocument.Render(reportFileName);
      foreach (string reportFileNamePage in GetRenderedReportFileNames(renderedReportName))
      {
        // The handler runs once per file found; if no file is found it never runs, but the
        // document is still disposed and the event still raised.
        reportRenderedHandler.Invoke(template, reportFileNamePage);
      }

      DisposeCustomDocument();

      ReportRenderingCompleted?.Invoke();
    }

    private static void DisposeCustomDocument(){
      customDocument?.Dispose();
      customDocument = null;
    }

    /// <summary>
    /// Returns the rendered path itself if it exists; otherwise it probes numbered page files until
    /// one is missing. For example, if C:\out\r.tif does not exist but r.Page1.tif and r.Page2.tif
    /// do, it returns those two and stops at r.Page3.tif. If r.Page1.tif is absent too, the list is
    /// empty.
    /// </summary>
    private static IEnumerable<string> GetRenderedReportFileNames(string renderedReportName)
    {
      List<string> reportNames = new List<string>();

      if (!File.Exists(renderedReportName))
      {
        int pageIndex = 1;
        string namePage = Path.GetFileNameWithoutExtension(renderedReportName) + ".Page" + pageIndex + Path.GetExtension(renderedReportName);
        string folderPath = Path.GetDirectoryName(renderedReportName);
        string reportFileNamePage = Path.Combine(folderPath, namePage);
        while (File.Exists(reportFileNamePage))
        {
          reportNames.Add(reportFileNamePage);
          pageIndex++;
          namePage = Path.GetFileNameWithoutExtension(renderedReportName) + ".Page" + pageIndex + Path.GetExtension(renderedReportName);
          reportFileNamePage = Path.Combine(folderPath, namePage);
        }
      }
      else
      {
        reportNames.Add(renderedReportName);
      }

      return reportNames;
    }

    public static byte[] CreateThumbnail(ITemplate template, Size size)
    {
      byte[] results;
      // Only the first template page is drawn, with the template header and footer, using the
      // design-time data provider.
      PageBlock pageBlock = new PageBlock(template.Pages.FirstOrDefault(), template.Header, template.Footer, ReportingFactory.Instance.Configuration, ReportingFactory.Instance.DesignTimeDataProvider);
      TemplatePageView visual = pageBlock.GetPageVisual(size);
      // The view model is taken before the data context is cleared so that it can still be
      // disposed afterwards.
      PageViewModel viewModel = visual.DataContext as PageViewModel;
      using (MemoryStream ws = ConvertVisualToEncodedBitmap(visual, size))
      {
        // ToArray copies the whole buffer whatever the stream position, so the position left at
        // the end by the encoder does not matter.
        results = ws.ToArray();
        ws.Close();
        ws.Dispose();
      }

      viewModel?.Dispose();
      visual.DataContext = null;
      pageBlock?.Dispose();

      return results;
    }

    private static MemoryStream ConvertVisualToEncodedBitmap(Visual visual, Size size)
    {
      var memoryStreamForImage = new MemoryStream();
      // Width and height are truncated to whole pixels at 96 DPI, so one layout unit is one pixel;
      // a size of 200.7 by 300.2 gives a 200 by 300 bitmap.
      RenderTargetBitmap rtb = new RenderTargetBitmap((int)size.Width, (int)size.Height, 96, 96, PixelFormats.Pbgra32);
      rtb.Render(visual);
      var pngEncoder = new PngBitmapEncoder
      {
        Frames = { BitmapFrame.Create(rtb) }
      };

      pngEncoder.Save(memoryStreamForImage);
      // The bitmap reference is dropped before the forced collection so its memory can be
      // reclaimed.
      rtb = null;
      MemoryUtil.ForceGarbageCollection();
      return memoryStreamForImage;
    }

    public static string ConvertCustomReportToBase64String(IObjectFactory reportObjects, IComponentFactory componentFactory)
    {
      IReportingFactory reportingFactory = ReportingFactory.Instance;
      IDataProvider dataProvider = reportingFactory.DataProvider;
      dataProvider.ReportDataProvider.ReportGenerationTime = DateTime.Now;
      TemplateManager templateManager = new TemplateManager();
      templateManager.Initialize(dataProvider.ReportConfiguration, reportingFactory.ReportingConfiguration, reportObjects, componentFactory);

      ITemplate defaultTemplate = templateManager.DefaultTemplate;
      // Without a default template, or one without a name, the error is logged and null is
      // returned instead of a string.
      if (defaultTemplate == null || defaultTemplate.Name == null)
      {
        Logger.Error("Unable to generate the report. No Default Template configured.");
        return null;
      }

      IReportConfiguration configuration = reportingFactory.Configuration;
      // XPS is forced on the factory's configuration object, which is the one the document later
      // uses.
      configuration.ReportFileFormat = ReportFileFormats.Xps;
      DisposeCustomDocument();
      customDocument = new WpfCustomDocument(defaultTemplate, configuration, dataProvider);
      // RenderCustomDocumentAsBytes builds the pages itself, so BuildPages is not called here.
      byte[] bytes = customDocument.RenderCustomDocumentAsBytes(ReportUtil.LookupPageSize(configuration.PaperSize));
      DisposeCustomDocument();
      return Convert.ToBase64String(bytes);
    }
  }
}
