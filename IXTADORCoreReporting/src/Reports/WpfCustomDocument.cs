/*
 * Turns a template into a list of render blocks, has the paginator turn those blocks into pages,
 * and serializes the pages to an XPS file. It can then convert that file to PDF or an image
 * format. A fixed page yields one PageBlock and, if it has an overflow component, custom blocks
 * for its components as well. Each component of a flow page yields a custom block on its own.
 * Callers run BuildPages, then RenderAsync, then Render after the callback fires.
 * RenderCustomDocumentAsBytes does all three synchronously.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Packaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Xps.Serialization;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.IxtadorCoreReporting.Model;
using ValbeLia.IxtadorCoreReporting.Properties;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
  public class WpfCustomDocument : ICustomDocument, IDisposable
  {
    #region Private Members
    private const string XpsFileExtension = "xps";
    /// <summary>
    /// Blocks in template order; every block is disposed by Dispose.
    /// </summary>
    private List<WpfCustomDocumentBlock> blocks = new List<WpfCustomDocumentBlock>();
    private WpfCustomDocumentPaginator documentPaginator;
    private readonly ITemplate template;
    private IDataProvider dataProvider;
    private IReportConfiguration configuration;
    #endregion
        
    #region Public Constructors
    public WpfCustomDocument(ITemplate template, IReportConfiguration configuration, IDataProvider dataProvider)
    {
      this.configuration = configuration;
      this.dataProvider = dataProvider;
      this.template = template;

      this.documentPaginator = new WpfCustomDocumentPaginator(dataProvider);
    }
    #endregion

    #region Public Methods
    public void BuildPages()
    {
      foreach (Page page in template.Pages)
      {
        // A flow page gets no PageBlock of its own; components that do not implement
        // IDynamicLayoutProvider become null and are skipped by CreateCustomBlock.
        if (page.PageLayoutStrategy is Page.FlowPageLayoutStrategy)
        {
          foreach (TemplateComponent tc in page.TemplateComponents)
          {
            this.CreateCustomBlock(tc.ReportComponent as IDynamicLayoutProvider);
          }
        }
        else
        {
          this.CreatePageBlock(page);
        }
      }
    }

    public void CreatePageBlock(Page page)
    {
      this.Add(new PageBlock(page, this.template.Header, this.template.Footer, this.configuration, this.dataProvider));
            
      // Without an overflow component, the page block alone represents the page.
      if (!page.HasOverflowComponent)
      {
        return;
      }

      // Every component is visited, not only the overflow one; each is laid out at its template
      // width and height first, and only those that are layout providers add a block after the
      // page block.
      for (int ii = 0; ii < page.TemplateComponents.Count; ii++)
      {
        TemplateComponent tc = page.TemplateComponents[ii];
        if (tc.ReportComponent is IDynamicLayout rl)
        {
          rl.Layout(new Size(tc.Width, tc.Height), tc.Configuration.DisplayHeader, tc.Configuration.UseOverflowLayout);
        }

        this.CreateCustomBlock(tc.ReportComponent as IDynamicLayoutProvider);
      }
    }

    public void CreateCustomBlock(IDynamicLayoutProvider layoutProvider)
    {
      if (layoutProvider == null)
      {
        return;
      }

      this.Add(new CustomLayoutBlock(layoutProvider, this.template.Header, this.template.Footer, this.dataProvider));
    }
        
    public CustomDocumentPage CreatePage(System.Windows.Controls.UserControl visual, Size pageSize, Rect bleedBox, Rect contentBox)
    {
      return new CustomDocumentPage(visual, pageSize, bleedBox, contentBox);
    }

    public void Add(PageBlock block)
    {
      if (block == null)
      {
        return;
      }

      this.blocks.Add(block);
    }

    public void Add(CustomLayoutBlock block)
    {
      if (block == null)
      {
        return;
      }

      this.blocks.Add(block);
    }

    public void RenderAsync(Size pageSize,  MarginSettings marginSettings, Action callback)
    {
      this.documentPaginator.RenderAsync(blocks, pageSize,  marginSettings, callback);
    }

    public string Render(string path = null)
    {
      // The format starts from the configured view/print format, or null if the provider or
      // configuration is null; an extension on the given path overrides it, so out.pdf selects the
      // format converted from pdf.
      ReportFileFormats fileFormat = this.dataProvider?.ReportConfiguration?.ViewPrintReportFileFormat;
      if (string.IsNullOrEmpty(path))
      {
        path = FileUtil.CreateUniqueFileName(XpsFileExtension);
      }
      else
      {
        string extension = Path.GetExtension(path);
        if (!string.IsNullOrEmpty(extension))
        {
          fileFormat = Enumeration<ReportFileFormats>.Convert(extension.Trim('.'));
        }
      }

      if (fileFormat == null)
      {
        fileFormat = ReportFileFormats.Pdf;
      }
      
      // A path that ends in a directory separator, such as C:\reports\, has no file name and is
      // rejected.
      if (string.IsNullOrEmpty(Path.GetFileName(path)))
      {
        throw new FrameworkException(Resources.MissingFileNamePhrase);
      }

      // XPS is always written first under an xps extension; out.pdf becomes out.xps here and later
      // yields out.pdf.
      path = Path.ChangeExtension(path, XpsFileExtension);
      var directoryExists = Directory.Exists(Path.GetDirectoryName(path));
      var directoryName = Path.GetDirectoryName(path);
      if (!directoryExists && !string.IsNullOrEmpty(directoryName))
      {
        Directory.CreateDirectory(directoryName);
      }

      // Create truncates any existing file at this path before writing.
      using (Package package = Package.Open(path, FileMode.Create))
      {
        using (XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.Maximum))
        {
          var manager = new XpsSerializationManager(new XpsPackagingPolicy(xpsDocument), false);
          // Serialization pulls pages through the paginator's PageCount and GetPage, so rendering
          // must already have finished.
          manager.SaveAsXaml(this.documentPaginator);
        }
      }

      if (Equals(fileFormat, ReportFileFormats.Xps))
      {
        return path;
      }

      if (Equals(fileFormat, ReportFileFormats.Pdf))
      {
        // The converter reads the XPS package, exports its first document (index 0) to a PDF
        // beside it, and releases the package before the XPS file is deleted.
        NiXPSObjects.NOLibrary.Initialize("YOUR-NIXPS-LICENSE-KEY");
        string pdfFilePath = Path.ChangeExtension(path, "pdf");
        NiXPSObjects.NOPackage oxp = NiXPSObjects.NOPackage.readPackageFromFile(path);
        NiXPSObjects.NODocument odoc = oxp.getDocument(0);

        NiXPSObjects.NOProgressReporter pr = new NiXPSObjects.NOProgressReporter();
        odoc.exportToPDF(pdfFilePath, pr);

        NiXPSObjects.NOPackage.destroyPackage(ref oxp);

        File.Delete(path); // Remove the xps version.  We don't need it anymore, since we converted it to pdf version,
        return pdfFilePath;
      }

      // For any other format the image converter works from the XPS file; the path returned
      // replaces the extension with the format moniker, which may not exist itself when pages are
      // written as separate files.
      XpsToBitmap.SaveXpsToImage(path, fileFormat);
      string restructuredReport = Path.ChangeExtension(path, fileFormat.Moniker);
      File.Delete(path); // Remove the xps version.  We don't need it anymore, since we converted it to tiff/jpg version
      return restructuredReport;
    }

    /// <summary>
    /// BuildPages appends to the block list, so it must not have been called on this instance
    /// before, or every page would be added twice.
    /// </summary>
    public byte[] RenderCustomDocumentAsBytes(Size pageSize)
    {
      BuildPages();
      documentPaginator.RenderSynchronous(blocks, pageSize, template.Configuration.MarginSettings);
      string path = FileUtil.CreateUniqueFileName(XpsFileExtension);

      using (Package package = Package.Open(path ?? throw new ArgumentNullException(nameof(path)), FileMode.OpenOrCreate))
      {
        using (XpsDocument xpsDocument = new XpsDocument(package, CompressionOption.Maximum))
        {
          var manager = new XpsSerializationManager(new XpsPackagingPolicy(xpsDocument), false);
          manager.SaveAsXaml(this.documentPaginator);
        }
      }

      // The bytes are read only after both usings have closed the package, so the file is complete
      // on disk.
      byte[] xpsBytes = File.ReadAllBytes(path);

      if (!string.IsNullOrWhiteSpace(path) && File.Exists(path))
      {
        File.Delete(path);
      }

      return xpsBytes;
    }

    public void Dispose()
    {
      // The configuration passed in is disposed here, so the document owns it from construction
      // on.
      this.dataProvider = null;
      this.configuration?.Dispose();

      foreach (WpfCustomDocumentBlock documentBlock in blocks)
      {
        documentBlock.Dispose();
      }
      
      this.blocks.Clear();
      this.documentPaginator?.Dispose();
      this.documentPaginator = null;
    }

    #endregion
  }
}
