// Stand-in for InterfaceRemoteControl.dll (not served), the remote-call layer that reaches an
// instrument's objects over its communication. The instrument's side of that protocol is not here:
// no remote object answers, so connecting fails as it does when no instrument takes part.
using System;
using System.Collections.Generic;
using ZALNERO.Common.AutoRemoteStub;
using ZALNERO.Common.GeneralHardware;
using ZALNERO.Common.StandardCommunication;

namespace ZALNERO.Common.InterfaceRemoteControl
{
    /// <summary>The instrument's support channel.</summary>
    public interface ISupportRequest
    {
    }

    public class RemoteControlClientSide
    {
        /// <summary>The types are those whose remote objects the instrument would be asked for.</summary>
        public RemoteControlClientSide(IStandardCommunication communication, List<Type> types)
        {
            Communication = communication;
        }

        public IStandardCommunication Communication { get; }

        /// <summary>Null until an instrument's remote objects are reached, which never happens here.</summary>
        public ISupportRequest SupportRequest => null;

        /// <summary>
        /// Opens the remote session once the communication is connected: no instrument answers it.
        /// </summary>
        public void Connected()
        {
            throw new CommandFailedException("No remote interface answered on the instrument's communication.");
        }

        public IMasterInterface GetRootObject()
        {
            return null;
        }

        public void CleanUp()
        {
        }
    }
}
