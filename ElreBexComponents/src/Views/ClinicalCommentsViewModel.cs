/*
 * Builds the view model for clinical comments by reading the comment RTF from the session's
 * clinical session info and cutting it to what fits a given size. GetTextToFit lays the text out
 * at that size, finds the last inline that still fits, and deletes everything after it.
 */
using System;
using System.Linq;
using System.Windows;
using ValbeLia.GaldaLin.Domain.ModelEntities;
using ValbeLia.IxtadorCore.Domain.Model;
using ValbeLia.IxtadorCore.Domain.ModelEntities;
using ValbeLia.IxtadorCoreReporting.Views;
using Telerik.Windows.Controls;
using Telerik.Windows.Documents;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Model;

namespace ValbeLia.ElreBex.Views
{
    public class ClinicalCommentsViewModel : CommentsViewModel
    {
        public int NextPage { get; set; }
        public bool IsLastPage { get; set; }
        public Size MaxSize { get; set; }
        public String Rtf { get; set; }
        public double PageStart { get; set; }

        public ClinicalCommentsViewModel(IDataProvider dataProvider, Size initialSize)
        {
            if (dataProvider.Session != null)
            {
                // Matches on the exact runtime type, so an object of a type derived from
                // ClinicalSessionInfo is not picked.
                var sessionInfo =
                    dataProvider.Session.SessionInfos.FirstOrDefault(
                        x => x.GetType() == typeof(ClinicalSessionInfo));
                Comments = sessionInfo != null ? sessionInfo.Comments : String.Empty;
                if (!String.IsNullOrEmpty(Comments))
                {
                    Rtf = GetTextToFit(Comments, initialSize);
                }
                ResetIsChanged();
            }

            // NextPage starts at 1 whether or not a session was available.
            NextPage = 1;
        }

        public ClinicalCommentsViewModel()
        {
            NextPage = 1;
        }

        private string GetTextToFit(string rtfText, Size fitSize)
        {
            // Only a size of zero in both dimensions skips fitting; a zero in just one dimension
            // still goes through layout.
            if (Equals(fitSize.Height, 0.0) && Equals(fitSize.Width, 0.0))
            {
                return rtfText;
            }
            if (String.IsNullOrEmpty(rtfText))
            {
                return rtfText;
            }

            var provider = new RtfFormatProvider();

            RadDocument document = provider.Import(rtfText);
            
            var rbox = new RadRichTextBox { Document = document };

            // Lays out 5 units narrower than the given width, keeping the full height as the limit
            // for fitting.
            var actualSize = new Size(fitSize.Width - 5, fitSize.Height);
            rbox.Document.SectionDefaultPageSize = actualSize;
            
            rbox.Document.Measure(new SizeF(actualSize));
            rbox.Document.Arrange(new RectangleF(PointF.Empty, new SizeF(actualSize)));

            var position = rbox.Document.CaretPosition;
            position.MoveToFirstPositionInDocument();
            var maxHeight = actualSize.Height;

            // Walks inline by inline while the current inline's bottom (its Y plus its span
            // height, or 0 without a span box) stays under maxHeight. With a limit of 100, an
            // inline at Y 90 that is 14 high ends at 104, so the caret steps back one inline and
            // the cut starts there.
            while (position.Location.Y + (position.GetCurrentSpanBox()?.DesiredTextSize.Height ?? 0) < maxHeight &&
                   position.MoveToNextInline())
            {
                if (position.Location.Y + (position.GetCurrentSpanBox()?.DesiredTextSize.Height ?? 0) > maxHeight)
                {
                    position.MoveToPreviousInline();
                    break;
                }
            }

            DocumentPosition end = new DocumentPosition(rbox.Document);
            end.MoveToLastPositionInDocument();

            rbox.Document.Selection.SetSelectionStart(position);
            rbox.Document.Selection.AddSelectionEnd(end);
            // Deletes from the fit position to the document end, leaving only the text that fits
            // for export.
            rbox.Delete(false);

            return provider.Export(rbox.Document);
        }
    }
}
