using System;

namespace ValbeLia.ClientIdData
{
    /// <summary>
    ///     Figure out who the client is.
    ///     We are doing this so we can report back up to AMTAS detailed information about failures
    ///     about how and when a test is complete.
    /// </summary>
    public class ClientIdentifyingData
    {
        /// <summary>
        /// Compared against the incoming client id; only an exact match turns on AMTAS mode.
        /// </summary>
        private static readonly Guid AmtasClientId = new Guid("ABE24F56-CB6F-4874-8975-C374F4C8213C");
        public bool AmtasMode;

        public ClientIdentifyingData(Guid clientId)
        {
            ClientId = clientId;
            // Set once here, so a client with any other id, including an empty Guid, is never in
            // AMTAS mode.
            AmtasMode = clientId.Equals(AmtasClientId);
        }

        public Guid ClientId { get; private set; }
    }
}
