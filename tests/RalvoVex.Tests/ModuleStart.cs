using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("RalvoVex.Tests.WpfTypesFirst", "RalvoVex.Tests")]

namespace RalvoVex.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered: the note component type
    /// of the linked template folders derives from the core's ComponentType, whose fields name WPF
    /// types, and the runner loads it while it looks for tests.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
