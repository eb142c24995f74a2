using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("SyriTraComponents.Tests.WpfTypesFirst", "SyriTraComponents.Tests")]

namespace SyriTraComponents.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered: the plug-in's component
    /// types derive from the reporting core's ComponentType, whose fields name WPF types.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
