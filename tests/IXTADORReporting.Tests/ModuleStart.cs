using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("IXTADORReporting.Tests.WpfTypesFirst", "IXTADORReporting.Tests")]

namespace IXTADORReporting.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
