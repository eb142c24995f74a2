/*
 * Splits a session's comments into pages and lays out one page per call. On the first call, Layout
 * builds RTF from the clinical or general session info and measures how much of it fits on the
 * first page. If overflow layout is requested and the text overflows, it cuts away the part that
 * fits and splits the rest into RTF page strings at maximumSize. That state travels in a
 * CommentsLayoutInfo inside each LayoutResult, so the caller must pass the previous result back
 * in. Later calls only pick rtfPages[nextPage - 2] and wrap it in a clinical or session comments
 * view.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Util;
using ValbeLia.IxtadorCoreReporting.Interfaces;
using ValbeLia.ElreBex.Views;
using ValbeLia.IxtadorSuiteCore.Util;
using NLog;

namespace ValbeLia.ElreBex.Model.Components
{
    /// <summary>
    /// Has no instance state; all paging state lives in the CommentsLayoutInfo that is passed in
    /// and returned.
    /// </summary>
    public class CommentsComponent
    {
        /// <summary>
        /// Used only to record exceptions caught in Layout.
        /// </summary>
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Layout comments 
        /// </summary>
        public static LayoutResult Layout(LayoutResult lastResult, Size initialSize, Size maximumSize,
            IDataProvider dataProvider,
            double headerHeight,
            bool isClinical,
            bool displayHeader,
            bool userOverflowLayout)
        {
            // Stays null if any step throws, so the caller then receives null rather than a
            // partial result.
            LayoutResult result = null;

            try
            {
                var rtfStream = (MemoryStream)null;
                // First-call defaults: nextPage starts at 2 so that rtfPages[nextPage - 2] reads
                // the first overflow page, and LastPageHeight is only carried forward, never
                // changed here.
                int nextPage = 2;
                double lastPageHeight = 0;
                int pageCount = 0;
                List<string> rtfPages = new List<string>();

                var grid = new Grid { VerticalAlignment = VerticalAlignment.Top };

                // A missing previous result, or one holding another kind of LayoutInfo, leaves the
                // first-call defaults in place.
                var commentsLayoutInfo = lastResult?.LayoutInfo as CommentsLayoutInfo;

                if (commentsLayoutInfo != null)
                {
                    nextPage = commentsLayoutInfo.NextPage;
                    rtfStream = commentsLayoutInfo.RtfStream;
                    lastPageHeight = commentsLayoutInfo.LastPageHeight;
                    pageCount = commentsLayoutInfo.PageCount;
                    rtfPages = commentsLayoutInfo.RtfPages;
                }

                // RtfStream is assigned only in this block, so a non-null value means pagination
                // already ran; later calls skip straight to picking a page.
                if (rtfStream == null)
                {
                    RtfFormatProvider rtfFormatProvider = new RtfFormatProvider();
                    SessionInfo sessionInfo = null;
                    if (dataProvider.Session != null)
                    {
                        if (isClinical)
                        {
                            sessionInfo = dataProvider.Session.FindSessionInfo<ClinicalSessionInfo>(null);
                        }
                        else
                        {
                            sessionInfo = dataProvider.Session.FindSessionInfo<GeneralSessionInfo>(null);
                        }
                    }

                    // Comments may be stored as RTF or as plain text; plain text is converted, and
                    // missing session info yields the RTF form of an empty string.
                    var rtfText = sessionInfo != null ? (StringUtil.IsRtfText(sessionInfo.Comments) ? sessionInfo.Comments : StringUtil.PlainTextToRtf(sessionInfo.Comments)) : StringUtil.PlainTextToRtf(string.Empty);

                    RadDocument document = rtfFormatProvider.Import(rtfText);
                    rtfStream = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(rtfText));

                    RadRichTextBox richTextBox = new RadRichTextBox();
                    richTextBox.Document = document;

                    // Measure and fit document to available size or less
                    var firstPageSize = new Size(initialSize.Width, initialSize.Height);
                    // Measuring and arranging at the first page size gives document positions real
                    // Y locations for the fitting test below.
                    richTextBox.Document.SectionDefaultPageSize = firstPageSize;
                    richTextBox.Document.Measure(new SizeF(firstPageSize));
                    richTextBox.Document.Arrange(new RectangleF(PointF.Empty, new SizeF(firstPageSize)));

                    DocumentPosition position = richTextBox.Document.CaretPosition;
                    position.MoveToFirstPositionInDocument();

                    // The first page loses the header height when a header is shown; overflow
                    // pages use the full maximumSize height.
                    var pageHeight = displayHeader ? initialSize.Height - headerHeight : initialSize.Height;
                    bool userOverflow = false;

                    // Height of the current inline's span box, treated as 0 when there is no box
                    // or the box has no height.
                    float? lineHeight = position.GetCurrentSpanBox() == null || position.GetCurrentSpanBox().DesiredTextSize.Height == 0
                        ? 0.0f
                        : position.GetCurrentSpanBox()?.DesiredTextSize.Height;

                    // Walks forward one inline at a time while the current line still ends above
                    // pageHeight, and stops at the end of the document.
                    while ((position.Location.Y + lineHeight) < pageHeight)
                    {
                        if (!position.MoveToNextInline())
                        {
                            break;
                        }

                        lineHeight = position.GetCurrentSpanBox() == null || position.GetCurrentSpanBox().DesiredTextSize.Height == 0
                            ? 0.0f
                            : position.GetCurrentSpanBox()?.DesiredTextSize.Height;
                        // The first inline whose bottom passes pageHeight marks overflow; stepping
                        // back leaves position on the last inline that fits.
                        if ((position.Location.Y + lineHeight) > pageHeight)
                        {
                            userOverflow = true;
                            position.MoveToPreviousInline();
                            break;
                        }
                    }

                    // Nothing is paginated when overflow layout is off, the text fits, or the RTF
                    // is empty. An empty grid is returned as complete with no RtfPages, and later
                    // calls see PageCount 0 and add no view.
                    if (!userOverflowLayout || !userOverflow || RtfUtil.IsRtfEmpty(rtfText))
                    {

                        result = new LayoutResult
                        {
                            Layout = grid,
                            LayoutComplete = true,
                            ContinueWithoutAddingPage = true,
                            LayoutInfo = new CommentsLayoutInfo
                            {
                                NextPage = nextPage + 1,
                                RtfStream = rtfStream,
                                LastPageHeight = lastPageHeight,
                                PageCount = pageCount
                            }
                        };
                        return result;
                    }

                    // This count includes the first-page part, although only the overflow pages
                    // are stored in rtfPages.
                    pageCount++;
                    // Moving one inline past the last one that fits makes the deletion below
                    // remove everything that fits on the first page, leaving only the overflow
                    // text.
                    position.MoveToNextInline();
                    DocumentPosition documentStart = new DocumentPosition(richTextBox.Document);
                    documentStart.MoveToFirstPositionInDocument();
                    richTextBox.Document.Selection.SetSelectionStart(documentStart);
                    richTextBox.Document.Selection.AddSelectionEnd(position);
                    richTextBox.Delete(false);

                    richTextBox.Document.SectionDefaultPageSize = maximumSize;
                    richTextBox.Document.Measure(new SizeF(maximumSize));
                    richTextBox.Document.Arrange(new RectangleF(PointF.Empty, new SizeF(maximumSize)));

                    var documentEnd = new DocumentPosition(richTextBox.Document);
                    documentEnd.MoveToLastPositionInDocument();

                    position.MoveToFirstPositionInDocument();

                    var maximumHeight = maximumSize.Height;
                    var endOfDoc = false;

                    // Each pass cuts one page: the document is truncated at the page break and
                    // exported, then replaced by a copy from which that page's content has been
                    // removed.
                    while (!endOfDoc)
                    {
                        // Advances to the first inline whose line no longer ends above the page height.
                        while ((position.Location.Y + (position.GetCurrentSpanBox()?.DesiredTextSize.Height ?? 0)) < maximumHeight)
                        {
                            if (!position.MoveToNextInline())
                            {
                                break;
                            }
                        }

                        var exportString = rtfFormatProvider.Export(richTextBox.Document);
                        // When position has reached the Y of the last position, the rest fits, so
                        // the whole export becomes the last page.
                        endOfDoc = position.Location.Y >= documentEnd.Location.Y;
                        if (endOfDoc)
                        {
                            rtfPages.Add(exportString);
                            pageCount++;
                        }
                        else
                        {
                            // The export/import round trip makes a separate copy of all remaining
                            // text before the current document is cut down to one page.
                            var exportString2 = rtfFormatProvider.Export(richTextBox.Document);
                            RadDocument remainingDocument = rtfFormatProvider.Import(exportString2);

                            // Saved because position belongs to the document being replaced; this
                            // Y marks where the next page starts in the copy.
                            var pageEndY = position.Location.Y;

                            // Deleting from the break to the end leaves exactly this page's
                            // content to export.
                            richTextBox.Document.Selection.SetSelectionStart(position);
                            richTextBox.Document.Selection.AddSelectionEnd(documentEnd);
                            richTextBox.Delete(false);

                            exportString2 = rtfFormatProvider.Export(richTextBox.Document);
                            rtfPages.Add(exportString2);
                            pageCount++;
                            richTextBox.Document = remainingDocument;
                            richTextBox.Document.SectionDefaultPageSize = maximumSize;
                            richTextBox.Document.Measure(new SizeF(maximumSize));
                            richTextBox.Document.Arrange(new RectangleF(PointF.Empty, new SizeF(maximumSize)));

                            // Positions in the old document can't be used on the swapped-in copy,
                            // so new ones are created.
                            var copyPosition = new DocumentPosition(richTextBox.Document);

                            position = new DocumentPosition(richTextBox.Document);

                            documentEnd = new DocumentPosition(richTextBox.Document);

                            position.MoveToFirstPositionInDocument();

                            documentEnd.MoveToLastPositionInDocument();

                            // Advances copyPosition to the first inline at or below pageEndY, past
                            // the content already emitted, without going beyond the document end.
                            while (copyPosition.Location.Y < pageEndY && copyPosition.Location.Y < documentEnd.Location.Y)
                            {
                                if (!copyPosition.MoveToNextInline())
                                {
                                    break;
                                }
                            }

                            // Removing that leading content leaves the copy starting with the next
                            // page's text for the next pass.
                            richTextBox.Document.Selection.SetSelectionStart(position);
                            richTextBox.Document.Selection.AddSelectionEnd(copyPosition);
                            richTextBox.Delete(false);

                            position = new DocumentPosition(richTextBox.Document);
                            position.MoveToFirstPositionInDocument();

                            documentEnd.MoveToLastPositionInDocument();

                        }
                    }
                }

                // pageCount is 0 after the no-overflow path, so no view is added and the grid
                // stays empty.
                if (pageCount > 0)
                {
                    // Example: a first page plus two overflow pages gives pageCount 3 and two
                    // rtfPages; nextPage 2 reads index 0, and nextPage 3 reads index 1 and is the
                    // last page.
                    var rtfPage = rtfPages[(nextPage - 2)];

                    if (isClinical)
                    {
                        var viewModel = new ClinicalCommentsViewModel()
                        {
                            NextPage = nextPage,
                            IsLastPage = nextPage == pageCount,
                            Rtf = rtfPage,
                            MaxSize = maximumSize
                        };

                        var view = new ClinicalCommentsView() { DataContext = viewModel };

                        // Measuring, arranging and updating at maximumSize settles the view's size
                        // before it joins the grid.
                        view.Measure(maximumSize);
                        view.Arrange(new Rect(0, 0, maximumSize.Width, maximumSize.Height));
                        view.UpdateLayout();
                        grid.Children.Add(view);

                    }
                    else
                    {
                        var viewModel = new SessionCommentsViewModel()
                        {
                            NextPage = nextPage,
                            IsLastPage = nextPage == pageCount,
                            Rtf = rtfPage,
                            MaxSize = maximumSize
                        };

                        var view = new SessionCommentsView() { DataContext = viewModel };

                        view.Measure(maximumSize);
                        view.Arrange(new Rect(0, 0, maximumSize.Width, maximumSize.Height));
                        view.UpdateLayout();
                        grid.Children.Add(view);
                    }

                }

                grid.Measure(maximumSize);
                grid.Arrange(new Rect(maximumSize));
                grid.UpdateLayout();
                // LayoutComplete becomes true when the page just laid out is the last one, and
                // ContinueWithoutAddingPage when there are no pages. NextPage is advanced for the
                // next call and the page list is handed back.
                result = new LayoutResult
                {
                    Layout = grid,
                    LayoutComplete = nextPage.Equals(pageCount),
                    ContinueWithoutAddingPage = pageCount == 0,
                    LayoutInfo = new CommentsLayoutInfo
                    {
                        NextPage = nextPage + 1,
                        RtfStream = rtfStream,
                        LastPageHeight = lastPageHeight,
                        PageCount = pageCount,
                        RtfPages = rtfPages
                    }
                };
            }
            catch (Exception ex)
            {
                // The exception is only logged; result is still null at this point and is returned
                // as such.
                Logger.Error(ex);
            }

            return result;

        }

    }
}
