using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("ElreBexComponents.Tests.WpfTypesFirst", "ElreBexComponents.Tests")]

namespace ElreBexComponents.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered: the plug-ins'
    /// component types and view models name WPF types, and they load as soon as a test meets them.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
