/*
 * Builds its own WCF host around this single instance on a local named pipe during construction,
 * and answers version queries with the executing assembly's version captured once at startup.
 */
using System.Reflection;
using System.ServiceModel;

using ValbeLia.InstrumentServicePublicInterface;

namespace ValbeLia.GalvoTor.InstrumentServicePublicInterface
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Reentrant)]
    public class InstrumentServiceService : IInstrumentService
    {
        private readonly System.Version instrumentServiceVersion;

        public InstrumentServiceService()
        {
            instrumentServiceVersion = Assembly.GetExecutingAssembly().GetName().Version;
            var host = new ServiceHost(this);
            // Settings come from the binding configuration named "BindingSettings" in the
            // application config; if that entry is absent, the constructor throws.
            var binding = new NetNamedPipeBinding("BindingSettings");
            host.AddServiceEndpoint(typeof(IInstrumentService), binding, "net.pipe://localhost/GalvoTor/InstrumentService");
            host.Open();
        }
        
        public System.Version GetInstrumentServiceVersion()
        {
            return instrumentServiceVersion;
        }
    }
}
