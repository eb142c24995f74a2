/*
 * Collects the pages produced by all blocks into one list and exposes it as a DocumentPaginator
 * for XPS serialization. Each render sets a counter to the number of blocks, and each block's
 * callback appends its pages and decrements the counter. When the counter reaches zero, page
 * numbers are stamped onto the shared data provider and every page is locked. On the asynchronous
 * path the caller's callback runs after that. Pages are kept in the order the callbacks arrive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;
using ValbeLia.IxtadorCore.Configurations;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCoreReporting.Model;

namespace ValbeLia.IxtadorCoreReporting.Reports
{
  public class WpfCustomDocumentPaginator : DocumentPaginator, IDisposable
  {
    #region Private Members
    private List<CustomDocumentPage> pages = new List<CustomDocumentPage>(1);
    private Action callback;
    private int outstandingPageRequests;
    private readonly IDataProvider dataProvider;
    #endregion

    public WpfCustomDocumentPaginator(IDataProvider dataProvider)
    {
      this.dataProvider = dataProvider;
    }

    public void RenderAsync(List<WpfCustomDocumentBlock> blocks, Size pageSize,  MarginSettings marginSettings, Action callbackAction)
    {
      this.PageSize = pageSize;
      this.callback = callbackAction;
      // With no blocks nothing calls RenderAsyncComplete, so callbackAction is not invoked.
      this.outstandingPageRequests = blocks.Count;

      foreach (WpfCustomDocumentBlock documentBlock in blocks)
      {
        documentBlock.GetPagesAsync(pageSize, marginSettings, RenderAsyncComplete);
      }
    }

    private void RenderAsyncComplete(List<CustomDocumentPage> customDocumentPages)
    {
      AddCustomDocumentPages(customDocumentPages);
      Interlocked.Decrement(ref this.outstandingPageRequests);
      if (this.outstandingPageRequests != 0)
      {
        return;
      }

      this.UpdatePageNumbers();
      this.callback?.Invoke();
    }

    public void RenderSynchronous(List<WpfCustomDocumentBlock> blocks, Size pageSize,  MarginSettings marginSettings)
    {
      this.PageSize = pageSize;
      this.callback = null;
      this.outstandingPageRequests = blocks.Count;
      foreach (WpfCustomDocumentBlock documentBlock in blocks)
      {
        documentBlock.GetPagesSynchronous(pageSize, marginSettings, RenderCustomDocumentPages);
      }
    }

    private void RenderCustomDocumentPages(IEnumerable<CustomDocumentPage> customDocumentPages)
    {
      AddCustomDocumentPages(customDocumentPages);
      Interlocked.Decrement(ref this.outstandingPageRequests);
      if (this.outstandingPageRequests != 0)
      {
        return;
      }

      this.UpdatePageNumbers();
    }

    private void AddCustomDocumentPages(IEnumerable<CustomDocumentPage> customDocumentPages)
    {
      foreach (CustomDocumentPage customDocumentPage in customDocumentPages)
      {
        this.pages.Add(customDocumentPage);
      }
    }

    /// <summary>
    /// Total pages is set once, then Page is set to each page's own number just before that page's
    /// layout update and lock; for three pages TotalPages is "3" and Page goes "1", "2", "3".
    /// </summary>
    private void UpdatePageNumbers(){
      this.dataProvider.ReportDataProvider.TotalPages = pages.Count().ToString();
      
      int pageNumber = 1;
      foreach (CustomDocumentPage customDocumentPage in pages)
      {
        this.dataProvider.ReportDataProvider.Page = pageNumber.ToString();
        pageNumber++;
        UIElement uiElement = customDocumentPage.Visual as UIElement;
        uiElement?.UpdateLayout();
        customDocumentPage.LockPage();
      }
    }

    #region DocumentPaginator Members
    /// <summary>
    /// Page numbers are zero-based; a number past the end returns null instead of throwing.
    /// </summary>
    public override DocumentPage GetPage(int pageNumber)
    {
      if (pages.Count > pageNumber)
      {
        return pages[pageNumber];
      }

      return null;
    }

    /// <summary>
    /// Always true, since the list is complete before serialization reads it.
    /// </summary>
    public override bool IsPageCountValid
    {
      get { return true; }
    }

    public override int PageCount
    {
      get { return pages.Count; }
    }

    public override Size PageSize { get; set; }

    public override IDocumentPaginatorSource Source
    {
      get { return null; }
    }

    /// <summary>
    /// Pages added by any render are disposed and the list emptied, so the paginator holds no pages
    /// afterwards.
    /// </summary>
    public void Dispose()
    {
      foreach (CustomDocumentPage page in this.pages)
      {
        page.Dispose();
      }
      
      this.pages.Clear();
    }
    #endregion
  }
}
