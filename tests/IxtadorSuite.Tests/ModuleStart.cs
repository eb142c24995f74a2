using System;
using TestSupport;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("IxtadorSuite.Tests.WpfTypesFirst", "IxtadorSuite.Tests")]

namespace IxtadorSuite.Tests
{
    /// <summary>
    /// xunit's own framework, started after the Mono WPF types and the pack URI scheme are
    /// registered (the audiogram's overlay pictures are named by pack URIs, a scheme WPF registers
    /// as it loads: here it is registered as WPF registers it).
    /// </summary>
    public class WpfTypesFirst : XunitTestFramework
    {
        public WpfTypesFirst(IMessageSink messageSink) : base(messageSink)
        {
            MonoWpfTypes.Register();
            if (!UriParser.IsKnownScheme("pack"))
            {
                UriParser.Register(new GenericUriParser(GenericUriParserOptions.GenericAuthority), "pack", -1);
            }
        }
    }
}
