/*
 * Carries the state that CommentsComponent.Layout passes from one call to the next: the page to
 * render, the page count, the split RTF pages and values passed through unchanged.
 */
using System.Collections.Generic;
using System.IO;
using ValbeLia.IxtadorCoreReporting.Views;

namespace ValbeLia.ElreBex.Model.Components
{
    public class CommentsLayoutInfo
    {
        public int NextPage { get; set; }

        public CommentsViewModel ViewModel { get; set; }

        public MemoryStream RtfStream { get; set; }

        public double LastPageHeight { get; set; }

        public int PageCount { get; set; }

        public List<string> RtfPages { get; set; }
    }
}
