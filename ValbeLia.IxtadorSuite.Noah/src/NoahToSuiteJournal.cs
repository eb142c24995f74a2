/*
 * Copies the public comment text of a Noah action into the clinical session info of an Ixtador
 * session. Public data bytes are decoded as UTF-8, RTF is normalized by a plain-text round trip,
 * and the result is stored on a new or existing ClinicalSessionInfo.
 */
using ValbeLia.IxtadorSuiteCore.Util;

namespace ValbeLia.IxtadorSuite.Noah
{
    using System.Linq;
    using System.Text;

    using Himsa.Noah.Modules;

    using ValbeLia.IxtadorCore.Domain.ModelEntities;
    using ValbeLia.IxtadorCore.Util;

    using Session = ValbeLia.IxtadorCore.Domain.ModelEntities.Session;

    internal static class NoahToSuiteJournal
    {
        public static void ExtractPublicComments(Action action, Session ixtadorSession)
        {
            string comments = null;

            if ( action.GetPublicData() != null )
            {
                comments = GetComments(action);
            }

            var sessionInfo = (ClinicalSessionInfo)ixtadorSession.SessionInfos.FirstOrDefault( x => x.GetType() == typeof(ClinicalSessionInfo) );

            if ( sessionInfo == null )
            {
                // No clinical info yet, so one is added; its comments stay null when the action
                // carried no public data.
                ixtadorSession.Add( new ClinicalSessionInfo { Comments = comments } );
            }
            else
            {
                // Once comments exist, only actions from the suite's own Noah module merge their
                // text in; for other modules the existing text is kept.
                if ( sessionInfo.Comments == null )
                {
                    sessionInfo.Comments = comments;
                }
                else
                {
                    // Test Audiometry, Suite comments are already RTF.
                    if (action.ModuleId.Equals(NoahBridge.GetSuiteNoahModuleId()))
                    {
                        sessionInfo.Comments = RtfUtil.MergeRtfStrings( sessionInfo.Comments, comments );
                    }
                }
            }
        }

        private static string GetComments( Action action )
        {
            string comments = Encoding.UTF8.GetString( action.GetPublicData() );

            if ( comments.IsRtfText() )
            {
                comments = comments.RtfToPlainText().PlainTextToRtf();
            }

            return comments;
        }

    }
}
