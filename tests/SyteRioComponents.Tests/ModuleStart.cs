using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("SyteRioComponents.Tests.WpfTypesFirst", "SyteRioComponents.Tests")]

namespace SyteRioComponents.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types are registered: the plug-in's
    /// component types hold factories of WPF visuals and its view models name WPF types.
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
        }
    }
}
