using System.ServiceModel;

namespace ValbeLia.AudiometryPrivateInterface
{
    /// <summary>The service's own control, hosted at net.pipe://localhost/GalvoTor/PrivateServer.</summary>
    [ServiceContract]
    public interface IPrivateInterfaceService
    {
        /// <summary>Shuts the instrument service down.</summary>
        [OperationContract]
        void Close();
    }
}
