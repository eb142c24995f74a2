using System;
using System.Collections.Generic;
using System.Linq;
using ValbeLia.IxtadorCore.Util;
using NLog;
using Telerik.Windows.Documents.FormatProviders.Rtf;
using Telerik.Windows.Documents.Model;

namespace ValbeLia.IxtadorSuiteCore.Util
{
    public class RtfUtil
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Merges the text of two rtf documents, keeping the original formatting of each document.  Each document text is merged
        /// on a separate line but otherwise is in its own paragraph.  The document being merged into is returned as the merged
        /// document.
        /// </summary>
        /// <param name="rtf1">The rtf of the document to be merged into.</param>
        /// <param name="rtf2">The rtf of the document to merge from.</param>
        /// <returns>The rtf of the merged (combined) documents.</returns>
        public static string MergeRtfStrings(string rtf1, string rtf2)
        {
            // Both inputs must be RTF. Otherwise the result is an empty string rather than either
            // input.
            if (!StringUtil.IsRtfText(rtf1) || !StringUtil.IsRtfText(rtf2))
            {
                Logger.Warn("MergeRtfStrings called with one or more non-rtf strings; returning string.Empty");
                return string.Empty;
            }

            try
            {
                RtfFormatProvider formatProvider = new RtfFormatProvider();

                // The editor changes this document in place, so it is the one exported at the end.
                RadDocument document1 = formatProvider.Import(rtf1);

                RadDocumentEditor documentEditor = new RadDocumentEditor(document1);

                // Move the caret to the end, add a blank line, then move to the end again so the
                // second document is inserted after that line.
                documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();
                documentEditor.InsertLine(string.Empty);
                documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();

                DocumentFragment fragment = new DocumentFragment(formatProvider.Import(rtf2));

                documentEditor.InsertFragment(fragment);

                return formatProvider.Export(document1);
            }
            catch (Exception e)
            {
                // Any import or edit failure is logged and gives an empty string, the same result
                // as for invalid input.
                Logger.Error(e.Message);
                Logger.Error(e.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Merges the text of two rtf documents, keeping the original formatting of each document.  Each document text is merged
        /// on a separate line but otherwise is in its own paragraph.  The document being merged into is returned as the merged
        /// document.
        /// </summary>
        /// <param name="rtfs">The rtf of the document to be merged into.</param>
        /// <returns>The rtf of the merged (combined) documents.</returns>
        public static string MergeRtfStrings(List<string> rtfs)
        {
            // An empty list or any non-RTF entry gives an empty string. A null list throws from
            // Any.
            if (!rtfs.Any() || rtfs.Any(s => !StringUtil.IsRtfText(s)))
            {
                Logger.Warn("MergeRtfStrings called with one or more non-rtf strings; returning string.Empty");
                return string.Empty;
            }

            // A single entry is returned as given, without a round trip through the RTF provider.
            if (rtfs.Count == 1)
            {
                return rtfs[0];
            }

            try
            {
                RtfFormatProvider formatProvider = new RtfFormatProvider();

                string rtf1 = rtfs.First();
                // Removes the first entry from the caller's list, so the list is one entry shorter
                // after this call.
                rtfs.Remove(rtf1);

                RadDocument document1 = formatProvider.Import(rtf1);

                RadDocumentEditor documentEditor = new RadDocumentEditor(document1);

                documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();
                documentEditor.InsertLine(string.Empty);
                documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();

                // Each later document is followed by a blank line, so unlike the two-document
                // overload the result ends with an empty line.
                foreach (string rtf in rtfs)
                {
                    DocumentFragment fragment = new DocumentFragment(formatProvider.Import(rtf));
                    documentEditor.InsertFragment(fragment);

                    documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();
                    documentEditor.InsertLine(string.Empty);
                    documentEditor.Document.CaretPosition.MoveToLastPositionInDocument();
                }

                return formatProvider.Export(document1);
            }
            catch (Exception e)
            {
                Logger.Error(e.Message);
                Logger.Error(e.StackTrace);
                return string.Empty;
            }
        }

        /// <summary>
        /// Return true if the passed in string is empty; return false if the passed in string is not RTF or is Non-Empty RTF
        /// </summary>
        /// <param name="rtf">RTF String</param>
        /// <returns></returns>
        public static bool IsRtfEmpty(string rtf)
        {
            // Null or empty counts as empty. Non-RTF text counts as not empty.
            if (string.IsNullOrEmpty(rtf))
            {
                return true;
            }

            if (!StringUtil.IsRtfText(rtf))
            {
                Logger.Warn("Non-rtf string passed to IsRtfEmpty");
                return false;
            }

            return string.IsNullOrEmpty(StringUtil.RtfToPlainText(rtf));
        }
    }
}
