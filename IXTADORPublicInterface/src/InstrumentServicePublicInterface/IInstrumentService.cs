using System;
using System.ServiceModel;

namespace ValbeLia.InstrumentServicePublicInterface
{
    /// <summary>The instrument service itself, hosted at net.pipe://localhost/GalvoTor/InstrumentService.</summary>
    [ServiceContract]
    public interface IInstrumentService
    {
        [OperationContract]
        Version GetInstrumentServiceVersion();
    }
}
