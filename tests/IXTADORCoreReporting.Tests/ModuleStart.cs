using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("IXTADORCoreReporting.Tests.WpfTypesFirst", "IXTADORCoreReporting.Tests")]

namespace IXTADORCoreReporting.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered: the test's component
    /// type derives from the core's ComponentType, whose fields name WPF types, and the runner
    /// loads it while it looks for tests.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
