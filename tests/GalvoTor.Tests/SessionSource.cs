using System.Xml.Linq;
using ValbeLia.Instruments.Common;

namespace GalvoTor.Tests
{
    /// <summary>
    /// An instrument whose latest session is the one the test gives it; a refresh sets it.
    /// </summary>
    internal sealed class SessionSource : DeviceSource
    {
        public SessionSource(int instrument) : base(instrument)
        {
        }

        public XElement Session { get; set; }

        public override void RefreshMostRecentSession() => MostRecentSession = Session;

        public override string GetCurrentXmlSession() => Session?.ToString();
    }
}
