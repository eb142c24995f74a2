using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("IxtadorSuite.Tests.WpfTypesFirst", "IxtadorSuite.Tests")]

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfEnums.Register();
        }
    }
}
