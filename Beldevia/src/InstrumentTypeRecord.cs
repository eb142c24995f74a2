/*
 * Recognizes the instrument-type reply: a record exactly 13 characters long with '7' at index 1.
 * It copies the five characters starting at index 4 as the software revision and passes them to
 * the delegate given at construction. It then reports the whole record as consumed; any other
 * input returns 0.
 */
#region

using System;

#endregion

namespace ValbeLia.Instruments.Audiometers.Beldevia
{
    public class InstrumentTypeRecord : IRemoteRecord
    {
        #region Private Type Definitions

        private enum recordOffset
        {
            RecordType = 1, InstrumentType = 2, SoftwareRevision = 4
        }

        #endregion
        #region Private Static Fields

        private static readonly int LENGTH = 13;
        private static readonly char RECORD_TYPE = '7';
        private static readonly int SOFTWARE_REV_NUM_CHARS = 5;

        #endregion
        #region Public Fields

        /// <summary>
        /// Holds the last parsed revision and stays null until a matching record arrives.
        /// </summary>
        public string software_revision;

        #endregion
        #region Private Fields

        private readonly SetDeviceSoftwareRevDelegate setDriverSoftwareRev;

        #endregion
        #region Constructors

        public InstrumentTypeRecord(SetDeviceSoftwareRevDelegate setSoftwareRevision)
        {
            setDriverSoftwareRev = setSoftwareRevision;
        }

        #endregion

        #region Public Methods

        public int ProcessData(String receivedData)
        {
            char[] inData = receivedData.ToCharArray();
            // Example: a 13-character string beginning ':7XXabcde' matches, and Substring(4, 5)
            // yields 'abcde'. A wrong length or type character leaves software_revision unchanged,
            // and the length test runs first so index 1 is only read on a 13-character string.
            if (receivedData.Length == LENGTH && inData[(int)recordOffset.RecordType] == RECORD_TYPE)
            {
                software_revision =
                    receivedData.Substring((int)recordOffset.SoftwareRevision, SOFTWARE_REV_NUM_CHARS);

                if (setDriverSoftwareRev != null)
                {
                    setDriverSoftwareRev(software_revision);
                }

                return receivedData.Length;
            }
            return 0;
        }

        #endregion


    }

    
}
