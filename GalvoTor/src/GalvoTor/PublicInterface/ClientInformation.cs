/*
 * Records one client's identity, the instruments it subscribes to, and two status flags;
 * subscriptions start with the constructor's instrument and grow without duplicates.
 */
using System;
using System.Collections.Generic;

using ValbeLia.ClientIdData;
using ValbeLia.InstrumentServicePublicInterface;

namespace ValbeLia.GalvoTor.PublicInterface
{
    internal class ClientInformation
    {
        public ClientIdentifyingData ClientData { get; set; }

        public List<int> InstrumentSubscriptions { get; private set; }

        public bool Legacy { get; set; }

        public bool IsRequestingData { get; set; }

        public ClientInformation(Guid clientId, int instrument)
        {
            ClientData = new ClientIdentifyingData(clientId);
            InstrumentSubscriptions = new List<int> { instrument };
        }

        public void AddInstrument(int instrument)
        {
            // Adding an instrument already present does nothing, so subscriptions {3} plus 3 stays
            // {3}, while plus 5 becomes {3, 5}.
            if (!InstrumentSubscriptions.Contains(instrument))
            {
                InstrumentSubscriptions.Add(instrument);
            }
        }

        public ClientIdentifyingData GetClientData()
        {
            return ClientData;
        }

        public void Dispose()
        {
            InstrumentSubscriptions.Clear();
        }
    }
}
