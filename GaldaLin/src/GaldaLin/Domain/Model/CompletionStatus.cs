/*
 * Lists six possible test outcomes as an Enumeration whose monikers equal the field names and
 * which have no localized label.
 */
using ValbeLia.IxtadorCore.Framework;
using ValbeLia.IxtadorCore.Util;

namespace ValbeLia.GaldaLin.Domain.Model
{
    public sealed class CompletionStatus : Enumeration<CompletionStatus>
    {
        #region Public Properties

        public static readonly CompletionStatus Successful;

        public static readonly CompletionStatus NoResponse;

        public static readonly CompletionStatus NotTested;

        public static readonly CompletionStatus WeberLeft;

        public static readonly CompletionStatus WeberRight;

        public static readonly CompletionStatus WeberLeftRight;
        #endregion

        #region Constructors

        static CompletionStatus()      {
            Successful = new CompletionStatus("Successful");
            NoResponse = new CompletionStatus("NoResponse");
            NotTested = new CompletionStatus("NotTested");
            WeberLeft = new CompletionStatus("WeberLeft");
            WeberRight = new CompletionStatus("WeberRight");
            WeberLeftRight = new CompletionStatus("WeberLeftRight");

            // The default is assigned only after all six values exist, so it points to the
            // Successful instance itself rather than to a separate copy.
            DefaultValue = Successful;
        }

        CompletionStatus(string moniker)
            : base(moniker)
        {
        }
        #endregion
    }
}
