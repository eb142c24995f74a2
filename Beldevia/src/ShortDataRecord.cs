/*
 * Recognizes a record exactly 49 characters long with '5' at index 1. For such a record it invokes
 * the request delegate given at construction and reports the whole record as consumed; any other
 * input returns 0. The locator passes RequestTestData here, so a short data record triggers a
 * request for test battery data.
 */
#region

using System;

#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    internal class ShortDataRecord : IRemoteRecord
    {
        #region Private Type Definitions

        private enum recordOffset
        {
            RecordType = 1
        }

        #endregion
        #region Private Static Fields

        private static readonly int LENGTH = 49;
        private static readonly char RECORD_TYPE = '5';

        #endregion
        #region Private Fields

        private readonly RequestDataDelegate requestMoreData;

        #endregion
        #region Constructors

        public ShortDataRecord(RequestDataDelegate requestData)
        {
            requestMoreData = requestData;
        }

        #endregion

        #region Public Methods

        public int ProcessData(String receivedData)
        {
            char[] inData = receivedData.ToCharArray();
            if (receivedData.Length == LENGTH && inData[(int) recordOffset.RecordType] == RECORD_TYPE)
            {
                if (requestMoreData != null)
                {
                    requestMoreData();
                }
                // Returning the full length lets the locator's byte total match the record length
                // when no other parser claims it.
                return receivedData.Length;
            }
            return 0;
        }

        #endregion
    }
}
