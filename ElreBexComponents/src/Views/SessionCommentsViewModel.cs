/*
 * Holds a session's comments for a report. The constructor takes the comments from the session's
 * general info and cuts their RTF so that what is left fits a given size. The paging properties
 * are plain settable state, and NextPage starts at 1.
 */
using System.Linq;
using System.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Layout;
using Telerik.Windows.Documents.Model;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.ElreBex.Views
{
    public class SessionCommentsViewModel : CommentsViewModel
    {
        public int NextPage { get; set; }
        public bool IsLastPage { get; set; }
        public Size MaxSize { get; set; }
        public string Rtf { get; set; }
        public double PageStart { get; set; }

        public SessionCommentsViewModel(IDataProvider dataProvider, bool designMode, Size initialSize)
        {
            // Design mode is on if the caller asks for it or if the data provider reports design
            // time.
            this.designMode = designMode || dataProvider.IsDesignTime;
            if (dataProvider.Session != null)
            {
                // The match is on the exact type, so a subclass of GeneralSessionInfo is not
                // picked.
                var info = dataProvider.Session.SessionInfos.FirstOrDefault(x => x.GetType() == typeof(GeneralSessionInfo));
                Comments = info?.Comments ?? string.Empty;
                var incomingRtf = info?.Comments ?? string.Empty;
                if (!string.IsNullOrEmpty(incomingRtf))
                {
                    // Comments keeps the full text, while Rtf holds the copy trimmed to
                    // initialSize.
                    Rtf = GetTextToFit(incomingRtf, initialSize);
                }
                // Resets the change state so that the loaded comments do not count as edits.
                ResetIsChanged();
            }

            NextPage = 1;
        }

        public SessionCommentsViewModel()
        {
            NextPage = 1;
        }

        /// <summary>
        /// A size of zero by zero means no limit, and the text is returned unchanged. Otherwise the
        /// method lays the document out at the size, moves the caret forward until an inline
        /// reaches the height, steps back once if it went past, and deletes from there to the end.
        /// </summary>
        private string GetTextToFit(string rtfText, Size fitSize)
        {
            if (fitSize.Height.Equals(0) && fitSize.Width.Equals(0))
                return rtfText;
            if (string.IsNullOrEmpty(rtfText))
                return rtfText;

            var rtfProvider = new RtfFormatProvider();
            var document = rtfProvider.Import(rtfText);
            var incomingRichText = new RadRichTextBox {Document = document};

            // Width is reduced by 5, so 400x300 becomes a layout of 395x300.
            var actualSize = new Size(fitSize.Width - 5, fitSize.Height);
            incomingRichText.Document.SectionDefaultPageSize = actualSize;
            incomingRichText.Document.Measure(new SizeF(actualSize));
            incomingRichText.Document.Arrange(new RectangleF(PointF.Empty, new SizeF(actualSize)));
            var start = incomingRichText.Document.CaretPosition;
            start.MoveToFirstPositionInDocument();
            var maxHeight = actualSize.Height;
            while (start.Location.Y + (start.GetCurrentSpanBox()?.DesiredTextSize.Height ?? 0) < maxHeight)
            {
                if (!start.MoveToNextInline())
                    break;
            }
            // The body breaks after one step, so the caret moves back at most one inline.
            while (start.Location.Y + (start.GetCurrentSpanBox()?.DesiredTextSize.Height ?? 0) > maxHeight)
            {
                start.MoveToPreviousInline();
                break;
            }
            var end = new DocumentPosition(incomingRichText.Document);
            end.MoveToLastPositionInDocument();
            incomingRichText.Document.Selection.SetSelectionStart(start);
            incomingRichText.Document.Selection.AddSelectionEnd(end);
            incomingRichText.Delete(false);

            return rtfProvider.Export(incomingRichText.Document);
        }
    }
}
