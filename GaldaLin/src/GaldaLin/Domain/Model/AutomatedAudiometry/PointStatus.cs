/*
 * Defines four tone-point statuses as a closed Enumeration built once in the static constructor,
 * each with a moniker and a resource phrase; Normal is the default.
 */
using ValbeLia.GaldaLin.Properties;
using ValbeLia.IxtadorCore.Framework;

namespace ValbeLia.GaldaLin.Domain.Model.AutomatedAudiometry
{
    public sealed class PointStatus : Enumeration<PointStatus>
    {
        static PointStatus()
        {
            Unknown = new PointStatus("Unknown", Resources.UnknownPhrase);
            Normal = new PointStatus("Normal", Resources.NormalPhrase);
            NoResponse = new PointStatus("NoResponse", Resources.NoResponsePhrase);
            DidNotTest = new PointStatus("DidNotTest", Resources.DidNotTestPhrase);

            DefaultValue = Normal;
        }

        /// <summary>
        /// Private, so Unknown, Normal, NoResponse and DidNotTest are the only instances outside
        /// this class.
        /// </summary>
        private PointStatus(string moniker, string phrase)
            : base(moniker, phrase)
        { }

        public static readonly PointStatus Unknown;
        public static readonly PointStatus Normal;
        public static readonly PointStatus NoResponse;
        public static readonly PointStatus DidNotTest;
    }
}
